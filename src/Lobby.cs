/*
 * Sets up the lobby's game management and elevator screens, and keeps the elevator disabled until
 * a saved game is active. If no save is active when Setup runs, it subscribes to
 * SaveManager.OnGameLoaded. The handler enables the elevator on the first load and then
 * unsubscribes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lobby : Floor
{
    [SerializeField] GameManagementScreen _gameManagementScreen;
    [SerializeField] ElevatorScreen _elevatorScreen;

    public override List<FloorObjectData> InitializeFloorObjectDatas()
    {
        // The lobby has no floor objects of its own, so its list is empty.
        return new List<FloorObjectData>();
    }

    public override IEnumerator Setup()
    {
        yield return StartCoroutine( base.Setup() );

        _gameManagementScreen.Setup();
        _elevatorScreen.Setup();

        if ( GameController.Instance.saveManager.activeSavedGameData == null )
        {
            _elevatorScreen.Disable();
            SaveManager.OnGameLoaded += HandleGameLoaded;
        }
        else
        {
            _elevatorScreen.Enable();
        }
    }

    public override void Cleanup()
    {
        base.Cleanup();

        _elevatorScreen.Cleanup();
        // This covers leaving the lobby before any game loads; removing a handler that is not
        // subscribed does nothing.
        SaveManager.OnGameLoaded -= HandleGameLoaded;
    }

    public override void ReleaseControlOfMutato( Mutato mutato )
    {
        // Mutato does not have a control lock here
    }

    void HandleGameLoaded()
    {
        SaveManager.OnGameLoaded -= HandleGameLoaded;

        _elevatorScreen.Enable();
    }
}
