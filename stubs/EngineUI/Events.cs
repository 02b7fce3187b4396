// Stand-in for the Unity engine's UnityEvent and UnityAction (not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners only; they are not serialized, so Instantiate does not copy them.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        List<UnityAction> List => listeners ?? (listeners = new List<UnityAction>());

        public void AddListener(UnityAction call) => List.Add(call);
        public void RemoveListener(UnityAction call) => List.Remove(call);
        public void RemoveAllListeners() => List.Clear();

        // A listener that throws is printed and the others still run.
        public void Invoke()
        {
            foreach (UnityAction call in List.ToArray())
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        List<UnityAction<T0>> List => listeners ?? (listeners = new List<UnityAction<T0>>());

        public void AddListener(UnityAction<T0> call) => List.Add(call);
        public void RemoveListener(UnityAction<T0> call) => List.Remove(call);
        public void RemoveAllListeners() => List.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in List.ToArray())
            {
                try
                {
                    call(arg0);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
