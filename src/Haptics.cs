/*
 * Plays a short train of controller vibration pulses for a hand, at most one train per hand at a
 * time. The hand's guessed side picks the leftmost or rightmost controller. Each pulse is followed
 * by a fixed 0.05 second wait, so 4 pulses last about 0.2 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class Haptics : MonoBehaviour
{
    [SerializeField]
    private int _pulses;

    /// <summary>
    /// Hands in this list have a train running, and further requests for them are ignored until it
    /// ends.
    /// </summary>
    private List<VRHand> _hands = new List<VRHand>();
    private WaitForSeconds _interval = new WaitForSeconds(0.05f);

    public void TriggerHaptics(VRHand hand)
    {
        if (!_hands.Contains(hand))
        {
            SteamVR_Controller.DeviceRelation relation = hand.GuessCurrentHandType() == VRHand.HandType.Left ? SteamVR_Controller.DeviceRelation.Leftmost : SteamVR_Controller.DeviceRelation.Rightmost;
            int deviceIndex = SteamVR_Controller.GetDeviceIndex(relation, ETrackedDeviceClass.Controller, 0);

            _hands.Add(hand);
            StartCoroutine(HapticSequence(hand, deviceIndex));
        }
    }

    private IEnumerator HapticSequence(VRHand hand, int deviceIndex)
    {
        for (int i = 0; i < _pulses; ++i)
        {
            // Each pulse lasts 500 microseconds on the chosen device.
            SteamVR_Controller.Input(deviceIndex).TriggerHapticPulse(500, Valve.VR.EVRButtonId.k_EButton_Axis0);
            yield return _interval;
        }

        _hands.Remove(hand);
    }
}
