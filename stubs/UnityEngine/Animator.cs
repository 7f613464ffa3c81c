/*
 * Stand-in for the Unity engine: Animator and its controllers. A controller holds states; a state
 * has a clip (length, loop or a next state, events, child objects switched on over a time window)
 * and StateMachineBehaviours. An override controller swaps clips of its base controller by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
    }

    /// <summary>
    /// A child object, found by name under the animator, that is active from 'from' to 'to'.
    /// Children named by any clip of the controller are inactive while a clip without them plays.
    /// </summary>
    public class ActiveCurve
    {
        public string child;
        public float from;
        public float to;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public bool loop;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public List<ActiveCurve> curves = new List<ActiveCurve>();
    }

    public class AnimatorState
    {
        public string name;
        public AnimationClip clip;
        /// <summary>
        /// The state that follows when a clip that does not loop ends; none holds the last frame.
        /// </summary>
        public string next;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public class RuntimeAnimatorController : Object
    {
        public string defaultState;
        public Dictionary<string, AnimatorState> states = new Dictionary<string, AnimatorState>();
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        HashSet<string> curveChildren;

        internal virtual RuntimeAnimatorController Base
        {
            get { return this; }
        }

        internal virtual AnimationClip Clip(AnimatorState s)
        {
            return s.clip;
        }

        internal HashSet<string> CurveChildren()
        {
            if (curveChildren == null)
            {
                curveChildren = new HashSet<string>();
                foreach (AnimatorState s in Base.states.Values)
                {
                    AnimationClip c = Clip(s);
                    for (int i = 0; c != null && i < c.curves.Count; i++)
                    {
                        curveChildren.Add(c.curves[i].child);
                    }
                }
            }
            return curveChildren;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimationClip this[string clipName]
        {
            get
            {
                // A clip that was never overridden gives null here, unlike Unity, whose indexer
                // then gives the base controller's clip of that name.
                AnimationClip c;
                return overrides.TryGetValue(clipName, out c) ? c : null;
            }
            set { overrides[clipName] = value; }
        }

        internal override RuntimeAnimatorController Base
        {
            get { return runtimeAnimatorController.Base; }
        }

        internal override AnimationClip Clip(AnimatorState s)
        {
            AnimationClip c;
            if (s.clip != null && overrides.TryGetValue(s.clip.name, out c))
            {
                return c;
            }
            return runtimeAnimatorController.Clip(s);
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField]
        RuntimeAnimatorController controller;
        public float speed = 1;
        /// <summary>
        /// The last state Play was told, known to the controller or not.
        /// </summary>
        public string playing;
        AnimatorState state;
        float stateTime;
        bool entered;
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                bools.Clear();
                floats.Clear();
                if (awoken && gameObject.activeInHierarchy)
                {
                    Restart();
                }
            }
        }

        internal void Restart()
        {
            state = null;
            if (controller != null && controller.Base.defaultState != null)
            {
                Enter(controller.Base.defaultState);
            }
        }

        public void Play(string stateName)
        {
            playing = stateName;
            string owner = controller != null && controller.name != "" ? controller.name + " " : "";
            World.Print("play " + owner + name + ": " + stateName);
            if (controller == null || !controller.Base.states.ContainsKey(stateName))
            {
                return;
            }
            Enter(stateName);
        }

        void Enter(string stateName)
        {
            AnimatorState old = state;
            state = controller.Base.states[stateName];
            if (old != null)
            {
                SendToBehaviours(old, "exit");
                ApplyCurves(null, 0);
            }
            playing = stateName;
            stateTime = 0;
            entered = true;
            SendToBehaviours(state, "enter");
        }

        void SendToBehaviours(AnimatorState s, string which)
        {
            // Behaviours get a blank AnimatorStateInfo and layer 0 here, unlike Unity, which
            // passes the state's own info, such as its normalized time.
            AnimatorStateInfo info = new AnimatorStateInfo();
            for (int i = 0; i < s.behaviours.Count; i++)
            {
                if (which == "enter")
                {
                    s.behaviours[i].OnStateEnter(this, info, 0);
                }
                else if (which == "update")
                {
                    s.behaviours[i].OnStateUpdate(this, info, 0);
                }
                else
                {
                    s.behaviours[i].OnStateExit(this, info, 0);
                }
            }
        }

        /// <summary>
        /// Advances the state by dt x speed: behaviours update, events that the clip time reaches
        /// fire (time 0 in the first update of the state), curves switch children, and at the
        /// clip's end the state loops or goes on.
        /// </summary>
        internal void Tick(float dt)
        {
            if (state == null)
            {
                return;
            }
            AnimatorState current = state;
            AnimationClip clip = controller.Clip(current);
            SendToBehaviours(current, "update");
            if (state != current || clip == null)
            {
                return;
            }
            float from = entered ? -1 : stateTime;
            float to = stateTime + dt * speed;
            bool ended = to >= clip.length;
            entered = false;
            stateTime = ended ? clip.length : to;
            FireEvents(clip, from, stateTime);
            if (state != current || !isActiveAndEnabled)
            {
                return;
            }
            if (!ended)
            {
                ApplyCurves(clip, stateTime);
                return;
            }
            if (clip.loop)
            {
                stateTime = clip.length > 0 ? to % clip.length : 0;
                FireEvents(clip, -1, stateTime);
                ApplyCurves(clip, stateTime);
            }
            else if (current.next != null)
            {
                Enter(current.next);
                ApplyCurves(controller.Clip(state), 0);
            }
            else
            {
                stateTime = clip.length;
                ApplyCurves(clip, stateTime);
            }
        }

        void FireEvents(AnimationClip clip, float from, float to)
        {
            AnimatorState current = state;
            for (int i = 0; i < clip.events.Count; i++)
            {
                AnimationEvent e = clip.events[i];
                if (e.time > from && e.time <= to)
                {
                    SendEvent(e);
                    if (state != current || !isActiveAndEnabled)
                    {
                        return;
                    }
                }
            }
        }

        void SendEvent(AnimationEvent e)
        {
            bool received = false;
            Component[] all = gameObject.components.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                if (!(all[i] is MonoBehaviour))
                {
                    continue;
                }
                MethodInfo m = World.FindMethod(all[i].GetType(), e.functionName, -1);
                if (m == null)
                {
                    continue;
                }
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    Type t = ps[0].ParameterType;
                    args = new object[] { t == typeof(int) ? e.intParameter : t == typeof(float) ? e.floatParameter : (object)e.stringParameter };
                }
                m.Invoke(all[i], args);
            }
            if (!received)
            {
                World.Print("no receiver for event " + e.functionName + " on " + name);
            }
        }

        void ApplyCurves(AnimationClip clip, float t)
        {
            foreach (string child in controller.CurveChildren())
            {
                Transform c = transform.Find(child);
                if (c == null)
                {
                    continue;
                }
                bool on = false;
                for (int i = 0; clip != null && i < clip.curves.Count; i++)
                {
                    if (clip.curves[i].child == child && t >= clip.curves[i].from && t < clip.curves[i].to)
                    {
                        on = true;
                    }
                }
                c.gameObject.SetActive(on);
            }
        }

        /// <summary>
        /// A parameter the controller does not define is stored here and read back by GetBool,
        /// unlike Unity, which warns and keeps no such value. The same holds for SetFloat and
        /// GetFloat.
        /// </summary>
        public void SetBool(string id, bool value)
        {
            bools[id] = value;
        }

        public bool GetBool(string id)
        {
            bool v;
            if (bools.TryGetValue(id, out v))
            {
                return v;
            }
            return controller != null && controller.Base.bools.TryGetValue(id, out v) && v;
        }

        public void SetFloat(string id, float value)
        {
            floats[id] = value;
        }

        public float GetFloat(string id)
        {
            float v;
            if (floats.TryGetValue(id, out v))
            {
                return v;
            }
            return controller != null && controller.Base.floats.TryGetValue(id, out v) ? v : 0;
        }
    }
}
