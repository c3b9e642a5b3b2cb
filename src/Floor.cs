/*
 * Keeps a floor's live mutatos and floor objects in step with its FloorData record. Setup respawns
 * saved mutatos and spawnable objects one after another, attaches the robot and the elevator, and
 * subscribes Cleanup to the game-loaded event. Cleanup writes transforms back, removes everything
 * and unsubscribes. EvacuateFloor runs one sequence at a time, throwing free mutatos toward a
 * target.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class Floor : MonoBehaviour
{
	public FloorData.FloorID floorID;
	public string floorName;
	public string floorDescription;
	
	public bool canStoreMutatos;
	
	public FloorData floorData { get { return _floorData; } }
	public event Action onFloorEvacuated;
	
	protected FloorData _floorData;
	protected bool _isEvacuating;
	
	protected List<Mutato> _mutatos;
	protected List<FloorObject> _floorObjects;
	
	
	public virtual void Awake()
	{
		_mutatos = new List<Mutato>();
		_floorObjects = new List<FloorObject>();
	}
	
	public virtual IEnumerator Setup()
	{
		// Nothing is spawned when no saved game is active, but the robot and the elevator are
		// still attached.
		if (GameController.Instance.saveManager.activeSavedGameData != null) {
			
			if (_floorData == null) {
				_floorData = GameController.Instance.playerData.GetFloorData(floorID);
			}
			
			// Flying mutatos get a random spawn height, and every spawn gets a random yaw. Each
			// spawn finishes before the next one starts.
			foreach (var mutatoData in _floorData.mutatoDatas) {
				Vector3 spawnPosition = GetRandomSpawnPosition(false, mutatoData.isFlying);
				Quaternion spawnRotation = Quaternion.Euler(new Vector3(0,UnityEngine.Random.Range(0f,360f),0));
				
				yield return StartCoroutine(
					GameController.Instance.SpawnMutato(mutatoData, spawnPosition, spawnRotation, false, null, true,
						delegate(Mutato mutato) {
							_mutatos.Add(mutato);
						}
					));
			}
			
			foreach (var floorObjectData in _floorData.floorObjectDatas) {
				if (floorObjectData.isSpawnable) {
					yield return StartCoroutine(
						GameController.Instance.SpawnFloorObject(floorObjectData, false,
							delegate(FloorObject floorObject) {
								_floorObjects.Add(floorObject);
							}
						));
				}
			}
		}
		
		Robot.Instance.AttachToFloor(this);
		Elevator.Instance.AttachToFloor(this);
		
		// Cleanup runs when a saved game is loaded. Cleanup removes this handler itself, so each
		// Setup pairs with one Cleanup.
		SaveManager.OnGameLoaded += Cleanup;
	}
	
	public virtual void Cleanup()
	{
		SaveManager.OnGameLoaded -= Cleanup;
		
		// Iterates over copies so that the loops are unaffected if Remove changes the live lists.
		List<Mutato> mutatosCopy = new List<Mutato>(_mutatos);
		List<FloorObject> floorObjectsCopy = new List<FloorObject>(_floorObjects);
		
		foreach (Mutato mutato in mutatosCopy) {
			// Transforms are written into the data first. Passing false mirrors
			// RemoveMutato/RemoveFloorObject, where false keeps the FloorData entry.
			mutato.UpdateMutatoDataTransforms();
			mutato.Remove(false);
		}
		
		foreach (FloorObject floorObject in floorObjectsCopy) {
			floorObject.UpdateFloorObjectDataTransforms();
			floorObject.Remove(false);
		}
		
		_mutatos.Clear();
		_floorObjects.Clear();
	}
	
	public void AddMutato(Mutato mutato)
	{
		// A duplicate live entry is skipped, but _floorData.AddMutato is called either way.
		if (!_mutatos.Contains(mutato)) {
			_mutatos.Add(mutato);
		}
		
		_floorData.AddMutato(mutato.data);
	}
	
	public void RemoveMutato(Mutato mutato, bool removeData)
	{
		_mutatos.Remove(mutato);
		
		// With removeData false, only the live reference goes, and the mutato stays in the floor's
		// saved data.
		if (removeData) {
			_floorData.RemoveMutato(mutato.data);
		}
	}
	
	public void AddFloorObject(FloorObject floorObject)
	{
		_floorObjects.Add(floorObject);
		
		_floorData.AddFloorObject(floorObject.data);
	}
	
	public void RemoveFloorObject(FloorObject floorObject, bool removeData)
	{
		_floorObjects.Remove(floorObject);
		
		if (removeData) {
			_floorData.RemoveFloorObject(floorObject.data);
		}
	}
	
	public void DropAllMutatos()
	{
		foreach (Mutato mutato in _mutatos) {
			if (mutato.GetComponent<Throwable>().isAttached) {
				mutato.Drop();
			}
		}
	}
	
	/// <summary>
	/// Evacuates the floor.
	/// In doing so, the mutatos are ejected to the target.
	/// </summary>
	public void EvacuateFloor(Transform target)
	{
		// A second call is ignored until the flag clears; the base sequence clears it after 3 s.
		if (!_isEvacuating) {
			HandleEvacuateFloor(target);
			
			_isEvacuating = true;
		}
	}
	
	/// <summary>
	/// Override this to provide custom behavior when the floor is evacuated.
	/// In the default floor it moves the mutatos through the window.
	/// </summary>
	protected virtual void HandleEvacuateFloor(Transform target)
	{
		StartCoroutine(MoveMutatosSequence(target));
	}
	
	/// <summary>
	/// Moves the mutatos through the window.
	/// </summary>
	protected IEnumerator MoveMutatosSequence(Transform target)
	{
		foreach (Mutato mutato in _mutatos) {
			// Held mutatos and panel mutatos in a nest stay put. Each of the others is released
			// from the floor's controllers and launched in its own coroutine without waiting.
			if (!mutato.GetComponent<Throwable>().isAttached
				&& !mutato.isPanelMutatoInNest) {
				
				ReleaseControlOfMutato(mutato);
				
				StartCoroutine(MoveMutatoToWindowSequence(mutato, target));
			}
		}
		
		// The wait is fixed rather than tied to the per-mutato coroutines, each of which moves for
		// 1 s.
		yield return new WaitForSeconds(3.0f);
		
		if (onFloorEvacuated != null) onFloorEvacuated();
		
		_isEvacuating = false;
	}
	
	protected IEnumerator MoveMutatoToWindowSequence(Mutato mutato, Transform target)
	{
		mutato.behaviourManager.StopBehaviours();
		// Physics and collisions are off during the scripted move and are restored before the
		// push.
		mutato.GetComponent<Rigidbody>().isKinematic = true;
		mutato.GetComponent<Collider>().enabled = false;
		
		// Aims at a random point within 0.5 units of the target, so the mutatos spread out instead
		// of converging on one spot.
		Vector3 targetPosition = UnityEngine.Random.insideUnitSphere * 0.5f;
		targetPosition += target.position;
		
		// The push direction comes from the starting position. It is scaled by 200 below, so a
		// 2-unit gap becomes a force of 400.
		Vector3 force = targetPosition - mutato.transform.position;
		
		yield return StartCoroutine(
			Auto.MoveTo(
				mutato.transform,
				transform.InverseTransformPoint(targetPosition),
				1.0f,
				EaseType.QuadIn));
		
		mutato.GetComponent<Rigidbody>().isKinematic = false;
		mutato.GetComponent<Collider>().enabled = true;
		mutato.GetComponent<Rigidbody>().AddForceAtPosition(force * 200.0f, mutato.transform.position);
	}
	
	public Vector3 GetRandomSpawnPosition(bool isLocal, bool isFlying)
	{
		// isLocal picks a base height of 0 or this floor's world y. Flying mutatos get up to 1.5
		// above it, so a floor at y 10 gives 10 to 11.5. x and z stay within ±1 either way.
		float baseY = isLocal ? 0.0f : transform.position.y;
		float y = isFlying ? UnityEngine.Random.Range(baseY, baseY + 1.5f) : baseY;
		return new Vector3(UnityEngine.Random.Range(-1f, 1f), y, UnityEngine.Random.Range(-1f, 1f));
	}
}
