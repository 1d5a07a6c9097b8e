// Stand-in for the Unity player itself (used only by example/ and tests): the object registry, the
// life cycle and frame loop (Start, FixedUpdate at 0.02 s, Update, coroutines, camera
// messages, end of frame, pending Destroy, scene activation), the scene table, input and quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> _routines = new List<Coroutine>();
        static readonly List<AsyncOperation> _loads = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string, bool), MethodInfo> _methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static double _fixedTime;
        static bool _quitSent;

        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; }
        public static string LastOpenedUrl { get; internal set; }
        public static IEnumerable<GameObject> AllObjects { get { return objects.Where(g => !g.destroyed && !g.InAsset).ToArray(); } }

        // Ends the previous run (OnApplicationQuit, PlayerPrefs saved), destroys every scene object, and starts afresh.
        public static void Reset(string dataPath)
        {
            if (!_quitSent) SendQuit();
            for (int pass = 0; pass < 3 && objects.Any(g => !g.destroyed && !g.InAsset); pass++)
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.par == null && !go.InAsset) DestroyNow(go);
            Compact();
            pendingDestroy.Clear(); _routines.Clear(); _loads.Clear();
            ActiveScene = null; QuitRequested = false; _quitSent = false; LastOpenedUrl = null;
            Time.timeScale = 1; Time.scaled = Time.unscaled = 0; Time.deltaTime = Time.unscaledDeltaTime = 0; Time.frameCount = 0;
            _fixedTime = 0;
            Input.held.Clear(); Input.down.Clear(); Input.up.Clear();
            Screen.Reset();
            Application.targetFrameRate = -1;
            Application.persistentDataPath = Path.GetFullPath(dataPath);
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.Load();
        }

        public static void RegisterScene(string path, Action build) { _scenes[path] = build; }
        public static void LoadScene(string path)
        {
            if (!_scenes.ContainsKey(path)) throw new ArgumentException("no scene registered at " + path);
            // The old scene is destroyed and the new one built at once, inside this call, whereas
            // Unity's LoadScene finishes the switch during the next frame, so in Unity code after
            // the call still runs in the old scene.
            SwitchScene(path);
        }

        public static void KeyDown(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
        public static void KeyUp(KeyCode key) { if (Input.held.Remove(key)) Input.up.Add(key); }
        public static void MouseDown(int button) { KeyDown(KeyCode.Mouse0 + button); }
        public static void MouseUp(int button) { KeyUp(KeyCode.Mouse0 + button); }

        public static void RunFor(float seconds, float dt = 1 / 60f)
        {
            for (int i = (int)Math.Ceiling(seconds / dt - 1e-4); i > 0 && !QuitRequested; i--) Step(dt);
        }

        public static void Step(float dt)
        {
            Compact();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.scaled += Time.deltaTime;
            Time.unscaled += dt;
            RunStarts();
            _fixedTime += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // Fixed steps are not capped in this stub, so one long dt runs every step it covers;
            // Unity stops catching up once a frame's time passes Time.maximumDeltaTime.
            while (_fixedTime >= Time.fixedDeltaTime - 1e-6)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Time.deltaTime = frameDelta;
                RunStarts();
            }
            RunStarts();
            // Only Update is sent here, whereas Unity also sends LateUpdate to every enabled
            // script after Update and its coroutines and before rendering.
            Each("Update");
            RunRoutines(false);
            CameraMessages();
            RunRoutines(true);
            // Destroy takes effect only here, after the camera messages and end-of-frame
            // coroutines, whereas Unity finishes a Destroy after the Update loop but before
            // rendering, so in Unity those later stages no longer see the object.
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            foreach (AsyncOperation op in _loads.ToArray())
            {
                // A load reaches 0.9 after one frame and, once activation is allowed, switches the
                // scene at the end of the next Step; Unity's load takes as long as the scene
                // needs.
                if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                _loads.Remove(op);
                SwitchScene(op.scene);
                op.progress = 1;
                op.isDone = true;
            }
            if (QuitRequested && !_quitSent) SendQuit();
            Input.down.Clear();
            Input.up.Clear();
        }

        internal static void Print(string text) { Console.WriteLine(text); }

        static void Compact() { objects.RemoveAll(g => g.destroyed); behaviours.RemoveAll(b => b.destroyed); }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartRoutine(mb, e, null);
                }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, message);
        }

        static void CameraMessages()
        {
            MonoBehaviour[] list = behaviours.Where(b => b.live && b.GetComponent<Camera>() is Camera c && c.enabled).ToArray();
            // Each message goes to every listed script before the next message starts, in list
            // order. Unity renders one camera at a time in depth order, so each camera's three
            // messages come together, after those of cameras with lower depth.
            foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                foreach (MonoBehaviour mb in list)
                    if (mb.live) Call(mb, message);
        }

        static void SendQuit()
        {
            _quitSent = true;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationQuit");
            PlayerPrefs.SaveIfChanged();
        }

        // Messages: instance methods of any visibility on the class and its bases (down to MonoBehaviour).
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            MethodInfo found;
            if (_methods.TryGetValue((type, name, withArg), out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name != name || m.IsGenericMethodDefinition || n > (withArg ? 1 : 0)) continue;
                    found = m;
                    if (n == (withArg ? 1 : 0)) break;
                }
            return _methods[(type, name, withArg)] = found;
        }

        internal static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, false);
            return m == null ? null : Invoke(mb, m, null);
        }

        // As Unity does, an exception in a script is printed and the frame goes on.
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Print("Exception: " + e); return null; }
        }

        internal static void ChangeActivity(GameObject go, Action change)
        {
            bool before = go.activeInHierarchy;
            change();
            if (go.activeInHierarchy != before) Propagate(go, !before);
        }

        static void Propagate(GameObject go, bool on)
        {
            foreach (Component c in go.comps.ToArray())
            {
                if (go.destroyed || go.activeInHierarchy != on) return;
                if (c is MonoBehaviour mb && !mb.destroyed) { if (on) mb.Activate(); else mb.Deactivate(); }
            }
            foreach (Transform k in go.transform.kids.ToArray())
                if (k.go.self) Propagate(k.go, on);
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform k in go.transform.kids) Collect(k.go, all);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                ChangeActivity(go, () => go.dying = true);
                List<GameObject> all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.comps.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.comps) Kill(c);
                    g.destroyed = true;
                }
                go.transform.par?.kids.Remove(go.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopRoutines(mb, null);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.go.comps.Remove(c);
                Kill(c);
            }
            else o.destroyed = true;
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { mb.live = false; StopRoutines(mb, null); }
        }

        internal static Object FindOfType(Type type)
        {
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        internal static AsyncOperation LoadAsync(string path)
        {
            if (!_scenes.ContainsKey(path))
            {
                Debug.LogError("Scene '" + path + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation { scene = path };
            _loads.Add(op);
            return op;
        }

        // Unloads every root object not kept by DontDestroyOnLoad, then builds the new scene.
        static void SwitchScene(string path)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.par == null && !go.keep && !go.InAsset) DestroyNow(go);
            ActiveScene = path;
            _scenes[path]();
        }

        // Coroutines: run to the first yield at once; null waits a frame, WaitForSeconds scaled time,
        // WaitForEndOfFrame the frame's end, a Coroutine or AsyncOperation its end; an IEnumerator (such as
        // a CustomYieldInstruction, polled through MoveNext) runs nested until it finishes.
        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
            if (!mb || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = mb, method = method };
            c.stack.Push(routine);
            _routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in _routines)
                if (c.owner == (object)mb && (which == null || which(c))) c.done = true;
            _routines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Print("Exception: " + x); break; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.scaled + w.seconds - 1e-5;
                return;
            }
            c.done = true;
            _routines.Remove(c);
            foreach (Coroutine r in _routines.ToArray())
                if (!r.done && r.wait == c) Advance(r);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in _routines.ToArray())
            {
                if (c.done) continue;
                object w = c.wait;
                bool ready = w is WaitForEndOfFrame ? endOfFrame
                    : endOfFrame ? false
                    : w is WaitForSeconds ? Time.scaled >= c.until
                    : w is Coroutine o ? o.done
                    : w is AsyncOperation a ? a.isDone
                    : Time.frameCount > c.frame;
                if (ready) Advance(c);
            }
        }
    }
}
