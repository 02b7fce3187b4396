// Stand-in for the Unity engine's serialization: Instantiate's copy and the blank fill of serialized fields
// that stands in for the missing scene (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialized
    {
        const int MaxDepth = 8, MaxNesting = 6;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static int nesting;

        // Serialized fields: public or [SerializeField], not static/readonly/[NonSerialized], of a type
        // the engine serializes; declared below the engine's own base classes.
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            // Any value type counts as serialized here, including structs without [Serializable].
            // Unity serializes only its own built-in structs and [Serializable] ones.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // The recursion lets arrays of arrays, and lists of arrays or lists, count as
            // serialized, but Unity does not serialize such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            return IsCustom(t);
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // A [Serializable] class of the app or a stand-in (not the framework's collections or delegates).
        static bool IsCustom(Type t)
        {
            if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
            string asm = t.Assembly.GetName().Name;
            return t.Assembly != typeof(object).Assembly && !asm.StartsWith("System") && !asm.StartsWith("Microsoft");
        }

        static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // MemberwiseClone makes a shallow copy, so a list or class instance held by the
                // asset is shared between the original and the clone. Unity's Instantiate copies
                // an asset through serialization, so the clone gets its own.
                var asset = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                asset.id = Object.NewId();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
            if (parent != null)
            {
                root.transform.SetParent(parent, false);
            }
            else
            {
                root.transform.localPosition = src.transform.position;
                root.transform.localRotation = src.transform.rotation;
            }
            root.SetActive(src.activeSelf);
            return original is Component ? map[original] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name) { tag = src.tag, hideFlags = src.hideFlags };
            g.self = false;
            map[src] = g;
            Transform st = src.transform, gt = g.transform;
            map[st] = gt;
            gt.lp = st.lp;
            gt.lr = st.lr;
            gt.ls = st.ls;
            ((RectTransform)gt).sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component cc = g.AddRaw(c.GetType());
                cc.keepNull = c.keepNull;
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledRaw(b.enabled);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CloneTree(child.go, map, pairs);
                cg.transform.SetParent(gt, false);
                cg.self = child.go.self;
            }
            return g;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(type)) f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsArray)
            {
                var a = (Array)v;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
                return na;
            }
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(Copy(e, map, depth));
                return nl;
            }
            if (IsCustom(t))
            {
                if (depth >= MaxDepth) return null;
                object n = New(t);
                CopyFields(v, n, t, map, depth + 1);
                return n;
            }
            return v;
        }

        // ---- Fill before the first Awake ----

        internal static void Fill(Component c) => FillObject(c, c.GetType(), c, 0);

        static void FillObject(object target, Type type, Component owner, int depth)
        {
            if (depth >= MaxDepth) return;
            foreach (FieldInfo f in Fields(type))
            {
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (owner.keepNull != null && owner.keepNull.Contains(f)) continue;
                    object blank = Blank(f, owner, depth);
                    if (blank != null) f.SetValue(target, blank);
                }
                else if (IsCustom(v.GetType()))
                {
                    FillObject(v, v.GetType(), owner, depth + 1);
                }
            }
        }

        /// <summary>
        /// Strings, arrays, lists and [Serializable] classes get blanks here much as Unity's loader
        /// gives them. Unity leaves an unassigned object reference null, but here it gets a fresh
        /// child GameObject, component or asset, unless the field is [HideInInspector], abstract, a
        /// base engine type, or listed in the owner's keepNull.
        /// </summary>
        static object Blank(FieldInfo f, Component owner, int depth)
        {
            Type t = f.FieldType;
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (IsCustom(t))
            {
                object n = New(t);
                FillObject(n, t, owner, depth + 1);
                return n;
            }
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract || f.IsDefined(typeof(HideInInspector), true)) return null;
            if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (nesting >= MaxNesting) return null;
                nesting++;
                try
                {
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(owner.transform, false);
                    if (t != typeof(GameObject)) return child.AddComponent(t);
                    // A GameObject field names a panel or mark the scripts show with SetActive(true): it starts hidden.
                    child.SetActive(false);
                    return child;
                }
                finally
                {
                    nesting--;
                }
            }
            try
            {
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = f.Name;
                return asset;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
