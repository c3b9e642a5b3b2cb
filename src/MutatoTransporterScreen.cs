using System;
using UnityEngine;

/// <summary>
/// One button per destination floor; the scene wires only the destinations this transporter
/// offers. A press hands the floor to the action given to Setup.
/// </summary>
public class MutatoTransporterScreen : MonoBehaviour
{
    Action<FloorData.FloorID> _onFloorSelected;

    public void Setup( Action<FloorData.FloorID> onFloorSelected )
    {
        _onFloorSelected = onFloorSelected;
    }

    public void Cleanup()
    {
        _onFloorSelected = null;
    }

    public void HandleLobbyPressed()
    {
        SelectFloor( FloorData.FloorID.Lobby );
    }

    public void HandleLabPressed()
    {
        SelectFloor( FloorData.FloorID.Lab );
    }

    public void HandleCargoHoldPressed()
    {
        SelectFloor( FloorData.FloorID.CargoHold );
    }

    public void HandleNavigationPressed()
    {
        SelectFloor( FloorData.FloorID.Navigation );
    }

    void SelectFloor( FloorData.FloorID floorID )
    {
        _onFloorSelected( floorID );
    }
}
