using UnityEngine;

/// <summary>
/// EvacButton is a PressableButton with the following additional behavior.
/// When the button is pressed and released, the floor is evacuated.
/// This means that the mutatos being evacuated are ejected to a specified target.
/// </summary>
public class EvacButton : PressableButton 
{
	public Transform evacTarget;
	
	/// <summary>
	/// Evacuation starts on release. The floor ignores repeat requests while an evacuation is still
	/// running.
	/// </summary>
	public void HandlePressUp()
	{
		GameController.Instance.currentFloor.EvacuateFloor(evacTarget);
	}
}
