/*
 * Moves a thrown mutato to another floor. A mutato entering the trigger is captured, turned to
 * face the transporter, and left distressed until the transporter screen picks a floor.
 * TransferMutato then drives it to the up or down waypoint, adds its data to that floor, and
 * removes it from this one. _sequenceCoroutine is non-null while any animation runs, which blocks
 * new captures and transfers. ReleaseMutato and Cleanup stop it and drop the captured mutato.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MutatoTransporter : FloorObject, IMutatoController
{
    [SerializeField] MutatoTransporterScreen _mutatoTransporterScreen;
    [SerializeField] AudioSource _audioSource;

    public Transform upWayPoint;
    public Transform downWayPoint;

    public float upWayPointSeconds;
    public float downWayPointSeconds;

    public AudioClip suckSound;

    private Mutato _currentMutato;
    /// <summary>
    /// Holds the currently running coroutine. It is reassigned to the inner RotateTo or MoveTo
    /// while they run and set back to null when a sequence finishes.
    /// </summary>
    private Coroutine _sequenceCoroutine;

    public override void InitializeFloorObjectData( FloorObjectData floorObjectData )
    {
        base.InitializeFloorObjectData( floorObjectData );

        floorObjectData.isMoveable = false;
        floorObjectData.isPinned = false;
        floorObjectData.isRepaired = false;
    }

    public override void Setup( FloorObjectData floorObjectData )
    {
        base.Setup( floorObjectData );

        // TransferMutato is handed to the screen as the action that takes the chosen floor.
        _mutatoTransporterScreen.Setup( TransferMutato );
    }

    public override void Cleanup()
    {
        base.Cleanup();

        if ( _sequenceCoroutine != null )
        {
            StopCoroutine( _sequenceCoroutine );
        }

        _sequenceCoroutine = null;
        _currentMutato = null;
        _mutatoTransporterScreen.Cleanup();
    }

    public void ReleaseMutato( Mutato mutato )
    {
        if ( _currentMutato == mutato )
        {
            if ( _sequenceCoroutine != null )
            {
                StopCoroutine( _sequenceCoroutine );
            }

            _sequenceCoroutine = null;
            _currentMutato = null;
        }
    }

    void OnTriggerEnter( Collider collider )
    {
        // Only one mutato at a time, and none while an animation is still running.
        if ( _currentMutato != null || _sequenceCoroutine != null )
        {
            return;
        }

        var mutato = collider.GetComponent<Mutato>();
        // Only a mutato whose Throwable reports wasRecentlyDetached is accepted.
        if ( mutato != null && mutato.GetComponent<Throwable>().wasRecentlyDetached )
        {
            _currentMutato = mutato;

            _sequenceCoroutine = StartCoroutine( HandleMutatoAdded() );
        }
    }

    IEnumerator HandleMutatoAdded()
    {
        _currentMutato.behaviourManager.StopBehaviours();

        _currentMutato.GetComponent<Collider>().enabled = false;
        _currentMutato.GetComponent<Rigidbody>().isKinematic = true;
        _currentMutato.GetComponent<Throwable>().Disable();

        _currentMutato.transform.position = transform.position;
        var targetRotation = Quaternion.LookRotation( transform.forward );
        // The field now points at the rotation; clearing it after the turn is what lets
        // TransferMutato start.
        yield return _sequenceCoroutine = StartCoroutine( Auto.RotateTo( _currentMutato.transform, targetRotation, 0.25f, EaseType.QuadOut ) );

        _currentMutato.GetComponent<Collider>().enabled = true;
        _currentMutato.GetComponent<Throwable>().Enable();
        // After alignment the mutato can be grabbed again, and it plays the distressed animation
        // while waiting.
        _currentMutato.animationManager.PlayDistressed();

        _sequenceCoroutine = null;
    }

    public void TransferMutato( FloorData.FloorID floorID )
    {
        // Ignored with no captured mutato, or while the capture turn or an earlier transfer is
        // still animating.
        if ( _currentMutato != null && _sequenceCoroutine == null )
        {
            // Block other controls while animating
            _currentMutato.GetComponent<Throwable>().Disable();
            _currentMutato.GetComponent<Collider>().enabled = false;

            // upWayPoint takes priority; downWayPoint and its seconds are used only when
            // upWayPoint is null, so at least one must be assigned.
            var targetPosition = upWayPoint != null ? upWayPoint.position : downWayPoint.position;
            var duration = upWayPoint != null ? upWayPointSeconds : downWayPointSeconds;

            _sequenceCoroutine = StartCoroutine( AnimateMutato( floorID, targetPosition, duration ) );
        }
    }

    IEnumerator AnimateMutato( FloorData.FloorID targetFloor, Vector3 targetPosition, float duration )
    {
        // Animate Mutato suction thingy
        _audioSource.PlayOneShot( suckSound );

        // The mutato is pulled to the waypoint with BackIn easing over duration seconds.
        yield return _sequenceCoroutine = StartCoroutine( Auto.MoveTo( _currentMutato.transform, targetPosition, duration, EaseType.BackIn ) );

        // Remove and store Mutato
        GameController.Instance.currentFloor.RemoveMutato( _currentMutato, true );
        // The target floor's data receives the mutato's data, while this floor drops the mutato
        // and its object is removed.
        GameController.Instance.playerData.GetFloorData( targetFloor ).AddMutato( _currentMutato.data );
        _currentMutato.SetRandomMutatoDataTransforms( false );
        _currentMutato.Remove( false );
        _currentMutato = null;

        // End coroutine
        _sequenceCoroutine = null;
    }
}
