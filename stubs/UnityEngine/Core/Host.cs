// Stand-in for the Unity engine's player loop (the engine is not available here): the stand-in's own
// host API that runs frames, and the engine's bookkeeping of live objects, lifecycle calls by name,
// coroutines, invokes and the end-of-frame destroy queue. Everything runs on the thread calling Frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Host
    {
        public static event Action Resetting;
        public static bool QuitRequested { get; internal set; }
        public static Vector3 MousePosition;
        /// <summary>
        /// Unity gives a per-company, per-product folder in the user's data location. This stub
        /// gives a fixed "data" folder under the current directory, which a host may overwrite.
        /// </summary>
        public static string PersistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
        /// <summary>
        /// Unity derives this identifier from the device's hardware. This stub hashes only the
        /// machine name to lower-case hex, so machines with the same name get the same value.
        /// </summary>
        public static string DeviceUniqueIdentifier =
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        /// <summary>
        /// Unity reports true only in the editor and in development builds. Here it is a plain
        /// field that starts as true.
        /// </summary>
        public static bool IsDebugBuild = true;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>(), postedLate = new ConcurrentQueue<Action>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeJob> invokes = new List<InvokeJob>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        const double Epsilon = 1e-5; // float rounding of the time sums: a wait of N seconds ends when N is reached

        class InvokeJob { public MonoBehaviour target; public string method; public double time; }

        public static void Post(Action work) { posted.Enqueue(work); }

        // Work for later in this frame, after the scripts' Update, where UNET's update hands its local client's messages on.
        internal static void PostLate(Action work) { postedLate.Enqueue(work); }

        public static void PressKeys(params KeyCode[] pressed) { lock (nextKeys) nextKeys.UnionWith(pressed); }

        internal static bool KeyPressed(KeyCode key) { return keys.Contains(key); }

        // Tells every script that the application is paused or resumed, as the player does.
        public static void ApplicationPause(bool paused)
        {
            foreach (var c in components.ToArray())
                if (c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) Call(c, "OnApplicationPause", paused, true);
        }

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            lock (nextKeys) { keys = nextKeys; nextKeys = new HashSet<KeyCode>(); }
            while (posted.TryDequeue(out var work)) Run(work);
            foreach (var c in components.ToArray())
                if (c.live && !c.started) { c.started = true; Call(c, "Start"); }
            // Each frame runs only Update and LateUpdate. Unity also calls FixedUpdate on its
            // fixed time step, and no frame here ever does that.
            Each("Update");
            foreach (var job in invokes.ToArray())
            {
                if (job.time > Time.now + Epsilon || !invokes.Remove(job)) continue;
                if (!job.target.destroyed) Call(job.target, job.method);
            }
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.frame != Time.frameCount && (co.waitFor == null || co.waitFor.done) && Time.now + Epsilon >= co.resumeAt)
                    Step(co);
            for (int n = postedLate.Count; n > 0 && postedLate.TryDequeue(out var late); n--) Run(late);
            Each("LateUpdate");
            for (int round = 0; round < 10; round++)
            {
                var due = destroyQueue.Where(d => d.Value <= Time.now + Epsilon).ToList();
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(due.Contains);
                foreach (var d in due) DestroyNow(d.Key);
            }
            keys = new HashSet<KeyCode>();
        }

        // For tests, and for the example's quit: every object is destroyed now and the engine's state starts over.
        public static void Reset()
        {
            foreach (var go in Roots()) DestroyNow(go);
            objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            while (posted.TryDequeue(out _) || postedLate.TryDequeue(out _)) { }
            lock (nextKeys) nextKeys.Clear();
            keys = new HashSet<KeyCode>();
            QuitRequested = false;
            Time.Reset();
            PlayerPrefs.Forget();
            Application.targetFrameRate = -1; Application.runInBackground = false;
            Cursor.visible = true; Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Resetting?.Invoke();
        }

        internal static List<GameObject> Roots()
        {
            return objects.Where(g => !g.destroyed && ReferenceEquals(g.transform.parentT, null)).ToList();
        }

        // ---- calls by name: the method declared by the most derived class wins, private ones included
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                var declared = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (withArg ? 1 : 0)).ToList();
                found = declared.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            }
            return methods[key] = found;
        }

        // Calls the method on the component if it has one; an exception in it is logged, as in Unity.
        internal static bool Call(Component c, string name, object arg = null, bool withArg = false)
        {
            var m = Find(c.GetType(), name, withArg);
            if (m == null) return false;
            try
            {
                // A Start that returns IEnumerator runs as a coroutine, as in Unity.
                if (m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null) is IEnumerator routine)
                    StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        static void Run(Action work)
        {
            try { work(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Each(string name)
        {
            foreach (var c in components.ToArray())
                if (c.live && c.started) Call(c, name);
        }

        // ---- lifecycle
        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
        }

        internal static void Enable(Component c)
        {
            if (!c.live && !c.destroyed) { c.live = true; Call(c, "OnEnable"); }
        }

        internal static void Disable(Component c)
        {
            if (c.live) { c.live = false; Call(c, "OnDisable"); }
        }

        // go has just become active in the hierarchy: Awake (once) and OnEnable down its tree.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c.destroyed) continue;
                Wake(c);
                if (c.enabledSelf && go.activeInHierarchy) Enable(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        // go has just become inactive in the hierarchy: OnDisable down its tree, its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Disable(c);
                StopCoroutines(c, null);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        // ---- destroy
        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed) destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
                Kill(go);
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                Disable(c);
                if (c.awoken) Call(c, "OnDestroy");
                Drop(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
            foreach (var child in go.transform.children.ToArray()) CallOnDestroy(child.gameObject);
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components) Drop(c);
            foreach (var child in go.transform.children) Kill(child.gameObject);
            objects.Remove(go);
            go.destroyed = true;
        }

        static void Drop(Component c)
        {
            components.Remove(c);
            c.destroyed = true;
            c.live = false;
            StopCoroutines(c, null);
            invokes.RemoveAll(j => ReferenceEquals(j.target, c));
        }

        // ---- invokes
        internal static void Invoke(MonoBehaviour target, string method, float time)
        {
            if (Find(target.GetType(), method, false) == null)
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
            else invokes.Add(new InvokeJob { target = target, method = method, time = Time.now + time });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(j => ReferenceEquals(j.target, target) && (method == null || j.method == method));
        }

        // ---- coroutines: yield null, WaitForSeconds on scaled time, a nested IEnumerator, a Coroutine
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // Stops the owner's coroutines, or only the one that routine started.
        internal static void StopCoroutines(Component owner, object routine)
        {
            foreach (var co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, owner) && (routine == null || ReferenceEquals(routine, co) || ReferenceEquals(routine, co.stack.LastOrDefault())))
                    Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            co.waitFor = null;
            co.resumeAt = 0;
            while (!co.done)
            {
                var routine = co.stack.Peek();
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    Finish(co);
                    foreach (var waiting in coroutines.ToArray()) // as in Unity, a waiting coroutine goes on at once
                        if (waiting.waitFor == co) Step(waiting);
                    return;
                }
                switch (routine.Current)
                {
                    case IEnumerator inner: co.stack.Push(inner); continue;
                    case Coroutine other: if (other.done) continue; co.waitFor = other; return;
                    case WaitForSeconds wait: co.resumeAt = Time.now + wait.seconds; return;
                    // Any other yielded value only waits one frame. Unity gives instructions such
                    // as WaitForEndOfFrame and WaitForFixedUpdate timings of their own.
                    default: return;
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal Component owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine waitFor;
        internal double resumeAt;
        internal int frame;
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
