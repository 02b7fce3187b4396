// Stand-in for the Unity engine's prefab deserialization (not the real engine): builds a GameObject template
// from the prefab JSON of the stand-in bundle format (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal sealed class PrefabLoader
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool referencesLoaded;

        readonly string file;
        readonly Func<Type, string, Object> asset;
        readonly List<KeyValuePair<Component, JObject>> pending = new List<KeyValuePair<Component, JObject>>();
        GameObject root;

        PrefabLoader(string file, Func<Type, string, Object> asset)
        {
            this.file = file;
            this.asset = asset;
        }

        // The template (under the inactive prefab holder, so its scripts do not run), or null when the JSON
        // cannot be read. asset(type, name) gives the named asset of a field.
        internal static GameObject Load(string json, string file, Func<Type, string, Object> asset)
        {
            JObject data;
            try
            {
                var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                data = JObject.Load(reader);
            }
            catch (Exception e)
            {
                Debug.LogError("prefab " + file + ": " + e.Message);
                return null;
            }
            var loader = new PrefabLoader(file, asset);
            loader.root = loader.Build(data, EngineLoop.PrefabHolder.transform);
            foreach (var p in loader.pending) loader.SetFields(p.Key, p.Key.GetType(), p.Value, p.Key);
            return loader.root;
        }

        void Error(string message) => Debug.LogError("prefab " + file + ": " + message);

        // The object, its components (fields are set once the whole tree exists) and its children.
        GameObject Build(JObject n, Transform parent)
        {
            var g = new GameObject((string)n["name"] ?? "GameObject");
            g.transform.SetParent(parent, false);
            if (n["active"] != null && !(bool)n["active"]) g.SetActive(false);
            if (n["tag"] != null) g.tag = (string)n["tag"];
            if (n["position"] != null) g.transform.localPosition = (Vector3)Convert(n["position"], typeof(Vector3), null);
            if (n["rotation"] != null) g.transform.localEulerAngles = (Vector3)Convert(n["rotation"], typeof(Vector3), null);
            if (n["scale"] != null) g.transform.localScale = (Vector3)Convert(n["scale"], typeof(Vector3), null);
            var claimed = new HashSet<Component>();
            foreach (JObject cj in (n["components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string typeName = (string)cj["type"];
                Type type = FindType(typeName);
                // A type that cannot be found, or is abstract, is logged and skipped, so the
                // object gets no component for it; the engine instead keeps a missing-script entry
                // in that slot on the object.
                if (type == null || type.IsAbstract)
                {
                    Error("no component type " + typeName);
                    continue;
                }
                // A component RequireComponent already added is the one the data describes.
                Component c = g.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? g.AddComponent(type);
                claimed.Add(c);
                if (c is Animator animator && cj["states"] is JArray states) animator.states = States(states);
                if (cj["fields"] is JObject fields) pending.Add(new KeyValuePair<Component, JObject>(c, fields));
            }
            foreach (JObject child in (n["children"] as JArray ?? new JArray()).OfType<JObject>()) Build(child, g.transform);
            return g;
        }

        static Animator.AnimState[] States(JArray states) => states.OfType<JObject>().Select(s => new Animator.AnimState
        {
            name = (string)s["name"] ?? "",
            length = (float?)s["length"] ?? 1f,
            loop = (bool?)s["loop"] ?? false,
            events = (s["events"] as JArray ?? new JArray()).OfType<JObject>().Select(e => new Animator.AnimEvent
            {
                time = (float?)e["time"] ?? 0f,
                function = (string)e["function"] ?? "",
                parameter = e["parameter"] is JValue v && v.Value != null ? System.Convert.ToString(v.Value, CultureInfo.InvariantCulture) : null
            }).ToArray()
        }).ToArray();

        // Each value by the C# type of the serialized field of that name, else of the public settable property.
        void SetFields(object target, Type type, JObject fields, Component owner)
        {
            foreach (JProperty p in fields.Properties())
            {
                try
                {
                    FieldInfo f = Serialized.Fields(type).FirstOrDefault(x => x.Name == p.Name);
                    if (f != null)
                    {
                        object v = Convert(p.Value, f.FieldType, owner);
                        if (v == null && f.FieldType.IsValueType) continue;
                        f.SetValue(target, v);
                        // An explicit null stays null: the blank fill before Awake skips it.
                        if (v == null) (owner.keepNull ?? (owner.keepNull = new HashSet<FieldInfo>())).Add(f);
                        continue;
                    }
                    // Unlike the engine, whose serializer fills only serialized fields and never
                    // calls a property setter, this stub falls back to a public, settable,
                    // non-indexed property of the same name.
                    PropertyInfo prop = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .FirstOrDefault(x => x.Name == p.Name && x.SetMethod != null && x.SetMethod.IsPublic && x.GetIndexParameters().Length == 0);
                    if (prop == null) throw new FormatException("no serialized field or settable property");
                    object pv = Convert(p.Value, prop.PropertyType, owner);
                    if (pv != null || !prop.PropertyType.IsValueType) prop.SetValue(target, pv);
                }
                catch (Exception e)
                {
                    Error(type.Name + "." + p.Name + ": " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException.Message : e.Message));
                }
            }
        }

        object Convert(JToken v, Type t, Component owner)
        {
            if (v == null || v.Type == JTokenType.Null) return null;
            if (t == typeof(string)) return v is JValue s ? System.Convert.ToString(s.Value, CultureInfo.InvariantCulture) : v.ToString(Formatting.None);
            if (t.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (long)v);
            if (t.IsPrimitive) return System.Convert.ChangeType(((JValue)v).Value, t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector3) || t == typeof(Vector2) || t == typeof(Vector4) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Color32))
            {
                float[] a = ((JArray)v).Select(x => (float)x).ToArray();
                float At(int i, float d) => i < a.Length ? a[i] : d;
                if (t == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (t == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                if (t == typeof(Vector4)) return new Vector4(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                if (t == typeof(Quaternion)) return a.Length == 4 ? new Quaternion(a[0], a[1], a[2], a[3]) : Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0));
                if (t == typeof(Color32)) return new Color32((byte)At(0, 0), (byte)At(1, 0), (byte)At(2, 0), (byte)At(3, 255));
                return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
            }
            if (t.IsArray)
            {
                var items = ((JArray)v).ToArray();
                Array a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], t.GetElementType(), owner), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JToken x in (JArray)v) list.Add(Convert(x, t.GetGenericArguments()[0], owner));
                return list;
            }
            if (t == typeof(GameObject)) return Path(v).gameObject;
            if (typeof(Transform).IsAssignableFrom(t)) return Path(v);
            if (typeof(Component).IsAssignableFrom(t))
            {
                Transform at = Path(v);
                return at.GetComponent(t) ?? throw new FormatException("no " + t.Name + " on " + (string)v);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t == typeof(Object)) throw new FormatException("cannot make an asset of type " + t.Name);
                return asset(t, System.Convert.ToString(((JValue)v).Value, CultureInfo.InvariantCulture));
            }
            if (v is JObject o)
            {
                object inst = New(t);
                SetFields(inst, t, o, owner);
                return inst;
            }
            throw new FormatException("cannot read " + v.Type + " as " + t.Name);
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

        // An object by its path from the prefab root ("" is the root itself).
        Transform Path(JToken v)
        {
            string path = (string)v;
            Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
            return t ?? throw new FormatException("no object " + path);
        }

        // A component type by its simple or full name, in the loaded assemblies and those they reference.
        static Type FindType(string name)
        {
            if (name == null) return null;
            if (types.TryGetValue(name, out Type cached)) return cached;
            Type found = Search(name);
            if (found == null && !referencesLoaded)
            {
                referencesLoaded = true;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().ToArray())
                {
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                    {
                        try
                        {
                            Assembly.Load(r);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                found = Search(name);
            }
            if (found != null) types[name] = found;
            return found;
        }

        static Type Search(string name)
        {
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try
                {
                    return a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    return e.Types.Where(x => x != null).ToArray();
                }
            }).Where(x => typeof(Component).IsAssignableFrom(x)).ToList();
            return all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
        }
    }
}
