// Stand-in for the Unity engine's GameObject (not the real engine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true;
        string objName;
        readonly Transform tr;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            objName = name;
            // Every transform is a RectTransform, so UI code finds one on any object.
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            EngineLoop.roots.Add(this);
        }

        public override string name { get { return objName; } set { objName = value; } }
        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag and FindGameObjectWithTag just
        /// compare strings. Unity instead rejects a tag that is not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => self;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentTr)
                {
                    if (!t.go.self) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (self == value || destroyed) return;
            bool was = activeInHierarchy;
            self = value;
            bool now = activeInHierarchy;
            if (!was && now) LifeCycle.Activate(this);
            else if (was && !now) LifeCycle.Deactivate(this);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
                }
            }
            Component c = AddRaw(type);
            if (activeInHierarchy) LifeCycle.Wake(c);
            return c;
        }

        // Adds a component without waking it (Instantiate and AddComponent use it).
        internal Component AddRaw(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            for (Transform t = tr; t != null; t = t.parentTr)
            {
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // This object and its descendants, parents first; inactive branches only when asked.
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                yield return g;
                for (int i = g.tr.children.Count - 1; i >= 0; i--)
                {
                    GameObject child = g.tr.children[i].go;
                    if (includeInactive || child.self) stack.Push(child);
                }
            }
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                MethodInfo m = LifeCycle.FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                LifeCycle.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in EngineLoop.roots.ToArray())
                {
                    if (!root.self || root.objName != parts[0]) continue;
                    Transform t = parts.Length == 1 ? root.tr : root.tr.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
                return null;
            }
            return EngineLoop.ActiveObjects().FirstOrDefault(g => g.objName == name);
        }

        public static GameObject FindGameObjectWithTag(string tag) => EngineLoop.ActiveObjects().FirstOrDefault(g => g.tag == tag);
    }
}
