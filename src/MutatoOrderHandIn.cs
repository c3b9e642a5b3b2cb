/*
 * Serves one slot of the current system's order list. A thrown mutato that enters the trigger is
 * captured, turned to face the machine's forward, and checked against that slot's order. On a
 * match, the mutato is drawn along the waypoints, removed, and the order completed. Otherwise it
 * is blown back out. _currentMutato is the single mutato being handled, and the machine's own
 * collider stays off while it is held. Setup must run before any trigger, and ReleaseMutato or
 * Cleanup can free the machine early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MutatoOrderHandIn : FloorObject, IMutatoController
{
    public MutatoOrderScreen orderScreen;
    public AudioSource audioSource;
    public Transform[] wayPoints;
    public float[] wayPointTimes;
    public AudioClip errorSound;
    public AudioClip ejectSound;
    public AudioClip suckSound;
    public AudioClip cashSound;

    /// <summary>
    /// Index into currentSystemData.orders served by this machine, set once in Setup.
    /// </summary>
    private int _orderIndex;
    private Mutato _currentMutato;
    /// <summary>
    /// Null while the list has no order at _orderIndex; a mutato arriving then is always ejected.
    /// </summary>
    private MissionData _currentOrderData;

    public override void InitializeFloorObjectData( FloorObjectData floorObjectData )
    {
        base.InitializeFloorObjectData( floorObjectData );

        floorObjectData.isMoveable = false;
        floorObjectData.isPinned = false;
        floorObjectData.isRepaired = false;
    }

    public void Setup( FloorObjectData floorObjectData, int orderIndex )
    {
        base.Setup( floorObjectData );

        // The subscription lets an empty slot pick up an order added later.
        SystemData.OnOrderAdded += HandleOrderAdded;

        _orderIndex = orderIndex;

        // Example: with two orders, machines with indices 0 and 1 show an order, and index 2 hides
        // its screen until HandleOrderAdded finds an entry for it.
        if ( GameController.Instance.playerData.currentSystemData.orders.Count > _orderIndex )
        {
            _currentOrderData = GameController.Instance.playerData.currentSystemData.orders[_orderIndex];
            orderScreen.Setup( _currentOrderData );
        }
        else
        {
            orderScreen.gameObject.SetActive( false );
        }
    }

    public override void Cleanup()
    {
        base.Cleanup();

        SystemData.OnOrderAdded -= HandleOrderAdded;

        orderScreen.Cleanup();

        StopAllCoroutines();

        _currentMutato = null;
        _currentOrderData = null;

        // The trigger is turned back on because the stopped coroutines may have left it off.
        GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Called when something else takes control of the mutato. Stopping the coroutines keeps the
    /// suck or eject sequence from moving a mutato this machine no longer holds; the trigger they
    /// would have turned back on is turned on here.
    /// </summary>
    public void ReleaseMutato( Mutato mutato )
    {
        if ( _currentMutato == mutato )
        {
            StopAllCoroutines();

            _currentMutato = null;

            GetComponent<Collider>().enabled = true;
        }
    }

    void HandleOrderAdded()
    {
        // Runs on every added order, so a slot that already had one reloads whatever now sits at
        // _orderIndex.
        if ( GameController.Instance.playerData.currentSystemData.orders.Count > _orderIndex )
        {
            _currentOrderData = GameController.Instance.playerData.currentSystemData.orders[_orderIndex];

            orderScreen.gameObject.SetActive( true );
            orderScreen.Setup( _currentOrderData );
        }
    }

    void OnTriggerEnter( Collider collider )
    {
        // If we already have control of a mutato, don't respond to additional triggers until that mutato has been released
        if ( _currentMutato != null )
        {
            return;
        }

        var mutato = collider.GetComponent<Mutato>();
        // Only a mutato whose Throwable reports wasRecentlyDetached is accepted; one that wanders
        // into the trigger is ignored.
        if ( mutato != null && mutato.GetComponent<Throwable>().wasRecentlyDetached )
        {
            _currentMutato = mutato;

            StartCoroutine( HandleMutatoAdded() );
            // The machine's trigger stays off for the whole sequence; SuckUpMutato, EjectMutato,
            // ReleaseMutato and Cleanup turn it back on.
            GetComponent<Collider>().enabled = false;
        }
    }

    IEnumerator HandleMutatoAdded()
    {
        // For the 0.25 s turn, the mutato is pinned: behaviours stop, physics goes kinematic, and
        // it cannot be grabbed.
        _currentMutato.behaviourManager.StopBehaviours();

        _currentMutato.GetComponent<Collider>().enabled = false;
        _currentMutato.GetComponent<Rigidbody>().isKinematic = true;
        _currentMutato.GetComponent<Throwable>().Disable();

        _currentMutato.transform.position = transform.position;
        var targetRotation = Quaternion.LookRotation( transform.forward );
        yield return StartCoroutine( Auto.RotateTo( _currentMutato.transform, targetRotation, 0.25f, EaseType.QuadOut ) );

        // Once aligned, its collider and grabbing come back; SuckUpMutato turns them off again for
        // a match.
        _currentMutato.GetComponent<Collider>().enabled = true;
        _currentMutato.GetComponent<Throwable>().Enable();

        // With no order in the slot, or requirements not met, the mutato goes to EjectMutato.
        if ( _currentOrderData != null &&
                GameController.Instance.missionController.DoesMutatoMeetMissionRequirements( _currentMutato.data, _currentOrderData ) )
        {
            // The cash sound and CompleteOrder come only after SuckUpMutato has removed the
            // mutato.
            yield return StartCoroutine( SuckUpMutato() );
            audioSource.PlayOneShot( cashSound );
            GameController.Instance.missionController.CompleteOrder( _currentOrderData, _orderIndex );
        }
        else
        {
            // This is not awaited: the eject runs as its own coroutine and this one ends here.
            StartCoroutine( EjectMutato() );
        }
    }

    IEnumerator SuckUpMutato()
    {
        _currentMutato.GetComponent<Throwable>().Disable();
        _currentMutato.GetComponent<Collider>().enabled = false;

        yield return new WaitForSeconds( 1 );
        audioSource.PlayOneShot( suckSound );

        // wayPointTimes[i] is the seconds for the leg to wayPoints[i]; the arrays are read in
        // parallel, so wayPointTimes needs at least as many entries as wayPoints.
        for ( int i = 0; i < wayPoints.Length; i++ )
        {
            yield return StartCoroutine( Auto.MoveTo( _currentMutato.transform, wayPoints[i].position, wayPointTimes[i], EaseType.Linear ) );
        }

        _currentMutato.Remove( true );
        _currentMutato = null;

        // With the mutato removed, the trigger is turned back on for the next one.
        GetComponent<Collider>().enabled = true;
    }

    IEnumerator EjectMutato()
    {
        audioSource.PlayOneShot( errorSound );

        yield return new WaitForSeconds( 0.8f );
        audioSource.PlayOneShot( ejectSound );

        yield return new WaitForSeconds( 0.2f );

        _currentMutato.GetComponent<Rigidbody>().isKinematic = false;
        // The blast origin sits 0.5 units behind the mutato along its forward, inside the 1-unit
        // radius, so the force pushes it forward out of the machine.
        var forcePosition = _currentMutato.transform.position - _currentMutato.transform.forward * 0.5f;
        _currentMutato.GetComponent<Rigidbody>().AddExplosionForce( 1000f, forcePosition, 1f );
        _currentMutato = null;

        // The short wait gives the mutato time to clear the machine before its trigger is turned
        // back on.
        yield return new WaitForSeconds( 0.1f );
        GetComponent<Collider>().enabled = true;
    }
}
