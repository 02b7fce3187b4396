// Stand-in for the Unity engine's Animator (not the real engine): states with a length and events, from the
// prefab data; time advances each frame and events are sent with SendMessage as it passes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        internal class AnimState
        {
            public string name = "";
            public float length = 1f;
            public bool loop;
            public AnimEvent[] events = new AnimEvent[0];
        }

        // An animation event: a method sent at a time, with an optional parameter (kept as text).
        [Serializable]
        internal class AnimEvent
        {
            public float time;
            public string function = "";
            public string parameter;
        }

        // The states, from the prefab; the first is the default state. Copied by Instantiate.
        [SerializeField, HideInInspector] internal AnimState[] states = new AnimState[0];

        [NonSerialized] string current;
        [NonSerialized] AnimState state;
        [NonSerialized] float time;
        [NonSerialized] bool running, begun;
        [NonSerialized] int plays;
        [NonSerialized] float playSpeed = 1f;
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public float speed
        {
            get { return playSpeed; }
            set { playSpeed = value; }
        }

        // Starts a state at time 0; a state the Animator does not have is only recorded. As in the engine
        // (whose default normalizedTime is -Infinity), playing the current state again does not restart it.
        public void Play(string stateName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Animator is not playing an AnimatorController");
                return;
            }
            begun = true;
            if (stateName == current) return;
            plays++;
            current = stateName;
            state = states.FirstOrDefault(s => s.name == stateName);
            time = 0f;
            running = state != null;
        }

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        // Unity's default: an Animator that is disabled starts again from its default state.
        void OnDisable()
        {
            begun = false;
            current = null;
            state = null;
            running = false;
        }

        void Update()
        {
            if (!begun)
            {
                begun = true;
                if (states.Length > 0) Play(states[0].name);
            }
            float dt = Time.deltaTime * playSpeed;
            if (!running || dt <= 0) return;
            int play = plays;
            float from = time, to = time + dt;
            while (state.loop && state.length > 0 && to >= state.length)
            {
                if (!Fire(from, state.length, false, play)) return;
                from = 0;
                to -= state.length;
            }
            if (!state.loop && to >= state.length)
            {
                to = state.length;
                running = false;
                if (!Fire(from, to, true, play)) return;
            }
            else if (!Fire(from, to, false, play))
            {
                return;
            }
            time = to;
        }

        // Sends the events whose time is in [from, to) ([from, to] at the end of a state); false when an
        // event started another state or the object stopped being active.
        bool Fire(float from, float to, bool inclusive, int play)
        {
            foreach (AnimEvent e in state.events.OrderBy(e => e.time).ToArray())
            {
                if (e.time < from || e.time > to || (!inclusive && e.time == to)) continue;
                if (!Argument(e, out object arg))
                {
                    Debug.LogError("AnimationEvent '" + e.function + "' on animation '" + state.name + "' has no receiver! Are you missing a component?");
                    continue;
                }
                gameObject.SendMessage(e.function, arg);
                if (plays != play || !gameObject.activeInHierarchy || !enabled) return false;
            }
            return true;
        }

        // The event's parameter as the receiving method takes it: nothing, a string, a float or an int;
        // false when no script on the object has the method.
        bool Argument(AnimEvent e, out object arg)
        {
            arg = null;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = LifeCycle.Methods(mb.GetType(), e.function).FirstOrDefault(x => x.GetParameters().Length <= 1);
                if (m == null) continue;
                if (m.GetParameters().Length == 0) return true;
                Type t = m.GetParameters()[0].ParameterType;
                string p = e.parameter ?? "";
                float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out float f);
                if (t == typeof(string)) arg = p;
                else if (t == typeof(float)) arg = f;
                else if (t == typeof(int)) arg = int.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : (int)f;
                return true;
            }
            return false;
        }

        internal override string Describe()
        {
            var parts = new List<string>();
            if (current != null) parts.Add(current + " " + time.ToString("0.0", CultureInfo.InvariantCulture) + "s" + (running && playSpeed == 0 ? " paused" : ""));
            parts.AddRange(bools.Where(b => b.Value).Select(b => b.Key));
            return parts.Count == 0 ? null : "[anim " + string.Join(" ", parts) + "]";
        }
    }
}
