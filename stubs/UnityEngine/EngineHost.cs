// Stand-in for the Unity engine's player loop (UnityEngine): the scene's objects, the lifecycle messages
// called by reflection as Unity does (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
// OnApplicationPause/Quit), SendMessage, coroutines, Destroy at the end of the frame and scene loading.
// EngineHost is not Unity API: it is what the example host and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame;
        private static string sceneToLoad;
        internal static int building;

        /// <summary>Builds the scene of that name; set by the host (SceneManager.LoadScene calls it).</summary>
        public static Action<string> SceneBuilder;

        internal static IEnumerable<GameObject> Objects() { return objects.Where(o => !o.destroyed).ToList(); }
        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in Objects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                    if (type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour b) || b.enabled)) yield return c;
            }
        }

        // ---- lifecycle -------------------------------------------------------------------------------

        internal static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[key] = found;
        }

        /// <summary>Calls a method by name as Unity's messages do; returns its result.</summary>
        internal static object Invoke(Component c, string name, object arg, bool withArg)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { withArg ? arg : null };
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        private static void Call(Behaviour b, string name, object arg = null)
        {
            if (!b.destroyed) Invoke(b, name, arg, true);
        }

        internal static void SendMessage(GameObject go, string name, object arg, bool withArg)
        {
            bool received = false;
            foreach (Component c in go.components.ToList())
            {
                if (Method(c.GetType(), name) == null) continue;
                received = true;
                Invoke(c, name, arg, withArg);
            }
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void ComponentAdded(Component c)
        {
            if (building == 0 && c is Behaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }

        private static void Wake(Behaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy) { b.onEnableCalled = true; Call(b, "OnEnable"); }
        }

        private static void Sleep(Behaviour b)
        {
            if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
        }

        /// <summary>Awake and OnEnable for the objects a layout built, in creation order.</summary>
        internal static void Activate(IEnumerable<GameObject> built)
        {
            foreach (GameObject go in built.ToList())
                if (go.activeInHierarchy)
                    foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) Wake(b);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (building > 0) return;
            List<GameObject> tree = new List<GameObject>();
            Flatten(go, tree);
            foreach (GameObject o in tree)
            {
                if (o != go && !o.activeSelf) continue;
                foreach (Behaviour b in o.components.OfType<Behaviour>().ToList())
                {
                    if (nowActive) Wake(b);
                    else { Sleep(b); coroutines.RemoveAll(c => c.owner == b); }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy || building > 0) return;
            if (b.enabled) Wake(b); else Sleep(b);
        }

        private static void Flatten(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform) Flatten(child.gameObject, into);
        }

        /// <summary>Sends a message to every behaviour of the scene (OnApplicationPause, OnApplicationQuit).</summary>
        public static void Broadcast(string name, object arg = null)
        {
            foreach (Behaviour b in ActiveBehaviours()) Call(b, name, arg);
        }

        private static List<Behaviour> ActiveBehaviours()
        {
            return Objects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>())
                .Where(b => b.enabled && !b.destroyed).ToList();
        }

        // ---- frames ----------------------------------------------------------------------------------

        /// <summary>Runs frames: real time between them (about 60 a second), or a fixed step when
        /// Time.captureFramerate is set.</summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Frame()
        {
            float delta;
            if (Time.captureFramerate > 0) delta = 1f / Time.captureFramerate;
            else
            {
                double wait = lastFrame + 1000.0 / 60 - clock.Elapsed.TotalMilliseconds;
                if (wait > 0) System.Threading.Thread.Sleep((int)wait);
                double now = clock.Elapsed.TotalMilliseconds;
                delta = lastFrame == 0 ? 1f / 60 : (float)Math.Min(0.333, (now - lastFrame) / 1000.0);
                lastFrame = now;
            }
            Time.Advance(delta);
            Input.BeginFrame();

            foreach (Behaviour b in ActiveBehaviours())
                if (!b.started && !b.destroyed) { b.started = true; Call(b, "Start"); }
            Physics.Step();
            foreach (Behaviour b in ActiveBehaviours()) if (b.started) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToList()) Step(c);
            foreach (Behaviour b in ActiveBehaviours()) if (b.started) Call(b, "LateUpdate");

            foreach (Object o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            Input.EndFrame();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject go in Objects().Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyNow(go);
                SceneBuilder(name);
            }
        }

        internal static void LoadScene(string name) { sceneToLoad = name; }

        /// <summary>Builds the objects of a scene layout file (JSON) into the scene.</summary>
        public static void LoadLayout(string file) { Layout.LoadScene(file); }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component comp)
            {
                if (comp is Behaviour b) { Sleep(b); Call(b, "OnDestroy"); }
                coroutines.RemoveAll(c => c.owner == comp);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            // An asset (a texture, a sprite) is only marked destroyed.
            if (!(obj is GameObject go)) { obj.destroyed = true; return; }
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            go.transform.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>Clears the scene and the clock (tests start from nothing).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); coroutines.Clear(); toDestroy.Clear();
            sceneToLoad = null;
            Time.Reset();
            Physics.Reset();
        }

        // ---- coroutines ------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && c.name == name).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.waitUntil > Time.time) return;
                else if (c.waitFor != null && !c.waitFor.done) return;
                else
                {
                    c.waitFor = null;
                    IEnumerator top = c.stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception e) { Debug.LogException(e); c.done = true; break; }
                    if (!more)
                    {
                        c.stack.Pop();
                        if (c.stack.Count == 0) c.done = true;
                        continue;
                    }
                    object current = top.Current;
                    if (current is WaitForSeconds w) { c.waitUntil = Time.time + w.seconds; return; }
                    if (current is Coroutine inner) { c.waitFor = inner; continue; }
                    if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                    return;   // null, a number or anything else: the next frame
                }
            }
            coroutines.Remove(c);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine waitFor;
        internal float waitUntil;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Waits while keepWaiting is true; as in Unity it runs as a nested enumerator.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
}
