// Stand-in for the Unity engine's Object base class, HideFlags and script attributes (not the real engine).
using System;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        static int lastId;
        internal int id = NewId();
        string objectName = "";
        internal bool destroyed;

        internal static int NewId() => Interlocked.Increment(ref lastId);

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // A destroyed object compares equal to null, as in the engine.
        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        /// <summary>
        /// No overload here takes a position and rotation, while Unity has Instantiate(original,
        /// position, rotation).
        /// </summary>
        public static Object Instantiate(Object original) => Serialized.Instantiate(original, null);
        public static Object Instantiate(Object original, Transform parent) => Serialized.Instantiate(original, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)Serialized.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Serialized.Instantiate(original, parent);

        public static void Destroy(Object obj) => EngineLoop.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineLoop.ScheduleDestroy(obj, t);
        /// <summary>
        /// The body is empty, so the call has no effect here, while in Unity it keeps the target
        /// alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type) => EngineLoop.FindActive(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => EngineLoop.FindActive(type).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.FindActive(typeof(T)).Cast<T>().ToArray();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        /// <summary>
        /// Only one-type and two-type constructors exist, so m_Type2 is never set by them. Unity
        /// also has a three-type constructor.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }
}
