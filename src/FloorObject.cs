/*
 * Base behaviour that ties a scene object on a floor to its FloorObjectData record.
 * InitializeFloorObjectData fills a fresh record from the editor flags and the current transform.
 * Setup binds a record and keeps its transform current at each serialization, until Cleanup or
 * Remove unbinds it.
 */
using UnityEngine;

public class FloorObject : MonoBehaviour
{
	
	public FloorObjectData data { get { return _floorObjectData; } }
	
	[SerializeField] protected bool _isPinnable;
	[SerializeField] protected bool _isRepairable;
	
	protected FloorObjectData _floorObjectData;
	
	
	public virtual void InitializeFloorObjectData(FloorObjectData floorObjectData)
	{
		floorObjectData.isPinnable = _isPinnable;
		floorObjectData.isRepairable = _isRepairable;
		floorObjectData.position = transform.position;
		floorObjectData.rotation = transform.rotation.eulerAngles;
	}
	
	public virtual void Setup(FloorObjectData floorObjectData)
	{
		_floorObjectData = floorObjectData;
		// Subscribing here gives every save the live position and rotation. Cleanup and Remove
		// must unsubscribe to match.
		_floorObjectData.onBeforeSerialize += UpdateFloorObjectDataTransforms;
	}
	
	public virtual void Cleanup()
	{
		_floorObjectData.onBeforeSerialize -= UpdateFloorObjectDataTransforms;
		_floorObjectData = null;
	}
	
	public void UpdateFloorObjectDataTransforms()
	{
		_floorObjectData.position = transform.position;
		_floorObjectData.rotation = transform.rotation.eulerAngles;
	}
	
	public virtual void Remove(bool removeData)
	{
		_floorObjectData.onBeforeSerialize -= UpdateFloorObjectDataTransforms;
		// The reference is cleared only after the GameController call, so data is still set during
		// that call.
		GameController.Instance.RemoveFloorObject(this, removeData);
		_floorObjectData = null;
	}
	
	public void OnEnterSpace()
	{
		DisableGravity();
	}
	
	public void OnExitSpace()
	{
		EnableGravity();
	}
	
	public void DisableGravity()
	{
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		rigidbody.useGravity = false;
		// Angular drag 0 lets objects spin freely in space; EnableGravity restores a drag of 5.
		rigidbody.angularDrag = 0;
	}
	
	public void EnableGravity()
	{
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		rigidbody.useGravity = true;
		rigidbody.angularDrag = 5;
	}
}
