/*
 * Accepts one mutato at a time for a single mission. Entering the trigger captures the mutato,
 * closes the trigger and aligns the mutato to the crate, and then the mission controller judges
 * it. A match is stored in mutatoData, removed from the world and reported through the callback. A
 * mismatch is ejected with sounds, and the trigger reopens. ReleaseMutato and Cleanup abort any
 * capture or ejection in progress.
 */
using UnityEngine;
using System;
using System.Collections;

public class MissionCrate : MonoBehaviour, IMutatoController
{
	public MissionCrateScreen missionCrateScreen;
	public GameObject crateDoor;
	
	public MutatoData mutatoData { get; set; }
	
	public AudioSource audioSource;
	public AudioClip errorSound;
	public AudioClip ejectSound;
	
	private MissionData _missionData;
	
	private Mutato _currentMutato;
	private Action _onMutatoAddedCallback;
	
	
	public void Setup(MissionData missionData, Action onMutatoAddedCallback)
	{
		_missionData = missionData;
		_onMutatoAddedCallback = onMutatoAddedCallback;
		
		missionCrateScreen.Setup(missionData);
	}
	
	public void Cleanup()
	{
		StopAllCoroutines();
		// Reopens the trigger in case Cleanup interrupted a capture or ejection that had closed
		// it.
		GetComponent<Collider>().enabled = true;
		
		_missionData = null;
		_currentMutato = null;
		_onMutatoAddedCallback = null;
		
		missionCrateScreen.Cleanup();
	}
	
	public void ReleaseMutato(Mutato mutato)
	{
		// Acts only when this crate holds that mutato, stopping its capture or ejection and
		// reopening the trigger.
		if (_currentMutato == mutato) {
			StopAllCoroutines();
			_currentMutato = null;
			mutatoData = null;
			
			GetComponent<Collider>().enabled = true;
		}
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		// A filled crate, or one already handling a mutato, ignores new arrivals.
		if (_currentMutato != null || mutatoData != null) {
			return;
		}
		
		Mutato mutato = collider.GetComponent<Mutato>();
		// Recently detached mutatos are not captured. Closing the trigger after a capture blocks
		// further entries.
		if (mutato != null &&
			!mutato.GetComponent<Throwable>().wasRecentlyDetached) {
			
			_currentMutato = mutato;
			StartCoroutine(HandleMutatoAdded());
			GetComponent<Collider>().enabled = false;
		}
	}
	
	private IEnumerator HandleMutatoAdded()
	{
		// Behaviours, collisions, physics and grabbing are suspended while the mutato is snapped
		// to the crate and turned over 0.25 s to face the crate's forward.
		_currentMutato.behaviourManager.StopBehaviours();
		_currentMutato.GetComponent<Collider>().enabled = false;
		
		_currentMutato.GetComponent<Rigidbody>().isKinematic = true;
		_currentMutato.GetComponent<Throwable>().Disable();
		_currentMutato.transform.position = transform.position;
		
		Quaternion targetRotation = Quaternion.LookRotation(transform.forward);
		yield return StartCoroutine(
			Auto.RotateTo(_currentMutato.transform, targetRotation, 0.25f, EaseType.QuadOut));
		
		_currentMutato.GetComponent<Collider>().enabled = true;
		_currentMutato.GetComponent<Throwable>().Enable();
		
		bool isMutatoCorrect = GameController.Instance.missionController.DoesMutatoMeetMissionRequirements(
			_currentMutato.data, _missionData);
		
		if (isMutatoCorrect) {
			// The data is kept before Remove(true), so IsCrateFilled stays true after the mutato
			// leaves the floor.
			mutatoData = _currentMutato.data;
			_currentMutato.Remove(true);
			_currentMutato = null;
			
			_onMutatoAddedCallback();
		}
		else {
			StartCoroutine(EjectMutato());
		}
	}
	
	private IEnumerator EjectMutato()
	{
		// The total delay before the push is 1.0 s: 0.8 s after the error sound and 0.2 s after
		// the eject sound.
		audioSource.PlayOneShot(errorSound);
		
		yield return new WaitForSeconds(0.8f);
		
		audioSource.PlayOneShot(ejectSound);
		
		yield return new WaitForSeconds(0.2f);
		
		_currentMutato.GetComponent<Rigidbody>().isKinematic = false;		
		// The explosion origin sits 0.5 units behind the aligned mutato, so the force of 1000 with
		// radius 1 pushes it out along the crate's forward.
		Vector3 forcePosition = _currentMutato.transform.position - _currentMutato.transform.forward * 0.5f;
		_currentMutato.GetComponent<Rigidbody>().AddExplosionForce(1000.0f, forcePosition, 1.0f);
		
		_currentMutato = null;
		
		// The 0.1 s gap gives the mutato time to leave before the trigger reopens.
		yield return new WaitForSeconds(0.1f);
		GetComponent<Collider>().enabled = true;
	}
	
	public bool IsCrateFilled()
	{
		return mutatoData != null;
	}
}
