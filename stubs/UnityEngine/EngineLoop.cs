// Stand-in for Unity's player loop, which this build does not have: the host calls Frame() for each frame.
// It runs Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, pending destroys and scene
// loads in Unity's order, and the Awake/OnEnable/OnDisable/OnDestroy calls as objects change state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone => done;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        private object waitingOn;
        private float waitUntil;
        private int yieldFrame;

        internal Coroutine(IEnumerator routine, string methodName)
        {
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (finished) return false;
            switch (waitingOn)
            {
                case null: return !endOfFrame && Time.frameCount > yieldFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= waitUntil;
                case Coroutine c: return !endOfFrame && c.finished;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && Time.frameCount > yieldFrame;
            }
        }

        internal void Step()
        {
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext()) { stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator nested) { stack.Push(nested); continue; }
                    waitingOn = y;
                    yieldFrame = Time.frameCount;
                    if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finished = true;
        }
    }

    public static class EngineLoop
    {
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<(float time, Action action)> scheduled = new List<(float, Action)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<MonoBehaviour> deferred;
        internal static string pendingScene;
        internal static AsyncOperation pendingSceneOperation;
        /// Web requests still running: a frame waits for them (10 s at most), so that a request to this
        /// machine takes no game time and runs come out the same each time.
        internal static int requestsInFlight;
        /// Set by Application.Quit.
        public static bool quitRequested;

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Schedule(float delay, Action action) => scheduled.Add((Time.time + delay, action));

        /// Objects made between BeginSceneBuild and EndSceneBuild wake only at the end, as a loaded scene's do,
        /// so that their fields can be filled first.
        public static void BeginSceneBuild() => deferred = new List<MonoBehaviour>();
        public static void EndSceneBuild()
        {
            List<MonoBehaviour> list = deferred;
            deferred = null;
            foreach (MonoBehaviour mb in list)
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (deferred != null) { deferred.Add(mb); return; }
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (!mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void Deactivate(MonoBehaviour mb, bool wasActive, bool destroying)
        {
            if (wasActive && mb.awoken) Call(mb, "OnDisable");
            if (wasActive || destroying)
            {
                foreach (Coroutine c in mb.coroutines) c.finished = true;
                mb.coroutines.Clear();
            }
            if (destroying)
            {
                mb.invokes.Clear();
                if (mb.awoken) Call(mb, "OnDestroy");
            }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (active) Activate(mb);
                    else Deactivate(mb, true, false);
                }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) HierarchyActivationChanged(child.gameObject, active);
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) yield return mb;
        }

        /// One frame of dt seconds.
        public static void Frame(float dt)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (System.Threading.Volatile.Read(ref requestsInFlight) > 0 && clock.ElapsedMilliseconds < 10000)
                System.Threading.Thread.Sleep(1);
            // Unlike Unity's player loop, no FixedUpdate, physics or OnGUI step runs anywhere in
            // this frame.
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (MonoBehaviour mb in Live())
                if (!mb.started) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in Live())
                if (mb.started) Call(mb, "Update");
            foreach (MonoBehaviour mb in Live())
                foreach (var inv in mb.invokes.ToArray())
                    if (inv.time <= Time.time && mb.invokes.Remove(inv))
                    {
                        if (inv.repeat > 0) mb.invokes.Add((inv.method, inv.time + inv.repeat, inv.repeat));
                        Call(mb, inv.method);
                    }
            foreach (var s in scheduled.ToArray())
                if (s.time <= Time.time) { scheduled.Remove(s); s.action(); }
            RunCoroutines(false);
            foreach (MonoBehaviour mb in Live()) Call(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (Object o in pendingDestroy.ToArray()) Object.DestroyImmediate(o);
            pendingDestroy.Clear();
            if (pendingScene != null) SceneManagement.SceneManager.LoadNow();
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (GameObject go in GameObject.all.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.coroutines.Count > 0)
                    {
                        foreach (Coroutine co in mb.coroutines.ToArray())
                            if (co.Ready(endOfFrame)) co.Step();
                        mb.coroutines.RemoveAll(co => co.finished);
                    }
        }

        /// Lets seconds of frames pass at a fixed step.
        public static void Run(float seconds, float step = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f && !quitRequested; t += step) Frame(step);
        }

        /// The program's end: OnApplicationQuit for every live behaviour, then PlayerPrefs are written.
        public static void Shutdown()
        {
            // Unity follows OnApplicationQuit with OnDisable and OnDestroy as the scene unloads.
            // Here no behaviour is disabled or destroyed at shutdown.
            foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// Destroys every object and clears the engine's state (a fresh start of the program).
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.transform.parent == null) go.DestroyNow();
            GameObject.all.Clear();
            pendingDestroy.Clear();
            scheduled.Clear();
            pendingScene = null;
            quitRequested = false;
            deferred = null;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            SceneManagement.SceneManager.Reset();
        }
    }
}
