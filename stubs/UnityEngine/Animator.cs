// Stand-in for Unity's Animator (with AnimatorUpdateMode, AnimatorStateInfo), Animation and AnimationClip
// (engine part): nothing is animated. The Animator keeps its parameters and its current state; the state
// machine and the animation events that the code relies on come from the prefab's data:
//   "defaultState": "Show",
//   "transitions": [{"from": "Show", "to": "Hide", "parameter": "Visible", "value": 0}]  (from "" = any state;
//                  taken when the parameter is set to value, or when the trigger of that name is set),
//   "events": [{"state": "Hide", "function": "OnHideAnimationDone", "delay": 0.25}]
// When a state becomes current (Play, a transition, or the default state on Awake), each of its events sends
// its function to the GameObject (GameObject.SendMessage) after delay seconds of the Animator's time.
// Unity's Animator is a Behaviour; this one is a MonoBehaviour so that EngineLoop runs its Update.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    public class Animator : MonoBehaviour
    {
        [Serializable]
        public class StateTransition
        {
            public string from = "";
            public string to = "";
            public string parameter = "";
            public float value;
        }

        [Serializable]
        public class StateEvent
        {
            public string state = "";
            public string function = "";
            public float delay;
        }

        [SerializeField] string defaultState = "";
        [SerializeField] List<StateTransition> transitions = new List<StateTransition>();
        [SerializeField] List<StateEvent> events = new List<StateEvent>();
        [SerializeField] AnimatorUpdateMode m_UpdateMode;

        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly List<StateEvent> pending = new List<StateEvent>();
        string currentState;
        float stateTime;
        int entries;

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode
        {
            get { return m_UpdateMode; }
            set { m_UpdateMode = value; }
        }

        public void Play(string stateName)
        {
            if (stateName != currentState)
                Enter(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(currentState);
        }

        public void SetBool(string name, bool value)
        {
            SetParameter(name, value ? 1f : 0f);
        }

        public void SetInteger(string name, int value)
        {
            SetParameter(name, value);
        }

        public void SetFloat(string name, float value)
        {
            SetParameter(name, value);
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Evaluate(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        public bool GetBool(string name)
        {
            return GetFloat(name) != 0f;
        }

        public int GetInteger(string name)
        {
            return (int)GetFloat(name);
        }

        public float GetFloat(string name)
        {
            float value;
            return parameters.TryGetValue(name, out value) ? value : 0f;
        }

        void SetParameter(string name, float value)
        {
            parameters[name] = value;
            Evaluate(name);
        }

        // Takes the first transition, from the current state or any state, whose condition on this parameter holds.
        void Evaluate(string parameter)
        {
            foreach (StateTransition t in transitions)
            {
                if (t.parameter != parameter || t.to == currentState || !string.IsNullOrEmpty(t.from) && t.from != currentState)
                    continue;
                bool holds = triggers.Contains(parameter) || Math.Abs(GetFloat(parameter) - t.value) < 1e-4f;
                if (!holds)
                    continue;
                triggers.Remove(parameter);
                Enter(t.to);
                return;
            }
        }

        void Enter(string state)
        {
            currentState = state;
            stateTime = 0f;
            entries++;
            pending.Clear();
            pending.AddRange(events.Where(e => e.state == state));
        }

        void Awake()
        {
            if (currentState == null && !string.IsNullOrEmpty(defaultState))
                Enter(defaultState);
        }

        void Update()
        {
            if (pending.Count == 0)
                return;
            stateTime += (m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            int entry = entries;
            foreach (StateEvent e in pending.OrderBy(e => e.delay).ToList())
            {
                if (e.delay > stateTime + 1e-5f || entry != entries || isDestroyed)
                    break;
                pending.Remove(e);
                gameObject.SendMessage(e.function, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public sealed class AnimationClip : Object
    {
    }

    // Legacy Animation: keeps its clips; Play reports whether there is a clip to play.
    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];

        public AnimationClip clip
        {
            get { return m_Animation; }
            set { m_Animation = value; }
        }

        public AnimationClip GetClip(string name)
        {
            return m_Animations.FirstOrDefault(c => c != null && c.name == name);
        }

        public bool Play()
        {
            return m_Animation != null;
        }
    }
}
