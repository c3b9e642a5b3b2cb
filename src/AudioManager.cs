using UnityEngine;

/// <summary>
/// Plays a mutato's sounds through the AudioSource on the same object. The voice's normal and
/// distressed sounds come from Setup; hit and growing sounds are the same for every mutato.
/// </summary>
public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private AudioClip _hitSound;
    [SerializeField]
    private AudioClip _growingSound;

    private AudioSource _audioSource;
    private AudioClip[] _normalSounds;
    private AudioClip[] _distressedSounds;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Takes the sounds of the species that supplies the voice; a mutato without a voice (null, e.g.
    /// SpawnRandomMutato's) stays silent.
    /// </summary>
    public void Setup(MutatoStaticData voiceStaticData)
    {
        if (voiceStaticData == null)
        {
            return;
        }
        _normalSounds = voiceStaticData.normalSounds;
        _distressedSounds = voiceStaticData.distressedSounds;
    }

    public void PlayNormalSound()
    {
        PlayRandomSound(_normalSounds);
    }

    public void PlayDistressedSound()
    {
        PlayRandomSound(_distressedSounds);
    }

    public void PlayHitSound()
    {
        _audioSource.PlayOneShot(_hitSound);
    }

    public void PlayGrowingSound()
    {
        _audioSource.PlayOneShot(_growingSound);
    }

    /// <summary>
    /// Nothing plays before Setup or for a voice without sounds.
    /// </summary>
    private void PlayRandomSound(AudioClip[] sounds)
    {
        if (sounds == null || sounds.Length == 0)
        {
            return;
        }

        _audioSource.PlayOneShot(sounds[Random.Range(0, sounds.Length)]);
    }
}
