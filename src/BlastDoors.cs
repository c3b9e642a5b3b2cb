/*
 * Drives a pair of blast doors as a fixed floor object whose open state lives in a BlastDoorsData
 * record. Setup sets the Animator to match the saved state. ToggleBlastDoors flips the state and
 * flags a save. OnStateExited raises the opened or closed event when the matching transition state
 * ends.
 */
using UnityEngine;
using System;

public class BlastDoors : FloorObject
{
	public event Action onBlastDoorsOpened;
	public event Action onBlastDoorsClosed;
	
	private Animator _animator;
	private BlastDoorsData _blastDoorsData;
	
	public bool isOpen { get { return _blastDoorsData.isOpen; } }
	
	
	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}
	
	public override void InitializeFloorObjectData(FloorObjectData floorObjectData)
	{
		base.InitializeFloorObjectData(floorObjectData);
		// Blast doors are never movable, pinnable or repairable, whatever the base copied from the
		// editor fields.
		floorObjectData.isMoveable = false;
		floorObjectData.isPinnable = false;
		floorObjectData.isRepairable = false;
	}
	
	public void Setup(BlastDoorsData blastDoorsData)
	{
		base.Setup(blastDoorsData);
		_blastDoorsData = blastDoorsData;
		
		// Uses the Opened/Closed triggers, which are distinct from the Open/Close triggers
		// ToggleBlastDoors uses, to match the stored state.
		if (blastDoorsData.isOpen) {
			_animator.SetTrigger("Opened");
		}
		else {
			_animator.SetTrigger("Closed");
		}
	}
	
	public override void Cleanup()
	{
		base.Cleanup();
		_blastDoorsData = null;
	}
	
	public void ToggleBlastDoors()
	{
		// Toggles only when the base layer rests in the state that matches the data, so a press
		// during a transition is ignored and the data never runs ahead of the animation.
		if (_blastDoorsData.isOpen &&
			_animator.GetCurrentAnimatorStateInfo(0).IsName("Blast Doors Opened")) {
			
			_animator.SetTrigger("Close");
			_blastDoorsData.isOpen = false;
			
			GameController.Instance.saveManager.FlagForSave();
		}
		else if (!_blastDoorsData.isOpen &&
			_animator.GetCurrentAnimatorStateInfo(0).IsName("Blast Doors Closed")) {
			
			_animator.SetTrigger("Open");
			_blastDoorsData.isOpen = true;
			
			GameController.Instance.saveManager.FlagForSave();
		}
	}
	
	private void OnStateExited(AnimatorStateInfo stateInfo)
	{
		if (stateInfo.IsName("Blast Doors Open")) {
			if (onBlastDoorsOpened != null) onBlastDoorsOpened();
		}
		else if (stateInfo.IsName("Blast Doors Close")) {
			if (onBlastDoorsClosed != null) onBlastDoorsClosed();
		}
	}
}
