/*
 * Plays the tutorial's spoken steps. When a loaded save has an incomplete tutorial, it plays the
 * script named after the current step, and each finished script advances the step and starts the
 * next.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	private AudioController _audioController;

	private bool _isTutorialActive;
	private Coroutine _audioCoroutine;

	private void Awake()
	{
		_audioController = GetComponent<AudioController>();

		AddListeners();
	}

	private void AddListeners()
	{
		// OnGameLoaded is a static event, so OnDestroy removes the handler to stop it reaching a
		// destroyed controller.
		SaveManager.OnGameLoaded += OnGameLoaded;
	}

	private void OnDestroy()
	{
		SaveManager.OnGameLoaded -= OnGameLoaded;
	}

	/// <summary>
	/// A script stopped here counts as finished, so the step advances through OnAudioComplete; when
	/// that already started the next step's script, it is not started again.
	/// </summary>
	private void PlayTutorialAudioIfAbleTo()
	{
		Debug.Log("PlayTutorialAudioIfAbleTo");

		if (_isTutorialActive)
		{
			if (_audioCoroutine != null)
			{
				StopCoroutine(_audioCoroutine);
				OnAudioComplete();
			}

			var saveGame = GameController.Instance.saveManager.activeSavedGameData;

			if (_audioCoroutine == null)
			{
				PlayTutorialAudio(saveGame.tutorialStep.ToString());
			}
		}		
	}

	private void PlayTutorialAudio(string scriptName)
	{
		_audioCoroutine = StartCoroutine(_audioController.PlayScript("Tutorial/" + scriptName, OnAudioComplete));
	}

	private void OnAudioComplete()
	{
		Debug.Log("OnAudioComplete");
		// Cleared first, so the nested PlayTutorialAudioIfAbleTo sees no running script and starts
		// the next one.
		_audioCoroutine = null;

		var saveData = GameController.Instance.saveManager.activeSavedGameData;

		// Only None and PickFirstMutato advance, each saving and then playing the next step's
		// script; any other step starts nothing further here.
		if (saveData.tutorialStep == TutorialStep.None)
		{
			saveData.SetTutorialStep(TutorialStep.PickFirstMutato);
			GameController.Instance.saveManager.FlagForSave();
			PlayTutorialAudioIfAbleTo();
		}
		else if (saveData.tutorialStep == TutorialStep.PickFirstMutato)
		{
			saveData.SetTutorialStep(TutorialStep.PickSecondMutato);
			GameController.Instance.saveManager.FlagForSave();
			PlayTutorialAudioIfAbleTo();
		}
	}

	private void OnGameLoaded()
	{
		_isTutorialActive = !GameController.Instance.saveManager.activeSavedGameData.isTutorialComplete;
		PlayTutorialAudioIfAbleTo();
	}

	public void OnFloorEntered(Floor floor)
	{
	}
}
