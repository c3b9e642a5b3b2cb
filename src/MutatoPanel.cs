/*
 * Runs a panel of three selection screens, each with its own cage. Choosing a mutato on a screen
 * spawns a clone of that data at the screen's spawn point, kinematic and idle. Screens map to
 * spawn points in reverse: screen 1 to point 2, screen 2 to point 1, screen 3 to point 0. The
 * spawn point stored in each mutato's MutatoPanelData is how later calls find its screen. The
 * paired _mutatoN and _isSpawningN fields allow one spawn at a time per cage. Taking a mutato out
 * adds it to the floor and disables its screen; returning it re-enables the screen and can respawn
 * the same data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One record per spawn, handed to GameController.SpawnMutato. Its spawnPoint, read back through
/// mutato.mutatoPanelData, tells the panel which cage and screen a mutato belongs to.
/// </summary>
public class MutatoPanelData
{
    public MutatoPanel mutatoPanel;
    /// <summary>
    /// Set to 2, 1 and 0 for screens 1, 2 and 3, matching the spawnPoints index used.
    /// </summary>
    public int nestIndex;
    public Transform spawnPoint;
    /// <summary>
    /// Always OnMutatoReturnedToCage here; the bool chooses between respawning in the cage and
    /// removing the mutato from the floor.
    /// </summary>
    public System.Action<Mutato, bool> onMutatoReturnedCallback;
}

public class MutatoPanel : FloorObject
{
    /// <summary>
    /// Needs at least three entries, because indices 0, 1 and 2 are read directly, one per cage.
    /// </summary>
    public Transform[] spawnPoints;

    [SerializeField] MutatoSelectScreen _screen1;
    [SerializeField] MutatoSelectScreen _screen2;
    [SerializeField] MutatoSelectScreen _screen3;

    public Transform jumpPoint { get { return _jumpPoint; } }
    [SerializeField] Transform _jumpPoint;

    /// <summary>
    /// _mutato1 to _mutato3 belong to screens 1 to 3, which use spawn points 2, 1 and 0.
    /// </summary>
    Mutato _mutato1;
    Mutato _mutato2;
    Mutato _mutato3;

    /// <summary>
    /// True from the start of a spawn until its callback stores the mutato; screen changes for that
    /// cage are ignored meanwhile.
    /// </summary>
    bool _isSpawning1;
    bool _isSpawning2;
    bool _isSpawning3;

    public override void InitializeFloorObjectData( FloorObjectData floorObjectData )
    {
        base.InitializeFloorObjectData( floorObjectData );

        floorObjectData.isMoveable = false;
        floorObjectData.isPinnable = false;
        floorObjectData.isRepairable = true;
    }

    public override void Setup( FloorObjectData floorObjectData )
    {
        base.Setup( floorObjectData );

        _screen1.OnMutatoScreenChanged += HandleScreen1Changed;
        _screen2.OnMutatoScreenChanged += HandleScreen2Changed;
        _screen3.OnMutatoScreenChanged += HandleScreen3Changed;

        // Screens 1 and 2 are always usable. Screen 3 needs three unlocked mutatos: with only two,
        // it is locked and waits for PlayerData.OnMutatoUnlocked.
        _screen1.Setup( true );
        _screen2.Setup( true );

        var mutatoCount = GameController.Instance.playerData.unlockedMutatos.Count;
        if ( mutatoCount < 3 )
        {
            _screen3.Setup( false );
            _screen3.Lock();

            PlayerData.OnMutatoUnlocked += HandleMutatoUnlocked;
        }
        else
        {
            _screen3.Setup( true );
        }
    }

    public override void Cleanup()
    {
        base.Cleanup();

        _screen1.OnMutatoScreenChanged -= HandleScreen1Changed;
        _screen2.OnMutatoScreenChanged -= HandleScreen2Changed;
        _screen3.OnMutatoScreenChanged -= HandleScreen3Changed;
        // This removal also runs when screen 3 was never locked or has already unsubscribed;
        // removing an absent handler does nothing.
        PlayerData.OnMutatoUnlocked -= HandleMutatoUnlocked;

        _screen1.Cleanup();
        _screen2.Cleanup();
        _screen3.Cleanup();

        // Each cage that holds a mutato has it removed and its fields reset.
        if ( _mutato1 != null )
        {
            _mutato1.Remove( false );
            _mutato1 = null;

            _isSpawning1 = false;
        }

        if ( _mutato2 != null )
        {
            _mutato2.Remove( false );
            _mutato2 = null;

            _isSpawning2 = false;
        }

        if ( _mutato3 != null )
        {
            _mutato3.Remove( false );
            _mutato3 = null;

            _isSpawning3 = false;
        }
    }

    void HandleMutatoUnlocked()
    {
        // The handler unsubscribes on its first call, so the first unlock event unlocks screen 3
        // and sets it up.
        PlayerData.OnMutatoUnlocked -= HandleMutatoUnlocked;

        _screen3.Unlock();
        _screen3.Setup( true );
    }

    void HandleScreen1Changed()
    {
        // Skipped while this cage is still spawning, so quick repeated changes cannot start two
        // spawns for one cage.
        if ( _screen1.selectedMutatoData != null && !_isSpawning1 )
        {
            // A new selection replaces the mutato already in the cage.
            if ( _mutato1 != null )
            {
                _mutato1.Remove( false );
                _mutato1 = null;
            }

            var mutatoPanelData = new MutatoPanelData();
            mutatoPanelData.mutatoPanel = this;
            mutatoPanelData.nestIndex = 2;
            mutatoPanelData.spawnPoint = spawnPoints[2];
            mutatoPanelData.onMutatoReturnedCallback = OnMutatoReturnedToCage;

            _isSpawning1 = true;

            // The lambda runs once the spawn completes, storing the mutato and freeing the cage
            // for the next selection.
            StartCoroutine( SpawnMutato( _screen1.selectedMutatoData.Clone(), mutatoPanelData, (Mutato mutato) =>
            {
                _mutato1 = mutato;
                _isSpawning1 = false;
            } ) );
        }
    }

    /// <summary>
    /// Same as HandleScreen1Changed, for screen 2 and spawn point 1.
    /// </summary>
    void HandleScreen2Changed()
    {
        if ( _screen2.selectedMutatoData != null && !_isSpawning2 )
        {
            if ( _mutato2 != null )
            {
                _mutato2.Remove( false );
                _mutato2 = null;
            }

            var mutatoPanelData = new MutatoPanelData();
            mutatoPanelData.mutatoPanel = this;
            mutatoPanelData.nestIndex = 1;
            mutatoPanelData.spawnPoint = spawnPoints[1];
            mutatoPanelData.onMutatoReturnedCallback = OnMutatoReturnedToCage;

            _isSpawning2 = true;

            StartCoroutine( SpawnMutato( _screen2.selectedMutatoData.Clone(), mutatoPanelData, (Mutato mutato) =>
            {
                _mutato2 = mutato;
                _isSpawning2 = false;
            } ) );
        }
    }

    /// <summary>
    /// Same as HandleScreen1Changed, for screen 3 and spawn point 0.
    /// </summary>
    void HandleScreen3Changed()
    {
        if ( _screen3.selectedMutatoData != null && !_isSpawning3 )
        {
            if ( _mutato3 != null )
            {
                _mutato3.Remove( false );
                _mutato3 = null;
            }

            var mutatoPanelData = new MutatoPanelData();
            mutatoPanelData.mutatoPanel = this;
            mutatoPanelData.nestIndex = 0;
            mutatoPanelData.spawnPoint = spawnPoints[0];
            mutatoPanelData.onMutatoReturnedCallback = OnMutatoReturnedToCage;

            _isSpawning3 = true;

            StartCoroutine( SpawnMutato( _screen3.selectedMutatoData.Clone(), mutatoPanelData, ( Mutato mutato ) =>
             {
                 _mutato3 = mutato;
                 _isSpawning3 = false;
             } ) );
        }
    }

    /// <summary>
    /// Waits for GameController.SpawnMutato, puts the new mutato into its caged state, then passes
    /// it to callback, which records it in the cage fields.
    /// </summary>
    IEnumerator SpawnMutato( MutatoData mutatoData, MutatoPanelData mutatoPanelData, System.Action<Mutato> callback )
    {
        yield return StartCoroutine( GameController.Instance.SpawnMutato( mutatoData,
                                                                        mutatoPanelData.spawnPoint.position,
                                                                        mutatoPanelData.spawnPoint.rotation,
                                                                        false,
                                                                        mutatoPanelData,
                                                                        false,
                                                                        ( Mutato mutato ) =>
         {
             // A caged mutato is kinematic, has its behaviours stopped, and plays the panel idle
             // animation.
             mutato.GetComponent<Rigidbody>().isKinematic = true;
             mutato.behaviourManager.StopBehaviours();
             mutato.animationManager.PlayPanelIdle();

             // Grabbing is allowed only if the current floor has room for another mutato, checked
             // once at spawn time.
             if ( !GameController.Instance.currentFloor.floorData.hasRoomForMutato )
             {
                 mutato.GetComponent<Throwable>().Disable();
             }
             else
             {
                 mutato.GetComponent<Throwable>().Enable();
             }

             callback( mutato );
         } ) );
    }

    /// <summary>
    /// Adds the taken mutato to the current floor and disables the matching screen, so that cage's
    /// selection cannot change while its mutato is out. A spawn point that is neither 2 nor 1 maps
    /// to screen 3.
    /// </summary>
    public void OnMutatoTakenFromCage( Mutato mutato )
    {
        GameController.Instance.currentFloor.AddMutato( mutato );

        if ( mutato.mutatoPanelData.spawnPoint == spawnPoints[2] )
        {
            _screen1.Disable();
        }
        else if ( mutato.mutatoPanelData.spawnPoint == spawnPoints[1] )
        {
            _screen2.Disable();
        }
        else
        {
            _screen3.Disable();
        }
    }

    /// <summary>
    /// Example: a mutato from spawnPoints[1] returned with respawn true clears _mutato2, sets
    /// _isSpawning2, starts a new spawn from its data into cage 1, and then enables screen 2.
    /// </summary>
    void OnMutatoReturnedToCage( Mutato mutato, bool respawn )
    {
        if ( !respawn )
        {
            // Only a return without respawn removes the mutato from the floor here.
            GameController.Instance.currentFloor.RemoveMutato( mutato, true );
        }

        if ( mutato.mutatoPanelData.spawnPoint == spawnPoints[2] )
        {
            if ( respawn )
            {
                _mutato1 = null;
                _isSpawning1 = true;

                // The respawn reuses the returned mutato's data and panel data, so it lands at the
                // same spawn point.
                StartCoroutine( SpawnMutato( mutato.data, mutato.mutatoPanelData, ( Mutato x ) =>
                {
                    _mutato1 = x;
                    _isSpawning1 = false;
                } ) );
            }

            _screen1.Enable();
        }
        else if ( mutato.mutatoPanelData.spawnPoint == spawnPoints[1] )
        {
            if ( respawn )
            {
                _mutato2 = null;
                _isSpawning2 = true;

                StartCoroutine( SpawnMutato( mutato.data, mutato.mutatoPanelData, ( Mutato x ) =>
                 {
                     _mutato2 = x;
                     _isSpawning2 = false;
                 } ) );
            }

            _screen2.Enable();
        }
        else
        {
            if ( respawn )
            {
                _mutato3 = null;
                _isSpawning3 = true;

                StartCoroutine( SpawnMutato( mutato.data, mutato.mutatoPanelData, ( Mutato x ) =>
                 {
                     _mutato3 = x;
                     _isSpawning3 = false;
                 } ) );
            }

            _screen3.Enable();
        }
    }

    public void OnDrawGizmos()
    {
        for ( int i = 0; i < spawnPoints.Length; i++ )
        {
            // Editor-only gizmo: a small sphere marks each spawn point.
            Gizmos.DrawSphere( spawnPoints[i].position, 0.025f );
        }
    }
}
