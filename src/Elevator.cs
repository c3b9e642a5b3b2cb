/*
 * Runs the elevator that moves the player between floors. A single instance, kept by Instance and
 * Awake, follows the active floor's height and plays a tube-down, load-floor, tube-up sequence.
 * Only one sequence runs at a time, tracked by _elevatorCoroutine.
 */
using UnityEngine;
using System;
using System.Collections;

public class Elevator : MonoBehaviour
{
	public static Action OnElevatorActivated;
	
	private static Elevator _instance;
	private Transform _tube;
	private Coroutine _elevatorCoroutine;
	private Vector3 _initialPosition;
	
	
	public static Elevator Instance
	{
		get
		{
			if (_instance == null) {
				_instance = FindObjectOfType<Elevator>();
			}
			return _instance;
		}
	}
	
	private void Awake()
	{
		if (_instance == null) {
			_instance = this;
		}
		else if (this != _instance) {
			// A second Elevator destroys its own GameObject, so Instance keeps pointing at the
			// first one.
			Destroy(gameObject);
		}
		
		_initialPosition = transform.position;
		
		_tube = transform.Find("Tube");
	}
	
	public void AttachToFloor(Floor floor)
	{
		Vector3 position = _initialPosition;
		// Keeps the starting height as an offset above the floor: a start y of 0.5 and a floor y
		// of 20 give y 20.5.
		position.y += floor.transform.position.y;
		transform.position = position;
	}
	
	public void GotoFloor(FloorData.FloorID targetFloor)
	{
		// Calls made while a sequence is running are ignored, and the event fires only when a new
		// sequence starts.
		if (_elevatorCoroutine == null) {
			_elevatorCoroutine = StartCoroutine(ElevatorSequence(targetFloor));
			
			if (OnElevatorActivated != null) OnElevatorActivated();
		}
	}
	
	private IEnumerator ElevatorSequence(FloorData.FloorID targetFloor)
	{
		Vector3 initialPosition = _tube.localPosition;
		
		Vector3 targetPosition = initialPosition;
		// The tube drops 2 units in local space over 0.5 s before the floor is swapped, and it
		// returns to its starting point afterwards.
		targetPosition.y -= 2;
		
		yield return StartCoroutine(Auto.MoveTo(_tube, targetPosition, 0.5f, EaseType.QuadOut));
		
		yield return new WaitForSeconds(0.5f);
		
		// Held mutatos are dropped before LoadFloor replaces the current floor.
		GameController.Instance.currentFloor.DropAllMutatos();
		yield return StartCoroutine(GameController.Instance.LoadFloor(targetFloor));
		
		yield return StartCoroutine(Auto.MoveTo(_tube, initialPosition, 0.5f, EaseType.QuadIn));
		
		// Clearing the handle lets GotoFloor accept the next request.
		_elevatorCoroutine = null;
	}
}
