// Stand-in for UnityEngine.MonoBehaviour, Coroutine, YieldInstruction and WaitForSeconds (the Unity engine cannot be
// had here): the game's scripts; their Awake, OnEnable, Start, Update, ... are found by name and called by
// EngineHost. Coroutines run as in Unity: to the first yield at once, then each frame after Update.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// A running coroutine: what it waits on (null = the next frame, WaitForSeconds, another Coroutine), since
    /// which frame and time.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal object _waitingOn;
        internal int _waitFrame;
        internal double _waitTime;
        internal bool _finished;
        internal bool _stopped;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool _awoken;
        [NonSerialized]
        internal bool _onEnableCalled;
        [NonSerialized]
        internal bool _started;

        /// <summary>
        /// Runs the routine to its first yield now; null (with an error logged) when the object is inactive.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine._owner == this)
            {
                EngineHost.StopCoroutine(routine);
            }
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this);
        }
    }
}
