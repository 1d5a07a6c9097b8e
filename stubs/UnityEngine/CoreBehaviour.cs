// Stand-in for Unity's MonoBehaviour (life cycle messages found by reflection, coroutines), the yield
// instructions, Coroutine, AsyncOperation and SceneManager.LoadSceneAsync. Host.cs runs them each frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        // The object became active in hierarchy (or this was added to an active object).
        internal void Activate()
        {
            if (!awoken) { awoken = true; Host.Call(this, "Awake"); }
            if (enabled && !live && !destroyed && go.activeInHierarchy) { live = true; Host.Call(this, "OnEnable"); }
        }
        internal void Deactivate()
        {
            Host.StopRoutines(this, null);
            live = false;
        }
        internal void EnabledChanged()
        {
            if (!awoken || destroyed || !go.activeInHierarchy || enabled == live) return;
            // Disabling only clears live and sends no OnDisable, unlike Unity, which calls
            // OnDisable when a live behaviour is disabled.
            live = enabled;
            if (live) Host.Call(this, "OnEnable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            System.Reflection.MethodInfo m = Host.FindMethod(GetType(), methodName, false);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Host.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(string methodName) { Host.StopRoutines(this, c => c.method == methodName); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal double until;
        internal int frame;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_until < 0) _until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < _until - 1e-5f;
                if (!wait) _until = -1;
                return wait;
            }
        }
    }

    public class AsyncOperation
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.LoadAsync(sceneName); }
    }
}
