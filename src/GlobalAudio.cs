using UnityEngine;

/// <summary>
/// Sounds that belong to no single object, played through the AudioSource on the same object.
/// </summary>
public class GlobalAudio : MonoBehaviour
{
	[SerializeField]
	private AudioClip _tooManyMutatosSound;

	private AudioSource _audioSource;

	private void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Tells the player the floor is full and no more mutatos can be taken from a nest.
	/// </summary>
	public void PlayTooManyMutatosSound()
	{
		_audioSource.PlayOneShot(_tooManyMutatosSound);
	}
}
