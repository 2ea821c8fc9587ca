// Stand-in for the engine's animator: a controller is a list of states, each entered while its
// bool parameter is true, with the state machine behaviours that get its callbacks. Nothing is
// animated. RuntimeAnimatorController.AddState is the host's part: the controller asset's states.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        internal StateMachineBehaviour Copy() => (StateMachineBehaviour)MemberwiseClone();
    }

    /// <summary>
    /// Empty in this stub, so the callbacks get no hash, length or normalized time, unlike Unity's
    /// AnimatorStateInfo, which fills these in.
    /// </summary>
    public struct AnimatorStateInfo
    {
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type = AnimatorControllerParameterType.Bool;
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<(string parameter, StateMachineBehaviour[] behaviours)> states = new List<(string, StateMachineBehaviour[])>();

        /// <summary>The host's part: a state entered while the bool parameter is true.</summary>
        public void AddState(string boolParameter, params StateMachineBehaviour[] behaviours)
        {
            states.Add((boolParameter, behaviours));
        }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController controller;
        private List<StateMachineBehaviour[]> behaviours;
        private readonly Dictionary<string, bool> values = new Dictionary<string, bool>();
        private int current = -1;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                OwnBehaviours();
            }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return controller is null ? new AnimatorControllerParameter[0] : controller.states.Select(s => new AnimatorControllerParameter { name = s.parameter }).ToArray(); }
        }

        public void SetBool(string name, bool value) => values[name] = value;
        public bool GetBool(string name) => values.TryGetValue(name, out bool value) && value;

        /// <summary>Each animator gets its own copies of the controller's behaviours.</summary>
        internal void OwnBehaviours()
        {
            behaviours = controller?.states.Select(s => s.behaviours.Select(b => b.Copy()).ToArray()).ToList();
        }

        /// <summary>Activation resets the animator to no state with every parameter false.</summary>
        private void OnEnable()
        {
            current = -1;
            values.Clear();
        }

        internal void Step()
        {
            if (controller is null || !Runtime.Live(this))
            {
                return;
            }
            AnimatorStateInfo info = new AnimatorStateInfo();
            for (int i = 0; i < controller.states.Count; i++)
            {
                // Unity moves between states through transitions with conditions and durations.
                // Here a state is entered at once in the step its bool is found true, and the
                // first such state in the order added wins. It also stays current after its bool
                // turns false.
                if (i != current && GetBool(controller.states[i].parameter))
                {
                    if (current >= 0)
                    {
                        Call(current, b => b.OnStateExit(this, info, 0));
                    }
                    current = i;
                    Call(current, b => b.OnStateEnter(this, info, 0));
                    break;
                }
            }
            if (current >= 0)
            {
                Call(current, b => b.OnStateUpdate(this, info, 0));
            }
        }

        private void Call(int state, System.Action<StateMachineBehaviour> callback)
        {
            foreach (StateMachineBehaviour behaviour in behaviours[state])
            {
                try
                {
                    callback(behaviour);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
