// Stand-in for the phone's screen and touch (not the real engine): the text console's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace UnityEngine
{
    internal static class EngineConsole
    {
        sealed class CommandError : Exception
        {
            public CommandError(string message) : base(message) { }
        }

        // Splits a command line into words; "double quotes" keep spaces inside one word.
        sealed class Words
        {
            readonly string s;
            int pos;
            public Words(string s) { this.s = s; }

            void Skip()
            {
                while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
            }

            public string Next()
            {
                Skip();
                if (pos >= s.Length) return null;
                int start = pos;
                if (s[pos] == '"')
                {
                    int end = s.IndexOf('"', pos + 1);
                    if (end < 0) end = s.Length;
                    pos = Math.Min(s.Length, end + 1);
                    return s.Substring(start + 1, end - start - 1);
                }
                while (pos < s.Length && !char.IsWhiteSpace(s[pos])) pos++;
                return s.Substring(start, pos - start);
            }

            public string Need(string what) => Next() ?? throw new CommandError("missing " + what);

            public string Rest()
            {
                Skip();
                if (pos >= s.Length) return null;
                string r = s.Substring(pos).TrimEnd();
                pos = s.Length;
                if (r.Length >= 2 && r[0] == '"' && r[r.Length - 1] == '"') r = r.Substring(1, r.Length - 2);
                return r;
            }

            public string[] All()
            {
                var list = new List<string>();
                for (string w = Next(); w != null; w = Next()) list.Add(w);
                return list.ToArray();
            }
        }

        static Dictionary<string, MethodInfo> plugins;

        internal static void Run(string line)
        {
            var w = new Words(line);
            string cmd = w.Next();
            if (cmd == null) return;
            try
            {
                switch (cmd)
                {
                    case "click":
                        Hook(w.Need("path"), "click", c => c.ConsoleClick());
                        break;
                    case "type":
                    {
                        string path = w.Need("path"), text = w.Rest() ?? "";
                        Hook(path, "type into", c => c.ConsoleType(text));
                        break;
                    }
                    case "set":
                    {
                        string path = w.Need("path"), value = w.Need("value");
                        Hook(path, "set", c => c.ConsoleSet(value));
                        break;
                    }
                    case "send":
                        Send(w.Need("path"), w.Need("method"), w.Rest());
                        break;
                    case "key":
                    {
                        string name = w.Need("key");
                        if (!Enum.TryParse(name, true, out KeyCode key)) throw new CommandError("unknown key " + name);
                        Input.Key(key);
                        break;
                    }
                    case "tap":
                        Input.Gesture(new[] { new Vector2(Number(w.Need("x")), Number(w.Need("y"))) }, new[] { Vector2.zero }, 0);
                        break;
                    case "drag":
                        Input.Gesture(new[] { Centre() }, new[] { new Vector2(Number(w.Need("dx")), Number(w.Need("dy"))) }, 5);
                        break;
                    case "pinch":
                    {
                        float d = Number(w.Need("distance")) / 2;
                        Vector2 c = Centre(), apart = new Vector2(100, 0);
                        Input.Gesture(new[] { c - apart, c + apart }, new[] { new Vector2(-d, 0), new Vector2(d, 0) }, 5);
                        break;
                    }
                    case "add":
                        Add(w.Need("script"), w.Next());
                        break;
                    case "put":
                    {
                        Type type = Script(w.Need("script"));
                        At(w.Need("path")).AddComponent(type);
                        break;
                    }
                    case "field":
                        Field(w.Need("path"), w.Need("field"), w.Rest() ?? "");
                        break;
                    case "wait":
                        EngineLoop.Wait(Number(w.Need("seconds")));
                        break;
                    case "show":
                        Show(w.Next());
                        break;
                    case "quit":
                        EngineLoop.Quit();
                        break;
                    default:
                        Plugin(cmd, w.All());
                        break;
                }
            }
            catch (CommandError e)
            {
                EngineLoop.Print("console: " + e.Message);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static float Number(string s)
        {
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) throw new CommandError("not a number: " + s);
            return f;
        }

        static Vector2 Centre() => new Vector2(Screen.width / 2f, Screen.height / 2f);

        internal static GameObject Resolve(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            GameObject cur = null;
            IEnumerable<GameObject> level = EngineLoop.roots.ToArray();
            foreach (string seg in path.Trim('/').Split('/'))
            {
                string name = seg;
                int index = 1;
                Match m = Regex.Match(seg, @"^(.*)\[(\d+)\]$");
                if (m.Success)
                {
                    name = m.Groups[1].Value;
                    index = int.Parse(m.Groups[2].Value);
                }
                cur = level.Where(g => !g.destroyed && g.name == name).Skip(index - 1).FirstOrDefault();
                if (cur == null) return null;
                level = cur.transform.children.Select(t => t.gameObject).ToArray();
            }
            return cur;
        }

        static GameObject At(string path) => Resolve(path) ?? throw new CommandError("no object " + path);

        static void Hook(string path, string verb, Func<Component, bool> hook)
        {
            GameObject g = At(path);
            foreach (Component c in g.components.ToArray())
            {
                if (hook(c)) return;
            }
            throw new CommandError("cannot " + verb + " " + path);
        }

        // Calls the method on the object's scripts as an event bound in the Inspector would; with an
        // argument, the first overload it converts to.
        static void Send(string path, string method, string arg)
        {
            GameObject g = At(path);
            int called = 0;
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
            {
                var ms = LifeCycle.Methods(mb.GetType(), method).Where(m => m.GetParameters().Length <= 1).ToList();
                if (ms.Count == 0) continue;
                object value = null;
                MethodInfo pick = arg == null ? null : ms.FirstOrDefault(m => m.GetParameters().Length == 1 && Convert(arg, m.GetParameters()[0].ParameterType, out value));
                pick ??= ms.FirstOrDefault(m => m.GetParameters().Length == (arg != null ? 1 : 0)) ?? ms[0];
                LifeCycle.Call(mb, pick, pick.GetParameters().Length == 0 ? null : new[] { value });
                called++;
            }
            if (called == 0) throw new CommandError("no method " + method + " on " + path);
        }

        // The argument as that type: a string as it is, an enum or number from its text, another type
        // read from JSON; false (and null) when it does not fit.
        static bool Convert(string arg, Type type, out object value)
        {
            value = arg;
            if (type == typeof(string) || arg == null) return true;
            try
            {
                if (type.IsEnum) value = Enum.Parse(type, arg, true);
                else if (type.IsPrimitive) value = System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
                else value = JsonConvert.DeserializeObject(arg, type);
                return true;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }

        // Sets a serialized field of the object's scripts as the Inspector does; a GameObject field takes
        // the object at the path given, as dragged onto the field.
        static void Field(string path, string name, string text)
        {
            GameObject g = At(path);
            int set = 0;
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
            {
                FieldInfo f = Serialized.Fields(mb.GetType()).FirstOrDefault(x => x.Name == name);
                if (f == null) continue;
                object value = f.FieldType == typeof(GameObject) ? At(text) : null;
                if (value == null && !Convert(text, f.FieldType, out value)) throw new CommandError("not a " + f.FieldType.Name + ": " + text);
                f.SetValue(mb, value);
                set++;
            }
            if (set == 0) throw new CommandError("no field " + name + " on " + path);
        }

        // The script or component type of that name (add, put).
        static Type Script(string script)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                .FirstOrDefault(t => (t.Name == script || t.FullName == script) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new CommandError("no script " + script);
        }

        static void Add(string script, string parentPath)
        {
            Type type = Script(script);
            GameObject parent = parentPath == null ? null : At(parentPath);
            var g = new GameObject(script);
            if (parent != null) g.transform.SetParent(parent.transform, false);
            g.AddComponent(type);
        }

        static Type[] Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        static void Show(string path)
        {
            if (path == null)
            {
                foreach (GameObject root in EngineLoop.roots.ToArray())
                {
                    if (root.activeSelf) ShowTree(root, 0);
                }
            }
            else
            {
                GameObject g = Resolve(path);
                if (g == null) EngineLoop.Print("console: no object " + path);
                else if (g.activeInHierarchy) ShowTree(g, 0);
            }
            EngineLoop.Print("--");
        }

        static void ShowTree(GameObject g, int depth)
        {
            var parts = new List<string> { new string(' ', depth * 2) + g.name };
            // The transform's pose goes last, after what the other components show.
            foreach (Component c in g.components.Where(c => c != g.transform).Append(g.transform).ToArray())
            {
                string d;
                try
                {
                    d = c.Describe();
                }
                catch (Exception e)
                {
                    d = "<" + e.GetType().Name + ">";
                }
                if (!string.IsNullOrEmpty(d)) parts.Add(d);
            }
            EngineLoop.Print(string.Join(" ", parts));
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) ShowTree(child.gameObject, depth + 1);
            }
        }

        // see / lose / camera: static string M(string[] args) methods marked [ConsoleCommand] in this assembly.
        static void Plugin(string cmd, string[] args)
        {
            if (plugins == null)
            {
                plugins = new Dictionary<string, MethodInfo>();
                foreach (Type t in Types(typeof(EngineConsole).Assembly))
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        var a = m.GetCustomAttribute<ConsoleCommandAttribute>();
                        if (a != null) plugins[a.Name] = m;
                    }
                }
            }
            if (!plugins.TryGetValue(cmd, out MethodInfo method)) throw new CommandError("unknown command " + cmd);
            if (method.Invoke(null, new object[] { args }) is string result && result.Length > 0) EngineLoop.Print(result);
        }
    }
}
