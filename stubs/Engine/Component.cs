// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awakened, live, started;
        // Serialized fields the prefab data set to null explicitly: the blank fill leaves them null (engine-ui).
        internal HashSet<FieldInfo> keepNull;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName, null);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);

        // Behaviour.enabled; other components are always on.
        internal virtual bool IsOn => true;

        // Console hooks, overridden by the stand-ins of UI and plug-in components.
        internal virtual string Describe() => null;
        internal virtual bool ConsoleClick() => false;
        internal virtual bool ConsoleType(string text) => false;
        internal virtual bool ConsoleSet(string value) => false;
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal override bool IsOn => on;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                LifeCycle.EnabledChanged(this);
            }
        }

        internal void SetEnabledRaw(bool value) { on = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Startable() ? Begin(routine, null) : null;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        // Finds the coroutine method by name (any access) and starts it; StopCoroutine(name) stops it.
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = LifeCycle.FindMethod(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!Startable()) return null;
            var routine = (IEnumerator)LifeCycle.Call(this, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return routine == null ? null : Begin(routine, methodName);
        }

        bool Startable()
        {
            if (go.activeInHierarchy) return true;
            Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
            return false;
        }

        // The first step runs at once; the rest run each frame after Update.
        Coroutine Begin(IEnumerator routine, string methodName)
        {
            var co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.Where(c => c.method == methodName).ToArray()) co.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
    }
}
