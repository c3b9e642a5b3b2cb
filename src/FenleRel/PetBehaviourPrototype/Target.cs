/*
 * A target that reacts when a pet, a toy or a toy piece hits it. It turns off its collider, bursts
 * particles, shrinks away and grows back after ten seconds, while a separate timed sound sequence
 * plays. In Awake it turns to face the world origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenleRel.PetBehaviourPrototype
{
    public class Target : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _particles;
        [SerializeField] private AudioClip      _startSound;
        [SerializeField] private AudioClip      _explosion1Sound;
        [SerializeField] private AudioClip      _explosion2Sound;

        private Vector3 _initialScale;

        private AudioSource _audioSource;

        private void Awake ()
        {
            _audioSource = GetComponent<AudioSource>();
            _initialScale = transform.localScale;

            // Unit direction from the target to the world origin; LookRotation points the forward
            // axis that way, using the current right axis as the up hint.
            Vector3 towardsPosition = (Vector3.zero - transform.position).normalized;
            Quaternion towardsViewRotation = Quaternion.LookRotation(towardsPosition, transform.right);
            // Euler(0,0,0) is the identity rotation, so the result is the look rotation itself.
            transform.rotation = towardsViewRotation * Quaternion.Euler(new Vector3(0f,0f,0f));
        }

        private void OnCollisionEnter (Collision collision)
        {
            // Any hit from an object carrying one of these three components starts both sequences
            // together.
            if (collision.gameObject.GetComponent<PetController>() != null || collision.gameObject.GetComponent<ToyBase>() != null || collision.gameObject.GetComponent<InteractableToyPiece>() != null)
            {
                StartCoroutine(HitSequence());
                StartCoroutine(SoundSequence());
            }
        }



        /// <summary>
        /// Measured from the hit, it plays the start sound at 1 s, the start sound and first
        /// explosion together at 2 s, and the second explosion at 3 s.
        /// </summary>
        private IEnumerator SoundSequence ()
        {
            yield return new WaitForSeconds(1f);
            _audioSource.PlayOneShot(_startSound);

            yield return new WaitForSeconds(1f);
            _audioSource.PlayOneShot(_startSound);
            _audioSource.PlayOneShot(_explosion1Sound);

            yield return new WaitForSeconds(1f);
            _audioSource.PlayOneShot(_explosion2Sound);
        }

        private IEnumerator HitSequence ()
        {
            // The collider stays off for the whole sequence, about 11.5 seconds, so further hits
            // cannot restart it before the target is back.
            GetComponent<Collider>().enabled = false;

            _particles.Play();
            yield return new WaitForSeconds(1f);

            yield return StartCoroutine(Auto.ScaleTo(transform, Vector3.zero, 0.25f, EaseType.BackIn));

            yield return new WaitForSeconds(10f);

            // Grows back with QuadOut, which does not dip below zero scale as BackIn would.
            yield return StartCoroutine(Auto.ScaleTo(transform, _initialScale, 0.25f, EaseType.QuadOut));
            GetComponent<Collider>().enabled = true;
        }
    }
}
