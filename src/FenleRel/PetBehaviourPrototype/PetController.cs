/*
 * Drives one pet: it takes behaviours from the BehaviourManager, reacts to toys being grabbed and
 * dropped anywhere in the scene, and handles being held, thrown and clinging to a toy. The static
 * ToyBase events reach HandleToyPickedUp, which may switch the pet to FollowObject on that toy,
 * and HandleToyDropped, which forgets the toy and picks again. After a hand lets go, the pet waits
 * for a slow landing on a flat surface, rights itself if tilted, and then picks a new behaviour.
 * Three flags, _isAttachedToHand, _isAttachedToObject and _pickNewBehaviourWhenSettled, decide
 * which of these paths may run.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace FenleRel.PetBehaviourPrototype
{
    public class PetController : MonoBehaviour
    {
        private const float TRACK_TOY_MAX_DISTANCE = 2f;
        /// <summary>
        /// Chance per check that the pet follows a toy: Random.Range(0f, 1f) &lt; 0.25 succeeds
        /// about one time in four.
        /// </summary>
        private const float CHANCE_TO_TRACK_TOY = 0.25f;

        private Rigidbody _rigidBody;            public Rigidbody            rigidBody           { get { return _rigidBody;      } }
        private Collider  _collider;             public Collider             collider            { get { return _collider;       } }
        private NavMeshAgent _agent;             public NavMeshAgent         agent               { get { return _agent;          } }
        private VRThrowable  _throwable;         public VRThrowable          throwable           { get { return _throwable;      } }
        private ToyBase    _trackedToy;          public ToyBase              trackedToy          { get { return _trackedToy;     } }

        [SerializeField] private AudioClip[] _slimeSounds;
        [SerializeField] private AudioClip[] _movementSounds;
        [SerializeField] private AudioClip[] _biteSounds;
        [SerializeField] private AudioClip _distressSound;



        // Behaviours
        private BehaviourBase _currentBehaviour;

        /// <summary>
        /// Set when the pet is released by a hand or a toy; while it is true, OnCollisionEnter
        /// watches for a landing and toy pick-ups are ignored.
        /// </summary>
        private bool _pickNewBehaviourWhenSettled;
        /// <summary>
        /// Pending UprightTimeout started by a fast landing; the next flat-surface contact stops
        /// it, so only one runs at a time.
        /// </summary>
        private Coroutine _uprightTimeout;

        /// <summary>
        /// Held by a hand; PickNewBehaviour does nothing while this is set.
        /// </summary>
        private bool _isAttachedToHand;
        private bool _isAttachedToObject;


        // Components
        private AudioSource  _audioSource;


        private void Awake ()
        {
            _audioSource = GetComponent<AudioSource>();

            _rigidBody   = GetComponent<Rigidbody>();
            _collider    = GetComponent<Collider>();
            _agent       = GetComponent<NavMeshAgent>();
            _throwable   = GetComponent<VRThrowable>();

            // The events are static and fire for every toy, so each pet hears every pick-up and
            // drop in the scene.
            ToyBase.onToyPickedUp += HandleToyPickedUp;
            ToyBase.onToyDropped  += HandleToyDropped;
        }

        private void Start ()
        {
            PickNewBehaviour();
        }

        #region Tracking Toys
        private void HandleToyPickedUp (ToyBase toy)
        {
            // A pet that is held, clings to a toy or waits to land does not start following.
            if (!_isAttachedToHand && !_isAttachedToObject && !_pickNewBehaviourWhenSettled)
            {
                CheckForFollowBehaviour(toy);
            }
        }

        private void HandleToyDropped (ToyBase toy)
        {
            // Only a drop of the tracked toy matters; drops of other toys are ignored.
            if (_trackedToy == toy)
            {
                _trackedToy = null;

                // While the pet is falling after a release, the landing path picks the behaviour
                // instead, so it is not picked twice.
                if (!_pickNewBehaviourWhenSettled)
                {
                    PickNewBehaviour();
                }
            }
        }

        /// <summary>
        /// Tries CheckForFollowBehaviour on every held toy in the scene and stops at the first
        /// success. Each try rolls the 25% chance again, so with two visible held toys the odds of
        /// following one are 1 - 0.75 * 0.75 = 0.4375.
        /// </summary>
        private bool CheckHeldToys ()
        {
            ToyBase[] toys = FindObjectsOfType<ToyBase>();
            foreach (ToyBase toy in toys)
            {
                if (toy.isAttachedToHand && CheckForFollowBehaviour(toy))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rolls the tracking chance, then, if the toy asks for it, requires a ray from the pet to
        /// reach that toy. On success it stores the toy and switches to FollowObject.
        /// </summary>
        private bool CheckForFollowBehaviour (ToyBase toy)
        {
            if (UnityEngine.Random.Range(0f, 1f) < CHANCE_TO_TRACK_TOY)
            {
                // Object can be seen
                if (toy.checkForVisibility)
                {
                    Vector3 direction = toy.transform.position - transform.position;

                    RaycastHit hit;
                    // The ray reaches only 1.5 units, so a toy that is farther away, or hidden
                    // behind another collider, is not followed.
                    if (Physics.Raycast(transform.position, direction, out hit, 1.5f))
                    {
                        // Only the toy passed in counts.
                        if (hit.collider.gameObject.GetComponent<ToyBase>() == toy)
                        {
                            _trackedToy = toy;
                            PickNewBehaviour(typeof(FollowObject));
                            return true;
                        }
                    }
                }
                else
                {
                    _trackedToy = toy;
                    PickNewBehaviour(typeof(FollowObject));
                    return true;
                }
            }

            return false;
        }
        #endregion



        private void Update ()
        {

        }

        #region Sounds
        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
        /// Length - 1.
        /// </summary>
        public void PlayMovementSound ()
        {
            _audioSource.PlayOneShot(_movementSounds[UnityEngine.Random.Range(0, _movementSounds.Length)]);
        }

        public void PlayBiteSound ()
        {
            _audioSource.PlayOneShot(_biteSounds[UnityEngine.Random.Range(0, _biteSounds.Length)]);
        }

        public void PlayDistressSound ()
        {
            _audioSource.PlayOneShot(_distressSound);
        }
        #endregion

        #region Behaviour
        /// <summary>
        /// Does nothing while the pet is held. Otherwise it ends the current behaviour, gets the
        /// requested type or a random one from BehaviourManager, cancels this component's
        /// coroutines and starts the new behaviour.
        /// </summary>
        public void PickNewBehaviour (Type overrideBehaviour = null)
        {
            if (_isAttachedToHand)
            {
                return;
            }

            // End previous behaviour
            if (_currentBehaviour != null)
            {
                if (_currentBehaviour.isStarted)
                {
                    _currentBehaviour.Stop();
                }

                _currentBehaviour.Cleanup();
            }

            // Get new behaviour
            if (overrideBehaviour != null)
            {
                _currentBehaviour = BehaviourManager.instance.GetBehaviour(this, overrideBehaviour);
            }
            else
            {
                _currentBehaviour = BehaviourManager.instance.GetRandomBehaviour(this);
            }

            // Kick it off!
            StopAllCoroutines();
            // StopAllCoroutines above cancels coroutines on this component, such as a pending
            // UprightTimeout, so they cannot pick again after this.
            _currentBehaviour.Start();

            Debug.Log(gameObject.name + " Picked: " + _currentBehaviour.ToString());
        }

        /// <summary>
        /// Called when a behaviour ends: following a held toy comes first, and only if that fails
        /// is a random behaviour picked.
        /// </summary>
        public void HandleBehaviourFinished ()
        {
            if (CheckHeldToys())
            {
                return;
            }

            PickNewBehaviour();
        }

        /// <summary>
        /// Called with the grabbing hand. It clears any pending landing, cancels coroutines, plays
        /// the distress sound and ends a running behaviour, then gives the body to the hand by
        /// turning off navigation and making the rigidbody kinematic.
        /// </summary>
        private void OnAttachedToHand (VRHand hand)
        {
            _pickNewBehaviourWhenSettled = false;
            _isAttachedToHand = true;

            StopAllCoroutines();

            _audioSource.PlayOneShot(_distressSound);

            if (_currentBehaviour != null) {
                // Only a started behaviour is stopped and cleared here; one that has not started
                // stays assigned until the next PickNewBehaviour cleans it up.
                if (_currentBehaviour.isStarted)
                {
                    _currentBehaviour.Stop();
                    _currentBehaviour.Cleanup();
                    _currentBehaviour = null;
                }
            }

            _agent.enabled = false;
            _rigidBody.isKinematic = true;
        }

        /// <summary>
        /// Setting the landing flag lets the next slow flat-surface collision pick a behaviour. In
        /// this class only HandleUprighting turns the throwable back on.
        /// </summary>
        private void OnDetachedFromHand (VRHand hand)
        {
            _audioSource.PlayOneShot(_slimeSounds[UnityEngine.Random.Range(0, _slimeSounds.Length)]);

            _pickNewBehaviourWhenSettled = true;
            _isAttachedToHand = false;

            _throwable.enabled = false;
        }

        /// <summary>
        /// Runs two separate checks. The first attaches the pet to its tracked toy when it hits a
        /// sticky part of that toy while attacking or following it. The second, while the pet waits
        /// to settle, uses a flat-surface contact to either settle now or start a timeout.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            // The attachedPet null check stops a second pet from clinging to a toy that already
            // carries one.
            if (_trackedToy != null && _trackedToy.attachedPet == null)
            {
                // Attacking tracked object
                if (trackedToy == collision.collider.GetComponent<ToyBase>() || trackedToy == collision.collider.GetComponentInParent<ToyBase>())
                {
                    if (_currentBehaviour != null)
                    {
                        if (_currentBehaviour.GetType() == typeof(AttackNearestObject) || _currentBehaviour.GetType() == typeof(FollowObject))
                        {
                            // Attach
                            if (LayerMask.LayerToName(collision.gameObject.layer) == "Sticky Object")
                            {
                                if (_currentBehaviour.isStarted)
                                {
                                    _currentBehaviour.Stop();
                                    _currentBehaviour.Cleanup();
                                    _currentBehaviour = null;
                                }

                                _pickNewBehaviourWhenSettled = false;

                                // AttachPet turns off the pet's agent, physics and collider and
                                // starts a timed release that ends in DetachFromObject.
                                _trackedToy.AttachPet(this);
                                _isAttachedToObject = true;

                                PlayBiteSound();
                            }
                        }
                    }
                }
            }

            if (_pickNewBehaviourWhenSettled)
            {
                if (LayerMask.LayerToName(collision.gameObject.layer) == "Flat Surface")
                {
                    // Each flat contact restarts the wait, so a bouncing pet settles only on a
                    // contact at 1 unit per second or less, or one second after its last fast
                    // contact.
                    if (_uprightTimeout != null)
                    {
                        StopCoroutine(_uprightTimeout);
                        _uprightTimeout = null;
                    }

                    // For example, a landing at relative speed 0.8 settles at once, while one at
                    // 2.5 starts the one-second UprightTimeout.
                    if (collision.relativeVelocity.magnitude <= 1f)
                    {
                        _pickNewBehaviourWhenSettled = false;

                        // Unity's Vector3 comparison tolerates tiny differences, so only a real
                        // tilt starts uprighting.
                        if (transform.up != Vector3.up)
                        {
                            StartCoroutine(HandleUprighting());
                        }
                        else
                        {
                            PickNewBehaviour();
                        }
                    }
                    else
                    {
                        _uprightTimeout = StartCoroutine(UprightTimeout());
                    }

                }
            }
        }

        /// <summary>
        /// Called by ToyBase when it releases the pet; the pet then falls and settles through the
        /// landing path in OnCollisionEnter.
        /// </summary>
        public void DetachFromObject ()
        {
            _isAttachedToObject = false;
            _pickNewBehaviourWhenSettled = true;
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// Waits 3 to 10 seconds, then follows a held toy if the chance succeeds, otherwise picks a
        /// random behaviour.
        /// </summary>
        private IEnumerator HandlePickingNewBehaviour ()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 10f));

            if (!CheckHeldToys())
            {
                PickNewBehaviour();
            }
        }

        /// <summary>
        /// Fallback after a fast landing: if no slow flat contact cancels it within a second, the
        /// pet settles anyway.
        /// </summary>
        private IEnumerator UprightTimeout ()
        {
            yield return new WaitForSeconds(1.0f);

            _pickNewBehaviourWhenSettled = false;

            if (transform.up != Vector3.up)
            {
                StartCoroutine(HandleUprighting());
            }
            else
            {
                PickNewBehaviour();
            }

            _uprightTimeout = null;
        }

        /// <summary>
        /// FromToRotation(up, Vector3.up) applied before the current rotation turns the pet in
        /// world space by the smallest angle that brings its up axis to world up. Its heading is
        /// kept as far as possible.
        /// </summary>
        private IEnumerator HandleUprighting ()
        {
            _throwable.enabled = false;

            // Calculate target position / rotation
            Quaternion targetRotation = (Quaternion.FromToRotation(transform.up, Vector3.up) * transform.rotation);
            Vector3    targetPosition = transform.localPosition;

            StartCoroutine(Auto.MoveTo(transform, targetPosition, 0.5f, EaseType.QuadOut));
            // Only the rotation is awaited. Both moves take 0.5 s, so they end together before the
            // throwable is re-enabled and a behaviour is picked.
            yield return StartCoroutine(Auto.RotateTo(transform, targetRotation, 0.5f, EaseType.QuadOut));

            _throwable.enabled = true;

            PickNewBehaviour();
        }
        #endregion
    }
}
