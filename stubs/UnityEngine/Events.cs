// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent with persistent and runtime calls)
// and UnityEngine.EventSystems (pointer handler interfaces, PointerEventData, RaycastResult).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // A call set up in a layout (the inspector's list): a public no-argument method of the target.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> _runtime;

        public void AddListener(UnityAction call) { (_runtime ??= new List<UnityAction>()).Add(call); }
        public void RemoveAllListeners() { _runtime?.Clear(); }

        public void Invoke()
        {
            if (m_PersistentCalls != null)
                foreach (PersistentCall c in m_PersistentCalls.ToArray())
                {
                    if (c.target == null) continue;
                    MethodInfo m = c.target.GetType().GetMethod(c.method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
                    if (m == null) throw new MissingMethodException(c.target.GetType().Name, c.method);
                    m.Invoke(c.target, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
            if (_runtime != null)
                foreach (UnityAction a in _runtime.ToArray()) a();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    // Built by the host (no EventSystem here): screen position, movement since the last event, object under the pointer.
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public RaycastResult pointerCurrentRaycast;
    }
}
