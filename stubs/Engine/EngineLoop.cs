// Stand-in for the Unity engine's player loop and script life cycle (not the real engine): frames at about
// 30 a second, Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy, coroutines, invokes, destroys.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // Work in flight (a request, an answer due on a later frame); the console waits for it to settle.
    public static class PendingWork
    {
        static int count;
        public static void Begin() => Interlocked.Increment(ref count);
        public static void End() => Interlocked.Decrement(ref count);
        public static int Count => Volatile.Read(ref count);
    }

    // Marks a static `string M(string[] args)` in the Stubs assembly as a console command.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ConsoleCommandAttribute : Attribute
    {
        public string Name { get; }
        public ConsoleCommandAttribute(string name) { Name = name; }
    }

    public static class EngineLoop
    {
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public string name;
            public float due, rate;
            public bool cancelled;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly object printLock = new object();
        static bool inFrame, quitRequested;
        static double lastFrameMs = -1000;
        static GameObject prefabHolder;

        // False for a test that runs the engine in its own process: Quit then only sets HasQuit.
        public static bool ExitOnQuit = true;
        public static bool HasQuit { get; private set; }

        // An inactive root ("Prefabs") under which the start keeps templates for Instantiate.
        public static GameObject PrefabHolder
        {
            get
            {
                if (prefabHolder == null)
                {
                    prefabHolder = new GameObject("Prefabs");
                    prefabHolder.SetActive(false);
                }
                return prefabHolder;
            }
        }

        internal static void Print(string line)
        {
            lock (printLock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        // Runs an action on the main thread at the start of the next frame (any thread may call it).
        public static void RunOnMainThread(Action action) => posted.Enqueue(action);

        // The object at a console path ("a/b", "name[2]" = second sibling of that name), active or not.
        public static GameObject Find(string path) => EngineConsole.Resolve(path);

        // Runs one console command, then frames until the work it started has settled.
        public static void Execute(string line)
        {
            EngineConsole.Run(line);
            Settle();
        }

        // The console: commands from stdin, one a line, frames between them; end of input quits.
        public static void Run()
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();
            Settle();
            while (!HasQuit)
            {
                if (lines.TryTake(out string line))
                {
                    if (line.Trim().Length > 0) Execute(line);
                }
                else if (lines.IsCompleted)
                {
                    Quit();
                }
                else
                {
                    PacedFrame();
                }
            }
        }

        // Frames until no work is pending and no input is queued for 3 frames in a row (at most 15 s).
        public static void Settle()
        {
            var sw = Stopwatch.StartNew();
            int quiet = 0;
            while (quiet < 3 && sw.Elapsed.TotalSeconds < 15 && !HasQuit)
            {
                PacedFrame();
                quiet = PendingWork.Count == 0 && Input.queue.Count == 0 ? quiet + 1 : 0;
            }
        }

        internal static void Wait(double seconds)
        {
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds && !HasQuit) PacedFrame();
        }

        static void PacedFrame()
        {
            double wait = lastFrameMs + 1000.0 / 30 - clock.Elapsed.TotalMilliseconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromMilliseconds(wait));
            lastFrameMs = clock.Elapsed.TotalMilliseconds;
            RunFrame();
        }

        public static void RunFrame()
        {
            if (HasQuit) return;
            inFrame = true;
            try
            {
                float now = (float)clock.Elapsed.TotalSeconds;
                // The frame gap goes into deltaTime with no upper limit, whereas Unity clamps
                // deltaTime to Time.maximumDeltaTime. A long pause between frames, such as a slow
                // command, therefore reaches scripts in full. The first frame always gets a fixed
                // 1/30 s.
                Time.deltaTime = Time.frameCount == 0 ? 1f / 30 : now - Time.time;
                Time.time = now;
                Time.frameCount++;
                Input.NextFrame();
                List<Component> list = Snapshot();
                foreach (Component c in list)
                {
                    if (!c.live || c.started || c.destroyed) continue;
                    c.started = true;
                    if (LifeCycle.Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
                }
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action action); n--)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                foreach (Component c in list)
                {
                    if (c.live && c.started) LifeCycle.Send(c, "Update");
                }
                foreach (Component c in list)
                {
                    if (!(c is MonoBehaviour mb) || mb.coroutines.Count == 0 || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                    foreach (Coroutine co in mb.coroutines.ToArray())
                    {
                        bool ready;
                        try
                        {
                            ready = !co.done && co.Ready();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            co.Stop();
                            continue;
                        }
                        if (ready) co.Step();
                    }
                }
                RunInvokes();
                foreach (Component c in list)
                {
                    if (c.live && c.started) LifeCycle.Send(c, "LateUpdate");
                }
                foreach (var d in destroys.ToArray())
                {
                    if (d.Value > Time.time) continue;
                    destroys.Remove(d);
                    LifeCycle.DestroyNow(d.Key);
                }
            }
            finally
            {
                inFrame = false;
            }
            if (quitRequested) DoQuit();
        }

        // The components of active objects in hierarchy order: roots, parents before children, components in order added.
        static List<Component> Snapshot() => ActiveObjects().SelectMany(g => g.components).Where(c => !(c is Transform)).ToList();

        internal static IEnumerable<GameObject> ActiveObjects() => roots.ToArray().SelectMany(r => r.Tree(false));

        internal static IEnumerable<Object> FindActive(Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject))) return ActiveObjects();
            return ActiveObjects().SelectMany(g => g.components.ToArray()).Where(c => type.IsInstanceOfType(c));
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if ((object)obj != null && !obj.destroyed) destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            MethodInfo m = LifeCycle.Methods(owner.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = owner, method = m, name = name, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (Invocation i in invokes.Where(i => ReferenceEquals(i.owner, owner) && (name == null || i.name == name)).ToArray())
            {
                i.cancelled = true;
                invokes.Remove(i);
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.cancelled || Time.time < i.due) continue;
                if (i.owner.destroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (i.rate > 0) i.due += i.rate;
                else invokes.Remove(i);
                LifeCycle.Call(i.owner, i.method, null);
            }
        }

        // Application.Quit: OnApplicationQuit to all, then the process ends (after the current frame).
        public static void Quit()
        {
            if (inFrame) quitRequested = true;
            else DoQuit();
        }

        static void DoQuit()
        {
            if (HasQuit) return;
            HasQuit = true;
            foreach (Component c in Snapshot())
            {
                if (c.awakened) LifeCycle.Send(c, "OnApplicationQuit");
            }
            Console.Out.Flush();
            if (ExitOnQuit) Environment.Exit(0);
        }

        // The app goes to the background (true) or comes back (false).
        public static void Pause(bool paused)
        {
            foreach (Component c in Snapshot())
            {
                if (c.awakened) LifeCycle.Send(c, "OnApplicationPause", paused);
            }
        }
    }

    internal static class LifeCycle
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> messages = new Dictionary<(Type, string, bool), MethodInfo>();

        // Methods of that name at any access level, the type's own first, then its base classes'.
        internal static IEnumerable<MethodInfo> Methods(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition) yield return m;
                }
            }
        }

        // The method SendMessage/StartCoroutine would call with that argument: one taking it, else one with none.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            var ms = Methods(type, name).ToList();
            MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1 &&
                (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            MethodInfo none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            return value != null ? one ?? none : none ?? one;
        }

        // A message method: with no parameters, or (for a message sent with an argument) one taking it.
        static MethodInfo Message(Type type, string name, bool withArg)
        {
            if (!messages.TryGetValue((type, name, withArg), out MethodInfo m))
            {
                var ms = Methods(type, name).ToList();
                m = (withArg ? ms.FirstOrDefault(x => x.GetParameters().Length == 1) : null) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
                messages[(type, name, withArg)] = m;
            }
            return m;
        }

        internal static object Send(Component c, string name, object arg = null)
        {
            MethodInfo m = Message(c.GetType(), name, arg != null);
            if (m == null) return null;
            return Call(c, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        // Calls a script method; an exception it throws is printed and the frame goes on.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // First time active: fill the serialized fields, Awake, then OnEnable if enabled.
        internal static void Wake(Component c)
        {
            if (c.awakened || c is Transform) return;
            c.awakened = true;
            try
            {
                Serialized.Fill(c);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Send(c, "Awake");
            Enable(c);
        }

        static void Enable(Component c)
        {
            if (c.live || !c.IsOn || c.destroyed || !c.go.activeInHierarchy) return;
            c.live = true;
            Send(c, "OnEnable");
        }

        static void Disable(Component c)
        {
            if (!c.live) return;
            c.live = false;
            Send(c, "OnDisable");
        }

        // The object has just become active in the hierarchy: parents before children, components in order.
        internal static void Activate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c.destroyed || c is Transform) continue;
                if (!c.awakened) Wake(c);
                else Enable(c);
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (child.go.self && ReferenceEquals(child.parentTr, g.transform)) Activate(child.go);
            }
        }

        // The object has just stopped being active in the hierarchy: OnDisable, coroutines end.
        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (child.go.self) Deactivate(child.go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awakened || b.destroyed || !b.go.activeInHierarchy) return;
            if (b.enabled) Enable(b);
            else Disable(b);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                List<GameObject> all = g.Tree(true).ToList();
                foreach (GameObject x in all)
                {
                    foreach (Component c in x.components.ToArray())
                    {
                        if (c.awakened && !c.destroyed) Send(c, "OnDestroy");
                    }
                }
                foreach (GameObject x in all)
                {
                    foreach (Component c in x.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                    x.destroyed = true;
                }
                Transform p = g.transform.parentTr;
                if (p != null) p.children.Remove(g.transform);
                else EngineLoop.roots.Remove(g);
            }
            else if (o is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Disable(c);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.awakened) Send(c, "OnDestroy");
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                o.destroyed = true;
            }
        }
    }
}
