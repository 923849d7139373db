// Stand-in for the Unity engine (UnityEngine): the player loop, and Engine, the host's interface to the stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    // Unity has no such class: these members are the host's interface to the stand-in (scenes, assets,
    // frames, input). Unity does all of this itself.
    public static class Engine
    {
        internal const float FrameTime = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene, activeScene = "";
        internal static bool building;
        internal static int frame;
        internal static double now;
        internal static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        static readonly bool[] lastButtons = new bool[3];
        internal static Dictionary<string, float> frameAxes = new Dictionary<string, float>();
        static Dictionary<string, float> nextAxes = new Dictionary<string, float>();
        internal static Vector3 pointerDelta;
        static Vector3 lastPointer;

        public static Vector3 pointer { get; set; }
        public static bool pointerOverUI { get; set; }
        public static bool quitRequested { get; internal set; }
        public static void SetMouseButton(int button, bool pressed) => buttons[button] = pressed;
        // Seen by Input.GetAxis during the next frame only.
        public static void SetAxis(string name, float value) => nextAxes[name] = value;

        public static void Reset()
        {
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); toDestroy.Clear(); assets.Clear(); scenes.Clear();
            pendingScene = null; activeScene = ""; building = false; frame = 0; now = 0;
            foreach (var a in new[] { buttons, buttonsDown, buttonsUp, lastButtons }) Array.Clear(a);
            frameAxes.Clear(); nextAxes.Clear();
            pointer = lastPointer = pointerDelta = Vector3.zero;
            pointerOverUI = quitRequested = false;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // A GameObject registered here is a prefab: out of the scene, kept across scene loads.
        public static void RegisterAsset(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject g)
            {
                g.isAsset = true;
                if (g.transform.parentT != null) { g.transform.parentT.children.Remove(g.transform); g.transform.parentT = null; }
                roots.Remove(g);
            }
        }

        // Loads at once: destroys every scene object, runs the registered builder, then wakes the new objects.
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (var r in roots.ToArray()) DestroyNow(r);
            toDestroy.Clear();
            Sweep();
            activeScene = name;
            if (!scenes.TryGetValue(name, out var build))
            {
                Console.Out.WriteLine("[Error] Scene '" + name + "' couldn't be loaded: it is not registered.");
                return;
            }
            building = true;
            try { build(); } finally { building = false; }
            foreach (var b in Scripts()) if (!b.awoken && b.Live) Awake(b);
        }

        // Every scene object (roots and their children, active or not), depth first.
        public static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < n; i++) Step();
        }

        // One frame of 0.02 s of game time.
        public static void Step()
        {
            frame++;
            // Game time here moves exactly 0.02 s per frame and is 0 on the first frame, whereas
            // Unity's Time.time follows real frame durations.
            now = (frame - 1) * 0.02;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttonsDown[i] = buttons[i] && !lastButtons[i];
                buttonsUp[i] = !buttons[i] && lastButtons[i];
                lastButtons[i] = buttons[i];
            }
            pointerDelta = pointer - lastPointer;
            lastPointer = pointer;
            frameAxes = nextAxes;
            nextAxes = new Dictionary<string, float>();

            if (pendingScene != null) LoadScene(pendingScene);
            var snap = Scripts();
            foreach (var b in snap) if (!b.awoken && b.Live) Awake(b);
            foreach (var b in snap)
                if (b.awoken && !b.started && b.enabled && b.Live) { b.started = true; Call(b, 1); }
            // FixedUpdate (index 2) and Update (3) each run once per frame in this stub. Unity
            // runs FixedUpdate zero or more times per frame on its own fixed timestep.
            for (int m = 2; m <= 3; m++)
                foreach (var b in snap) if (b.started && b.enabled && b.Live) Call(b, m);
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner.Live) c.done = true;
                else if (frame >= c.resumeFrame && now >= c.resumeAt - 1e-5 && (c.waitFor == null || c.waitFor.done)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var b in snap) if (b.started && b.enabled && b.Live) Call(b, 4);

            var dead = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (var o in dead) DestroyNow(o);
            if (dead.Length > 0) Sweep();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        static List<MonoBehaviour> Scripts()
        {
            var l = new List<MonoBehaviour>();
            foreach (var b in behaviours) if (b is MonoBehaviour m) l.Add(m);
            return l;
        }

        static void Sweep()
        {
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
        }

        static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var t = g.transform;
                if (t.parentT != null) t.parentT.children.Remove(t); else roots.Remove(g);
                t.parentT = null;
                MarkDestroyed(g);
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            foreach (var ch in g.transform.children) MarkDestroyed(ch.gameObject);
        }

        // Awake for behaviours of a newly active or added subtree (deferred while a scene is being built).
        internal static void Wake(GameObject g)
        {
            if (building || !g.Live) return;
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour b && !b.awoken && b.Live) Awake(b);
            foreach (var ch in g.transform.children.ToArray()) Wake(ch.gameObject);
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, 0);
        }

        static readonly string[] messages = { "Awake", "Start", "FixedUpdate", "Update", "LateUpdate" };
        static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();

        static void Call(MonoBehaviour b, int message)
        {
            var type = b.GetType();
            if (!methodCache.TryGetValue(type, out var ms))
            {
                ms = new MethodInfo[messages.Length];
                for (int i = 0; i < messages.Length; i++)
                    for (var t = type; t != typeof(MonoBehaviour) && ms[i] == null; t = t.BaseType)
                        ms[i] = t.GetMethod(messages[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methodCache[type] = ms;
            }
            if (ms[message] == null) return;
            try
            {
                if (ms[message].Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception ex) { Report(ex); }
        }

        // Runs a coroutine to its next yield and records what it waits for.
        internal static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception ex) { Report(ex); c.done = true; return; }
            object y = c.routine.Current;
            c.resumeFrame = frame + 1;
            c.resumeAt = y is WaitForSeconds w ? now + w.seconds : 0;
            c.waitFor = y as Coroutine ?? (y is IEnumerator nested ? c.owner.StartCoroutine(nested) : null);
        }

        // Prints an exception a script threw; the frame loop and the host's UI presses go on.
        public static void Report(Exception e)
        {
            // The first frame outside the runtime's own code.
            var frames = new StackTrace(e, true).GetFrames();
            var f = Array.Find(frames, x => !(x.GetMethod()?.DeclaringType?.Assembly.GetName().Name ?? "System").StartsWith("System"))
                ?? (frames.Length > 0 ? frames[0] : null);
            var m = f?.GetMethod();
            string at = m == null ? "" : " (at " + m.DeclaringType?.FullName + "." + m.Name + (f.GetFileLineNumber() > 0 ? ":" + f.GetFileLineNumber() : "") + ")";
            // Only the type, message and one frame are printed, whereas Unity logs an exception
            // with its full stack trace.
            Console.Out.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message + at);
        }
    }
}
