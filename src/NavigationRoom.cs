/*
 * Sets up the navigation room, holding the navigation table and the elevator screen.
 * InitializeFloorObjectDatas creates the table's data under a fixed ID, and Setup finds it again
 * by that ID in the player's saved floor data. The room's own objects are set up before base.Setup
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NavigationRoom : Floor
{
    /// <summary>
    /// Links the table to its saved data; both methods must use this same ID.
    /// </summary>
    const string NAVIGATION_TABLE_ID = "navigationTable";

    [SerializeField] NavigationTable _navigationTable;
    [SerializeField] ElevatorScreen _elevatorScreen;

    public override List<FloorObjectData> InitializeFloorObjectDatas()
    {
        var floorObjectDatas = new List<FloorObjectData>();

        var navTableData = new FloorObjectData();
        navTableData.objectID = NAVIGATION_TABLE_ID;
        _navigationTable.InitializeFloorObjectData( navTableData );
        floorObjectDatas.Add( navTableData );

        return floorObjectDatas;
    }

    public override IEnumerator Setup()
    {
        // Loaded here so the table's data is available before base.Setup runs.
        _floorData = GameController.Instance.playerData.GetFloorData( floorID );
        _navigationTable.Setup( _floorData.GetFloorObjectData( NAVIGATION_TABLE_ID ) );
        _elevatorScreen.Setup();

        yield return StartCoroutine( base.Setup() );
    }

    public override void Cleanup()
    {
        base.Cleanup();

        _navigationTable.Cleanup();
        _elevatorScreen.Cleanup();
    }
}
