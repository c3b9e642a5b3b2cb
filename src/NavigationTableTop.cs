using UnityEngine;

/// <summary>
/// Rotating table top with one navigation button per known system and the next one, and a handle
/// that turns the top while held.
/// </summary>
public class NavigationTableTop : MonoBehaviour
{
	public NavigationButton[] navigationButtons;
	public int selectedSystemIndex { get; private set; }

	SolarSystem _solarSystem;
	GameObject _handle;

	bool _isAttached;
	float _velocity;

	void Awake()
	{
		_solarSystem = transform.Find( "Solar System" ).GetComponent<SolarSystem>();
		_handle = transform.Find( "Handle" ).gameObject;
	}

	public void Setup()
	{
		var playerData = GameController.Instance.playerData;
		// Each visited system and the next one get a button; those beyond are hidden. If there are more
		// systems than buttons, the extra systems get no button.
		for ( int i = 0; i < navigationButtons.Length; i++ )
		{
			if ( playerData.systemDatas.Count >= i )
			{
				navigationButtons[i].gameObject.SetActive( true );
				navigationButtons[i].Setup( i, OnNavigationButtonPress );
			}
			else
			{
				navigationButtons[i].gameObject.SetActive( false );
			}
		}

		_solarSystem.UpdateSystem();
	}

	public void Cleanup()
	{
		for ( int i = 0; i < navigationButtons.Length; i++ )
		{
			navigationButtons[i].Cleanup();
		}
	}

	void OnNavigationButtonPress( int systemIndex )
	{
		selectedSystemIndex = systemIndex;
	}

	void HandHoverUpdate( VRHand hand )
	{
		// Trigger or grip grabs the handle. The hover lock keeps the hand on this table until it
		// is released.
		if ( hand.GetStandardInteractionButtonDown() || ( hand.controller != null && hand.controller.GetPressDown( Valve.VR.EVRButtonId.k_EButton_Grip ) ) )
		{
			if ( hand.currentAttachedObject != _handle )
			{
				hand.HoverLock( GetComponent<VRInteractable>() );
				hand.AttachObject( _handle, true, "Attach Point", true );
				_isAttached = true;
				_velocity = 0f;
			}
		}
		else if ( hand.GetStandardInteractionButtonUp() || ( hand.controller != null && hand.controller.GetPressUp( Valve.VR.EVRButtonId.k_EButton_Grip ) ) )
		{
			if ( hand.currentAttachedObject == _handle )
			{
				hand.HoverUnlock( GetComponent<VRInteractable>() );
				hand.DetachObject( _handle );
				_isAttached = false;
			}
		}

		if ( _isAttached )
		{
			// The handle is flattened to the table's height so the top only turns about its
			// vertical axis. For example, handle at (1, 2, 0) and table at (0, 1, 0) give
			// direction (1, 0, 0), a 90° turn from +Z.
			var handleFlatPosition = new Vector3( _handle.transform.position.x, transform.position.y, _handle.transform.position.z );
			var tablePosition = transform.position;
			var directionToHandle = ( handleFlatPosition - tablePosition ).normalized;

			var newRotation = Quaternion.LookRotation( directionToHandle );
			_velocity = Quaternion.Angle( transform.rotation, newRotation );
			transform.rotation = newRotation;
		}
	}
}
