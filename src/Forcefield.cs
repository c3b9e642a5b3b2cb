/*
 * Plays the forcefield clip when a collider enters the trigger and stops it on exit. While a
 * collider stays inside, the child audio object moves to that collider, so the sound comes from
 * where it touches.
 */
using UnityEngine;

public class Forcefield : MonoBehaviour
{
    public AudioClip forceFieldSound;

    private Transform _audioTransform;
    private AudioSource _audioSource;

    void Awake()
    {
        // Requires a child named "AudioSource" with an AudioSource component; without it Find
        // returns null and Awake fails on the next line.
        _audioTransform = transform.Find("AudioSource");
        _audioSource = _audioTransform.GetComponent<AudioSource>();
        _audioSource.clip = forceFieldSound;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!_audioSource.isPlaying)
        {
            _audioSource.Play();
        }
    }

    void OnTriggerStay(Collider collider)
    {
        _audioTransform.position = collider.transform.position;
    }

    void OnTriggerExit(Collider collider)
    {
        if (_audioSource.isPlaying)
        {
            _audioSource.Stop();
        }
    }
}
