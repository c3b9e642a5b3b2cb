/*
 * Places the scene's single robot on each floor it enters and starts its welcome speech and
 * tutorial handling, using the AudioController and TutorialController on the same GameObject.
 */
using UnityEngine;

public class Robot : MonoBehaviour
{
	[SerializeField]
	private AudioClip _welcomeAudioClip;

	private TutorialController _tutorialController;
	private AudioController _audioController;

	#region Singleton

	public static Robot Instance
	{
		get
		{
			if (_instance == null)
			{
				// Falls back to a scene search when read before any Awake has registered an
				// instance.
				_instance = FindObjectOfType<Robot>();
			}
			return _instance;
		}
	}
	private static Robot _instance;

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else if (this != _instance)
		{
			// A second robot removes its own GameObject and keeps the first registered instance.
			Destroy(gameObject);
		}

		_tutorialController = GetComponent<TutorialController>();
		_audioController = GetComponent<AudioController>();
	}

	#endregion

	public void AttachToFloor(Floor floor)
	{ 
		var attachPosition = floor.transform.Find("RobotContainer");
		transform.position = attachPosition.position;

		// The welcome clip plays only in the Lobby when no saved game is active.
		if (floor.floorID == FloorData.FloorID.Lobby && GameController.Instance.saveManager.activeSavedGameData == null)
		{
			StartCoroutine(_audioController.PlayAudio(_welcomeAudioClip));
		}

		_tutorialController.OnFloorEntered(floor);
	}
}
