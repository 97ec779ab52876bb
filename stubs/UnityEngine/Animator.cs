// Plain stand-in for Unity's UnityEngine.Animator, its controller asset and StateMachineBehaviour:
// not the engine. A controller maps each trigger to a chain of states played one after another.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        [NonSerialized]
        private List<string> m_Triggers = new List<string>();
        [NonSerialized]
        private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        [NonSerialized]
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [NonSerialized]
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        // The playing chain, the index of its playing state, that state's time and next event.
        [NonSerialized]
        private AnimatorState[] m_Chain;
        [NonSerialized]
        private int m_Index;
        [NonSerialized]
        private float m_Time;
        [NonSerialized]
        private int m_NextEvent;
        // Bumped on every state change, so a callback that changes the state ends the old work.
        [NonSerialized]
        private int m_Version;

        // Absorbs float error from summing frame times.
        private const float Epsilon = 1e-4f;

        /// <summary>
        /// Host-side: the triggers set and not yet taken or reset, in the order they were set.
        /// </summary>
        public IReadOnlyCollection<string> triggersSet => m_Triggers.AsReadOnly();

        /// <summary>
        /// Any name is accepted, since this stub declares no parameters; Unity warns when the
        /// controller has no parameter of that name.
        /// </summary>
        public void SetTrigger(string name)
        {
            m_Triggers.Remove(name);
            m_Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            m_Triggers.Remove(name);
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        /// <summary>
        /// A name never set gives 0 (or false) here without a warning; Unity warns when the
        /// controller has no such parameter.
        /// </summary>
        public int GetInteger(string name)
        {
            return m_Ints.TryGetValue(name, out int value) ? value : 0;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float value) ? value : 0;
        }

        public bool GetBool(string name)
        {
            return m_Bools.TryGetValue(name, out bool value) && value;
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            m_Chain = null;
            m_Version++;
        }

        internal static void StepAll(float deltaTime)
        {
            foreach (Animator animator in Host.Running<Animator>())
            {
                if (animator.running)
                    animator.Step(deltaTime);
            }
        }

        private void Step(float deltaTime)
        {
            AnimatorState[] taken = TakeTriggers();
            if (taken != null)
            {
                // A taken trigger switches at once, with no transition time: the old state's
                // OnStateExit runs before the new state's OnStateEnter. In Unity, the new state's
                // OnStateEnter comes when a transition starts and the old state's OnStateExit when
                // it ends.
                if (m_Chain != null && !Exit())
                    return;
                m_Chain = taken;
                m_Index = 0;
                Enter();
                return;
            }
            if (m_Chain == null)
                return;
            int version = m_Version;
            m_Time += deltaTime;
            while (version == m_Version && running)
            {
                AnimatorState state = m_Chain[m_Index];
                bool over = state.length > 0 && m_Time >= state.length - Epsilon;
                if (!FireEvents(over ? state.length : m_Time) || !over)
                    return;
                float left = Math.Max(0, m_Time - state.length);
                if (!Exit())
                    return;
                if (m_Index + 1 >= m_Chain.Length)
                {
                    m_Chain = null;
                    m_Version++;
                    return;
                }
                m_Index++;
                if (!Enter())
                    return;
                version = m_Version;
                m_Time = left;
            }
        }

        /// <summary>
        /// Removes every set trigger that has states; the last one's chain is returned.
        /// </summary>
        private AnimatorState[] TakeTriggers()
        {
            AnimatorState[] taken = null;
            if (runtimeAnimatorController == null)
                return null;
            foreach (string trigger in m_Triggers.ToArray())
            {
                if (runtimeAnimatorController.chains.TryGetValue(trigger, out AnimatorState[] chain) && chain.Length > 0)
                {
                    m_Triggers.Remove(trigger);
                    taken = chain;
                }
            }
            return taken;
        }

        // Each returns false when a callback changed the state or stopped the animator.
        private bool Enter()
        {
            int version = ++m_Version;
            m_Time = 0;
            m_NextEvent = 0;
            AnimatorState state = m_Chain[m_Index];
            foreach (StateMachineBehaviour behaviour in runtimeAnimatorController.behaviours.ToArray())
            {
                // The layer index passed is always 0, as only one layer is modeled.
                behaviour.OnStateEnter(this, new AnimatorStateInfo(state), 0);
                if (version != m_Version || !running)
                    return false;
            }
            return FireEvents(0);
        }

        private bool Exit()
        {
            int version = ++m_Version;
            AnimatorState state = m_Chain[m_Index];
            foreach (StateMachineBehaviour behaviour in runtimeAnimatorController.behaviours.ToArray())
            {
                behaviour.OnStateExit(this, new AnimatorStateInfo(state), 0);
                if (version != m_Version || !running)
                    return false;
            }
            return true;
        }

        private bool FireEvents(float upTo)
        {
            int version = m_Version;
            AnimationEvent[] events = m_Chain[m_Index].events;
            while (m_NextEvent < events.Length && events[m_NextEvent].time <= upTo + Epsilon)
            {
                AnimationEvent animationEvent = events[m_NextEvent++];
                SendMessage(animationEvent.functionName, animationEvent.intParameter);
                if (version != m_Version || !running)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The controller asset, supplied by the host: each trigger plays its chain of states.
    /// </summary>
    public sealed class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<string, AnimatorState[]> chains = new Dictionary<string, AnimatorState[]>();

        /// <summary>
        /// Every behaviour here gets OnStateEnter and OnStateExit for every state; in Unity a
        /// StateMachineBehaviour sits on a state or state machine and hears only its own.
        /// </summary>
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public void Add(string trigger, params AnimatorState[] states)
        {
            chains[trigger] = states ?? new AnimatorState[0];
        }
    }

    public sealed class AnimatorState
    {
        public readonly string name;
        public readonly string tag;
        // 0: plays until another state takes over.
        public readonly float length;
        // Sorted by time.
        public readonly AnimationEvent[] events;

        public AnimatorState(string name, string tag, float length, params AnimationEvent[] events)
        {
            this.name = name;
            this.tag = tag;
            this.length = length;
            this.events = (events ?? new AnimationEvent[0]).OrderBy(x => x.time).ToArray();
        }
    }

    public sealed class AnimationEvent
    {
        public readonly float time;
        public readonly string functionName;
        public readonly int intParameter;

        public AnimationEvent(float time, string functionName, int intParameter = 0)
        {
            this.time = time;
            this.functionName = functionName;
            this.intParameter = intParameter;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly string m_Tag;

        internal AnimatorStateInfo(AnimatorState state)
        {
            m_Name = state.name;
            m_Tag = state.tag;
        }

        public bool IsName(string name)
        {
            return name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }

        public bool IsTag(string tag)
        {
            return tag != null && tag == m_Tag;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
