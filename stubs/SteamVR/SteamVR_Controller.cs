// Stand-in for SteamVR_Controller (the VR runtime is not available here): the tracked controllers are
// Devices whose buttons the host presses and releases, kept in a static registry by device index. Each
// VRHand registers its own Device when it wakes.
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public class SteamVR_Controller
    {
        public enum DeviceRelation
        {
            Leftmost,
            Rightmost
        }

        public class Device
        {
            /// <summary>
            /// The duration of every haptic pulse triggered on this device, in order.
            /// </summary>
            public readonly List<ushort> hapticPulses = new List<ushort>();

            public int index { get; private set; }

            internal VRHand hand;

            private readonly HashSet<EVRButtonId> _pressed = new HashSet<EVRButtonId>();
            private readonly Dictionary<EVRButtonId, int> _downFrames = new Dictionary<EVRButtonId, int>();
            private readonly Dictionary<EVRButtonId, int> _upFrames = new Dictionary<EVRButtonId, int>();

            internal Device(int i)
            {
                index = i;
            }

            /// <summary>
            /// Host side: the button goes down; GetPressDown reads true during the next frame.
            /// </summary>
            public void Press(EVRButtonId buttonId)
            {
                if (_pressed.Add(buttonId))
                {
                    _downFrames[buttonId] = Time.frameCount + 1;
                }
            }

            /// <summary>
            /// Host side: the button comes up; GetPressUp reads true during the next frame.
            /// </summary>
            public void Release(EVRButtonId buttonId)
            {
                if (_pressed.Remove(buttonId))
                {
                    _upFrames[buttonId] = Time.frameCount + 1;
                }
            }

            public bool GetPress(EVRButtonId buttonId)
            {
                return _pressed.Contains(buttonId);
            }

            public bool GetPressDown(EVRButtonId buttonId)
            {
                int frame;
                return _downFrames.TryGetValue(buttonId, out frame) && frame == Time.frameCount;
            }

            public bool GetPressUp(EVRButtonId buttonId)
            {
                int frame;
                return _upFrames.TryGetValue(buttonId, out frame) && frame == Time.frameCount;
            }

            public void TriggerHapticPulse(ushort durationMicroSec, EVRButtonId buttonId)
            {
                hapticPulses.Add(durationMicroSec);
            }
        }

        private static readonly Dictionary<int, Device> _devices = new Dictionary<int, Device>();

        public static Device Input(int deviceIndex)
        {
            Device device;
            if (!_devices.TryGetValue(deviceIndex, out device))
            {
                device = new Device(deviceIndex);
                _devices[deviceIndex] = device;
            }
            return device;
        }

        /// <summary>
        /// There is no tracking space here: the leftmost controller is the tracked one held by the Left hand,
        /// the rightmost the one held by the Right hand; -1 when there is none. Only controllers are
        /// registered, and they are placed relative to the headset (relativeTo 0).
        /// </summary>
        public static int GetDeviceIndex(DeviceRelation relation, ETrackedDeviceClass deviceClass, int relativeTo)
        {
            VRHand.HandType handType = relation == DeviceRelation.Leftmost ? VRHand.HandType.Left : VRHand.HandType.Right;
            foreach (Device device in _devices.Values)
            {
                if (device.hand != null && device.hand.controllerTracked && device.hand.GuessCurrentHandType() == handType)
                {
                    return device.index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gives the hand a Device at the lowest free index from 1 (0 is the headset). An index whose hand
        /// is gone is free again.
        /// </summary>
        internal static Device Register(VRHand hand)
        {
            int index = 1;
            Device device;
            while (_devices.TryGetValue(index, out device) && device.hand != null)
            {
                index++;
            }
            device = new Device(index);
            device.hand = hand;
            _devices[index] = device;
            return device;
        }
    }
}
