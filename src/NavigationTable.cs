/*
 * Sets up the navigation table, which finds its rotating top and go-to button by child name. The
 * button is wired to travel to the system selected on the top, and the top rebuilds whenever the
 * player's system changes. Setup and Cleanup add and remove that OnSystemChanged subscription as a
 * pair.
 */
using UnityEngine;

public class NavigationTable : FloorObject
{
    NavigationTableTop _tableTop;
    GotoSystemButton _gotoSystemButton;

    public override void InitializeFloorObjectData( FloorObjectData floorObjectData )
    {
        base.InitializeFloorObjectData( floorObjectData );

        floorObjectData.isMoveable = false;
        floorObjectData.isPinned = false;
        floorObjectData.isRepaired = false;
    }

    void Awake()
    {
        // The child names must match exactly; otherwise Find returns null and GetComponent throws.
        _tableTop = transform.Find( "Navigation Table Top" ).GetComponent<NavigationTableTop>();
        _gotoSystemButton = transform.Find( "Go To System Button" ).GetComponent<GotoSystemButton>();
    }

    public override void Setup( FloorObjectData floorObjectData )
    {
        base.Setup( floorObjectData );

        _tableTop.Setup();
        _gotoSystemButton.Setup( OnGotoSystemButtonPress );

        PlayerData.OnSystemChanged += _tableTop.Setup;
    }

    public override void Cleanup()
    {
        base.Cleanup();

        PlayerData.OnSystemChanged -= _tableTop.Setup;

        _tableTop.Cleanup();
        _gotoSystemButton.Cleanup();
    }

    public void OnGotoSystemButtonPress()
    {
        // Pressing while the current system is selected does nothing.
        if ( _tableTop.selectedSystemIndex != GameController.Instance.playerData.currentSystemIndex )
        {
            GameController.Instance.playerData.GotoSystem( _tableTop.selectedSystemIndex );
        }
    }
}
