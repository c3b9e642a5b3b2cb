/*
 * A grabbable toy part that plays pick-up, impact and movement sounds and reports grab and release
 * through two events. ToyBase subscribes to these events on every such piece it finds on itself
 * and its children, so grabbing any piece marks the whole toy as held. The movement sound is
 * driven by how far a check object moves per physics step, not by a rigidbody velocity.
 */
using UnityEngine;

namespace FenleRel.PetBehaviourPrototype
{
    public class InteractableToyPiece : MonoBehaviour
    {
        [SerializeField] protected AudioClip[] _pickUpSounds;
        [SerializeField] protected AudioClip[] _impactSounds;

        [SerializeField] protected AudioClip[]    _velocityChangeSounds;
        [SerializeField] protected Transform      _velocityCheckObject;
        /// <summary>
        /// Minimum distance the check object must move between two FixedUpdate calls to play a
        /// movement sound; with a 0.02 s step, a threshold of 0.1 means about 5 units per second.
        /// </summary>
        [SerializeField] protected float          _velocityChangeThreshold;

        private bool _isAttachedToHand;

        public event System.Action<VRHand> onAttachedToHand;
        public event System.Action<VRHand> onDetachedFromHand;

        // Components
        private AudioSource  _audioSource;

        protected Vector3 _lastPosition;


        private void Awake ()
        {
            _audioSource = GetComponent<AudioSource>();

            // Seeding the last position stops the first FixedUpdate from measuring from the origin
            // and playing a sound at start.
            if (_velocityCheckObject != null)
            {
                _lastPosition = _velocityCheckObject.position;
            }
        }

        protected virtual void OnCollisionEnter (Collision collision)
        {
            // Play impact sounds
            if (_audioSource != null && _impactSounds.Length > 0)
            {
                // Impact sounds need a relative speed of at least ToyBase.IMPACT_SOUND_FORCE,
                // which is 0.5, so gentle contacts stay silent.
                if (collision.relativeVelocity.magnitude >= ToyBase.IMPACT_SOUND_FORCE)
                {
                    _audioSource.PlayOneShot(_impactSounds[UnityEngine.Random.Range(0, _impactSounds.Length)]);
                }
            }
        }


        #region Attach / Detach Handling
        /// <summary>
        /// Called with the grabbing hand: sets the held flag, plays a random pick-up clip if there
        /// is one, then passes the hand to subscribers such as ToyBase.
        /// </summary>
        private void OnAttachedToHand (VRHand hand)
        {
            _isAttachedToHand = true;

            if (_audioSource != null && _pickUpSounds.Length > 0)
            {
                _audioSource.PlayOneShot(_pickUpSounds[UnityEngine.Random.Range(0, _pickUpSounds.Length)]);
            }

            if (onAttachedToHand != null)
            {
                onAttachedToHand(hand);
            }
        }

        private void OnDetachedFromHand (VRHand hand)
        {
            _isAttachedToHand = false;

            if (onDetachedFromHand != null)
            {
                onDetachedFromHand(hand);
            }
        }
        #endregion

        #region Velocity Handling
        private void FixedUpdate ()
        {
            if (_velocityCheckObject != null)
            {
                Vector3 currentPosition = _velocityCheckObject.position;

                if (Vector3.Distance(_lastPosition, currentPosition) >= _velocityChangeThreshold)
                {
                    // The isPlaying check keeps movement sounds from stacking: one starts only
                    // when the source is silent, so a pick-up or impact sound that is still
                    // playing also blocks it.
                    if (_audioSource != null && !_audioSource.isPlaying && _velocityChangeSounds.Length > 0)
                    {
                        _audioSource.PlayOneShot(_velocityChangeSounds[UnityEngine.Random.Range(0, _velocityChangeSounds.Length)]);
                    }
                }

                // Updated every step whether or not a sound played, so the distance is always
                // measured over a single step.
                _lastPosition = currentPosition;
            }
        }
        #endregion

    }
}
