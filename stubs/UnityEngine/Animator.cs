// Stand-in for outside code: UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour of the Unity
// engine. There is no animator controller or animation data: the animator keeps its parameters, and each
// SetTrigger or SetBool starts a state of StateLength (one second). The StateMachineBehaviours that the controller
// would carry are the host's list Behaviours: each gets OnStateEnter when a state starts and OnStateExit when
// it has run its length. Changes made in one frame start one state; a state replaced before its end does not
// exit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float lengthValue;

        /// <summary>The state's length in seconds.</summary>
        public float length => lengthValue;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        /// <summary>The stand-in's own member for the host: the behaviours of this animator's controller.
        /// A copy made by Object.Instantiate gets its own instances of them, as in the engine.</summary>
        public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();

        /// <summary>The length in seconds of each state.</summary>
        const float StateLength = 1f;

        /// <summary>What the animator is running. It is not copied with the component: a copy (whose field
        /// still points at the original's run) starts afresh, as an instantiated animator does.</summary>
        sealed class Run
        {
            internal Animator animator;
            internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
            internal readonly Dictionary<string, int> ints = new Dictionary<string, int>();
            internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
            internal bool inState;
            internal int stateFrame = -1;
            internal float stateEnd;
            internal AnimatorStateInfo stateInfo;
        }

        Run run;

        public Animator()
        {
            run = new Run { animator = this };
        }

        /// <summary>This animator's run; a copy's first call gives it its own run and behaviours.</summary>
        Run Live()
        {
            if (run.animator == this) return run;
            for (int i = 0; i < Behaviours.Count; i++) Behaviours[i] = Copy(Behaviours[i]);
            run = new Run { animator = this };
            return run;
        }

        /// <summary>A fresh instance of the behaviour with its serialized fields, for a copied animator.</summary>
        static StateMachineBehaviour Copy(StateMachineBehaviour source)
        {
            if (source == null) return null;
            StateMachineBehaviour copy = (StateMachineBehaviour)Activator.CreateInstance(source.GetType(), true);
            copy.name = source.name;
            for (Type t = source.GetType(); t != typeof(StateMachineBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) f.SetValue(copy, f.GetValue(source));
                }
            }
            return copy;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            Live();
            return Behaviours.OfType<T>().ToArray();
        }

        public void SetTrigger(string name)
        {
            StartState(Live());
        }

        public void SetBool(string name, bool value)
        {
            Run r = Live();
            r.bools[name] = value;
            StartState(r);
        }

        public void SetFloat(string name, float value) { Live().floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return Live().floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value) { Live().ints[name] = value; }

        /// <summary>Back to the controller's first state with the parameters at their defaults; the state that
        /// ran is left without exiting.</summary>
        public void Rebind()
        {
            Live();
            run = new Run { animator = this };
        }

        /// <summary>Starts a state unless one started this frame; only a running animator moves between states.</summary>
        void StartState(Run r)
        {
            if (!enabled || owner == null || owner.isAsset || !owner.activeInHierarchy) return;
            if (r.stateFrame == Host.frame) return;
            r.inState = true;
            r.stateFrame = Host.frame;
            r.stateEnd = Time.time + StateLength;
            r.stateInfo = new AnimatorStateInfo { lengthValue = StateLength };
            foreach (StateMachineBehaviour b in Behaviours.ToArray())
            {
                if (b != null) b.OnStateEnter(this, r.stateInfo, 0);
            }
        }

        internal override void EngineFrame()
        {
            Run r = Live();
            if (!r.inState || Time.time < r.stateEnd - 1e-4f) return;
            r.inState = false;
            AnimatorStateInfo info = r.stateInfo;
            foreach (StateMachineBehaviour b in Behaviours.ToArray())
            {
                if (b != null) b.OnStateExit(this, info, 0);
            }
        }
    }
}
