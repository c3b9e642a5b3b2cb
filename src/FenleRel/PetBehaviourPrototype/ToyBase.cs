/*
 * Base for grabbable toys. It plays pick-up, impact and movement sounds, announces pick-up and
 * drop to all listeners through static events, and can carry one clinging pet. Grab and release
 * arrive through the InteractableToyPiece events it subscribes to in Awake. An attached pet is
 * placed on the attack target every physics step until a random 2 to 6 second timer or a drop
 * releases it. DetachPet hands control back through PetController.DetachFromObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenleRel.PetBehaviourPrototype
{
    public class ToyBase : MonoBehaviour
    {
        /// <summary>
        /// Static, so one subscription covers every toy; PetController listens to both.
        /// </summary>
        public static event System.Action<ToyBase> onToyPickedUp;
        public static event System.Action<ToyBase> onToyDropped;

        /// <summary>
        /// Minimum relative collision speed, 0.5, for an impact sound; InteractableToyPiece uses
        /// the same value.
        /// </summary>
        public const float IMPACT_SOUND_FORCE = 0.5f;


        [SerializeField] protected bool         _canBeAttacked;        public bool             canBeAttacked       { get { return _canBeAttacked;     } }
        [SerializeField] protected bool         _onlyAttackIfHeld;     public bool             onlyAttackIfHeld    { get { return _onlyAttackIfHeld;  } }
        /// <summary>
        /// When set, a pet follows this toy only if a 1.5-unit ray from the pet reaches it.
        /// </summary>
        [SerializeField] protected bool         _checkForVisibility;   public bool             checkForVisibility  { get { return _checkForVisibility;} }
        /// <summary>
        /// Point that an attached pet is moved to every physics step.
        /// </summary>
        [SerializeField] protected Transform    _attackTarget;         public Transform        attackTarget        { get { return _attackTarget;      } }
        protected bool _isAttachedToHand;                              public bool             isAttachedToHand    { get { return _isAttachedToHand;  } }
        protected PetController _attachedPet;                          public PetController    attachedPet         { get { return _attachedPet;       } }

        [SerializeField] protected AudioClip[] _pickUpSounds;
        [SerializeField] protected AudioClip[] _impactSounds;

        [SerializeField] protected AudioClip[] _velocityChangeSounds;
        [SerializeField] protected Transform   _velocityCheckObject;
        [SerializeField] protected float       _velocityChangeThreshold;

        protected LayerMask _previousLayer;


        /// <summary>
        /// Running release timer, kept so DetachPet can stop it early.
        /// </summary>
        protected Coroutine _detachTimout;

        // Components
        protected AudioSource  _audioSource;

        protected Vector3 _lastPosition;


        protected void Awake ()
        {
            _audioSource = GetComponent<AudioSource>();

            if (_velocityCheckObject != null)
            {
                _lastPosition = _velocityCheckObject.position;
            }

            // Covers components on this object and its active children, so grabbing or releasing
            // any piece updates the toy.
            InteractableToyPiece[] interactables = GetComponentsInChildren<InteractableToyPiece>();
            foreach (InteractableToyPiece interactable in interactables)
            {
                interactable.onAttachedToHand += OnAttachedToHand;
                interactable.onDetachedFromHand += OnDetachedFromHand;
            }
        }

        #region Attach / Detach Handling
        protected void OnAttachedToHand (VRHand hand)
        {
            _isAttachedToHand = true;

            if (_audioSource != null && _pickUpSounds.Length > 0)
            {
                _audioSource.PlayOneShot(_pickUpSounds[UnityEngine.Random.Range(0, _pickUpSounds.Length)]);
            }

            // Every pet receives this and may start following the toy.
            if (onToyPickedUp != null)
            {
                onToyPickedUp(this);
            }
        }

        protected void OnDetachedFromHand (VRHand hand)
        {
            _isAttachedToHand = false;

            // The pet is released before listeners hear of the drop. This sets the pet's landing
            // flag first, so HandleToyDropped clears the tracked toy without picking a behaviour
            // while the pet falls.
            if (_attachedPet != null)
            {
                DetachPet();
            }

            if (onToyDropped != null)
            {
                onToyDropped(this);
            }
        }

        protected virtual void OnCollisionEnter (Collision collision)
        {
            // Play impact sounds
            if (_audioSource != null && _impactSounds.Length > 0)
            {
                if (collision.relativeVelocity.magnitude >= IMPACT_SOUND_FORCE)
                {
                    _audioSource.PlayOneShot(_impactSounds[UnityEngine.Random.Range(0, _impactSounds.Length)]);
                }
            }
        }

        /// <summary>
        /// Takes over the pet's movement: with its agent, physics and collider off, FixedUpdate can
        /// place it on the attack target. Each call starts a new release timer.
        /// </summary>
        public void AttachPet (PetController petController)
        {
            _attachedPet = petController;
            _attachedPet.agent.enabled = false;
            _attachedPet.rigidBody.isKinematic = true;
            _attachedPet.collider.enabled = false;

            _detachTimout = StartCoroutine(DetachTimout());
        }

        /// <summary>
        /// Requires an attached pet; both callers here check for one first. It stops the timer and
        /// restores physics and the collider, but leaves the agent off.
        /// </summary>
        public void DetachPet ()
        {
            if (_detachTimout != null)
            {
                StopCoroutine(_detachTimout);
                _detachTimout = null;
            }

            // DetachFromObject runs before physics resumes, so the pet is already waiting to
            // settle when it starts to fall.
            _attachedPet.DetachFromObject();
            _attachedPet.rigidBody.isKinematic = false;
            _attachedPet.collider.enabled = true;

            _attachedPet = null;
        }

        protected IEnumerator DetachTimout ()
        {
            // With float bounds, Random.Range gives any duration from 2 to 6 seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 6f));

            if (_attachedPet != null)
            {
                DetachPet();
            }
        }
        #endregion

        #region Velocity Handling
        protected void FixedUpdate ()
        {
            if (_velocityCheckObject != null)
            {
                Vector3 currentPosition = _velocityCheckObject.position;

                if (Vector3.Distance(_lastPosition, currentPosition) >= _velocityChangeThreshold)
                {
                    if (_audioSource != null && !_audioSource.isPlaying && _velocityChangeSounds.Length > 0)
                    {
                        _audioSource.PlayOneShot(_velocityChangeSounds[UnityEngine.Random.Range(0, _velocityChangeSounds.Length)]);
                    }
                }

                _lastPosition = currentPosition;
            }

            // Runs after the sound check every physics step, keeping a clinging pet fixed to the
            // attack target as the toy moves.
            if (_attachedPet != null)
            {
                PositionAttachedPet();
            }
        }

        /// <summary>
        /// Virtual so a toy can add an orientation offset, as FeatherStick does.
        /// </summary>
        protected virtual void PositionAttachedPet ()
        {
            _attachedPet.transform.position = _attackTarget.position;
            _attachedPet.transform.rotation = _attackTarget.rotation;
        }
        #endregion
    }
}
