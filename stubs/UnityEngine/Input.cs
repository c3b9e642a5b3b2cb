// Stand-in for UnityEngine.Input and KeyCode (the Unity engine cannot be had here): the keyboard is the host's
// (EngineHost.PressKey/ReleaseKey); a key reads up during the frame after its release.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Plus = 43,
        Minus = 45,
        KeypadMinus = 269,
        KeypadPlus = 270,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        /// <summary>
        /// At the start of a frame: the keys the host holds now, and which changed since the last frame.
        /// </summary>
        internal static void NextFrame()
        {
            _up.Clear();
            foreach (KeyCode key in _held)
            {
                if (!_pressed.Contains(key))
                {
                    _up.Add(key);
                }
            }
            _held.Clear();
            _held.UnionWith(_pressed);
        }

        internal static void Reset()
        {
            _pressed.Clear();
            _held.Clear();
            _up.Clear();
        }
    }
}
