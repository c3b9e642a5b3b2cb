/*
 * A scripted robot voice sequence stored as an asset holding an ordered array of segments. Each
 * segment names an audio asset, a trigger and a delay. Initialize subscribes the segment to the
 * game event that matches its trigger and keeps a callback. When that event fires, and for deck
 * triggers only if the current floor matches, the callback runs. Destroy removes the same
 * subscription and drops the callback. A segment with trigger None subscribes to nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class RobotScriptStaticData : ScriptableObject
{
    public ScriptSegment[] scriptSegments;
}

[Serializable]
public class ScriptSegment
{
    public enum AudioTrigger
    {
        None,
        ElevatorActivated,
        EnterLabDeck,
        EnterCargoDeck,
        EnterNavigationDeck,
        PickupFirstMutato,
        PickupSecondMutato
    }

    public RobotAudioStaticData audioStaticData;
    public AudioTrigger trigger;
    public float delaySeconds;

    /// <summary>
    /// Set by Initialize and cleared by Destroy; OnTriggered checks it, so events that arrive after
    /// Destroy do nothing.
    /// </summary>
    private System.Action _triggerCallback;

    /// <summary>
    /// Each call adds another handler, so calling this twice without Destroy runs the callback
    /// twice for each event.
    /// </summary>
    public void Initialize(System.Action triggerCallback) {

        _triggerCallback = triggerCallback;

        if(trigger == AudioTrigger.ElevatorActivated) {
            Elevator.OnElevatorActivated += OnTriggered;
        } else if(trigger == AudioTrigger.EnterLabDeck || trigger == AudioTrigger.EnterCargoDeck || trigger == AudioTrigger.EnterNavigationDeck) {
            // All three deck triggers listen to the same floor event; OnFloorEntered filters by
            // floor afterwards.
            GameController.Instance.OnFloorEntered += OnFloorEntered;
        } else if(trigger == AudioTrigger.PickupFirstMutato) {
            GameController.Instance.OnFirstMutatoPicked += OnTriggered;
        } else if(trigger == AudioTrigger.PickupSecondMutato) {
            GameController.Instance.OnSecondMutatoPicked += OnTriggered;
        }
    }

    /// <summary>
    /// Chooses which event to leave from the current trigger, so trigger must not change between
    /// Initialize and Destroy, or the original handler stays attached.
    /// </summary>
    public void Destroy() {

        _triggerCallback = null;

        if(trigger == AudioTrigger.ElevatorActivated) {
            Elevator.OnElevatorActivated -= OnTriggered;
        } else if(trigger == AudioTrigger.EnterLabDeck || trigger == AudioTrigger.EnterCargoDeck || trigger == AudioTrigger.EnterNavigationDeck) {
            GameController.Instance.OnFloorEntered -= OnFloorEntered;
        } else if(trigger == AudioTrigger.PickupFirstMutato) {
            GameController.Instance.OnFirstMutatoPicked -= OnTriggered;
        } else if(trigger == AudioTrigger.PickupSecondMutato) {
            GameController.Instance.OnSecondMutatoPicked -= OnTriggered;
        }
    }

    /// <summary>
    /// Reads the current floor when the event fires. For example, an EnterCargoDeck segment ignores
    /// entering the Lab and fires only on CargoHold.
    /// </summary>
    private void OnFloorEntered() {
        if(trigger == AudioTrigger.EnterLabDeck && GameController.Instance.currentFloor.floorID == FloorData.FloorID.Lab) {
            OnTriggered();
        } else if(trigger == AudioTrigger.EnterCargoDeck && GameController.Instance.currentFloor.floorID == FloorData.FloorID.CargoHold) {
            OnTriggered();
        } else if(trigger == AudioTrigger.EnterNavigationDeck && GameController.Instance.currentFloor.floorID == FloorData.FloorID.Navigation) {
            OnTriggered();
        }
    }

    private void OnTriggered() {

        if(_triggerCallback != null) {
            _triggerCallback();
        }
    }
}
