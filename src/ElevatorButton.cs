/*
 * Sends the elevator to targetFloor on press, finding it by the GameObject name "Elevator".
 */
using UnityEngine;

public class ElevatorButton : PressableButton
{
	public FloorData.FloorID targetFloor;
	
	public void HandlePress()
	{
		Elevator elevator = GameObject.Find("Elevator").GetComponent<Elevator>();
		if (elevator != null) {
			elevator.GotoFloor(targetFloor);
		}
	}
}
