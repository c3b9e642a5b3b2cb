// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController and StateMachineBehaviour (the
// Unity engine cannot be had here): triggers (bool parameters are accepted and unread); a controller that the host
// builds (states with a length and the state that follows, triggers that lead to a state from any state, behaviours
// per state) drives the current state and calls OnStateEnter/OnStateExit on the state's behaviours.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField]
        private RuntimeAnimatorController _runtimeAnimatorController;

        [System.NonSerialized]
        private readonly List<string> _triggers = new List<string>();
        [System.NonSerialized]
        private Dictionary<string, List<StateMachineBehaviour>> _behaviours;
        [System.NonSerialized]
        private RuntimeAnimatorController.State _state;
        [System.NonSerialized]
        private float _stateTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _runtimeAnimatorController; }
            set
            {
                _runtimeAnimatorController = value;
                _behaviours = null;
                _state = null;
            }
        }

        public void SetBool(string name, bool value)
        {
        }

        /// <summary>
        /// A trigger stays set until a transition of the controller consumes it.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (!_triggers.Contains(name))
            {
                _triggers.Add(name);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return StateInfo(_state);
        }

        internal override void EngineUpdate(float deltaTime)
        {
            if (_runtimeAnimatorController == null || _runtimeAnimatorController._states.Count == 0)
            {
                return;
            }
            if (_behaviours == null)
            {
                // Each animator gets its own copies of the controller's behaviours, as Unity does.
                _behaviours = new Dictionary<string, List<StateMachineBehaviour>>();
                foreach (RuntimeAnimatorController.State state in _runtimeAnimatorController._states)
                {
                    var copies = new List<StateMachineBehaviour>();
                    foreach (StateMachineBehaviour behaviour in state.behaviours)
                    {
                        copies.Add(behaviour.CloneForAnimator());
                    }
                    _behaviours[state.name] = copies;
                }
                GoTo(_runtimeAnimatorController._states[0]);
            }

            for (int i = 0; i < _triggers.Count; i++)
            {
                string target;
                if (_runtimeAnimatorController._triggers.TryGetValue(_triggers[i], out target))
                {
                    _triggers.RemoveAt(i);
                    GoTo(_runtimeAnimatorController.GetState(target));
                    return;
                }
            }

            _stateTime += deltaTime;
            if (_state.nextState != null && _stateTime >= _state.length)
            {
                GoTo(_runtimeAnimatorController.GetState(_state.nextState));
            }
        }

        private void GoTo(RuntimeAnimatorController.State state)
        {
            RuntimeAnimatorController.State previous = _state;
            AnimatorStateInfo previousInfo = StateInfo(previous);
            _state = state;
            _stateTime = 0f;
            if (previous != null)
            {
                foreach (StateMachineBehaviour behaviour in _behaviours[previous.name])
                {
                    behaviour.OnStateExit(this, previousInfo, 0);
                }
            }
            foreach (StateMachineBehaviour behaviour in _behaviours[state.name])
            {
                behaviour.OnStateEnter(this, StateInfo(state), 0);
            }
        }

        private static AnimatorStateInfo StateInfo(RuntimeAnimatorController.State state)
        {
            return state == null ? new AnimatorStateInfo() : new AnimatorStateInfo(state.name);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Matches the state's name, bare or with the layer ("Base Layer.Name").
        /// </summary>
        public bool IsName(string name)
        {
            return _name != null && (name == _name || name == "Base Layer." + _name);
        }
    }

    /// <summary>
    /// Host side: AddState (the first added is the default state), AddTrigger, AddBehaviour.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            public string name;
            public float length;
            public string nextState;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        internal readonly List<State> _states = new List<State>();
        internal readonly Dictionary<string, string> _triggers = new Dictionary<string, string>();

        /// <summary>
        /// When the state has run for its length it goes to nextState; with no nextState it loops.
        /// </summary>
        public void AddState(string name, float length, string nextState = null)
        {
            _states.Add(new State { name = name, length = length, nextState = nextState });
        }

        /// <summary>
        /// A set trigger is consumed and leads to toState from any state.
        /// </summary>
        public void AddTrigger(string trigger, string toState)
        {
            _triggers[trigger] = toState;
        }

        public void AddBehaviour(string state, StateMachineBehaviour behaviour)
        {
            GetState(state).behaviours.Add(behaviour);
        }

        internal State GetState(string name)
        {
            return _states.Find(s => s.name == name);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        internal StateMachineBehaviour CloneForAnimator()
        {
            return (StateMachineBehaviour)CloneMembers();
        }
    }
}
