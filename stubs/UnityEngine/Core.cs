// Stand-in for Unity's object model: Object (null semantics, Instantiate, Destroy), GameObject, Component,
// Behaviour and the inspector attributes. The life cycle and frame loop behind them live in Host*.cs.
// Prefab assets: `internal void Object.MarkAsAsset(bool active)` (on a GameObject or one of its components) marks
// that object and everything under it as an asset and sets its activeSelf to `active`: an asset is never active in
// hierarchy (no life cycle), and is left out of GameObject.Find, FindObjectOfType, Host.AllObjects, scene unload
// and Host.Reset; Instantiate of it gives a live scene object, active when the asset root's activeSelf is.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        int _id = ++_nextId;
        string _name = "";
        internal bool destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.name : _name; }
            set { Component c = this as Component; if (c != null) c.gameObject.name = value; else _name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return _id; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }

        internal GameObject Owner { get { return this as GameObject ?? (this as Component)?.gameObject; } }

        internal void MarkAsAsset(bool active) { GameObject go = Owner; Host.ChangeActivity(go, () => { go.asset = true; go.self = active; }); }

        public static void Destroy(Object obj) { if (obj) Host.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
        /// <summary>
        /// The flag is set on any object, root or not, unlike Unity, which accepts only root
        /// objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { GameObject go = target ? target.Owner : null; if (go != null) go.keep = true; }
        public static Object FindObjectOfType(Type type) { return Host.FindOfType(type); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Clone(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Host.Clone(original, null, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool self = true, keep, asset, dying;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = new Transform();
            t.go = this;
            comps.Add(t);
            Host.objects.Add(this);
            foreach (Type c in components) AddComponent(c);
        }

        /// <summary>
        /// Any int is kept, unlike Unity, which accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public Transform transform { get { return (Transform)comps[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy
        {
            get { Transform p = transform.par; return self && !asset && !dying && (p == null || p.go.activeInHierarchy); }
        }
        internal bool InAsset { get { for (Transform t = transform; t != null; t = t.par) if (t.go.asset) return true; return false; } }

        public void SetActive(bool value) { if (self != value) Host.ChangeActivity(this, () => self = value); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Add(type, true); }

        internal Component Add(Type type, bool required)
        {
            if (required)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (GetComponent(r.m_Type0) == null) Add(r.m_Type0, true);
            if (typeof(Transform).IsAssignableFrom(type) && (type == typeof(Transform) || transform is RectTransform)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            if (c is Transform nt) { nt.TakeOver(transform); return nt; }
            comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                Host.behaviours.Add(mb);
                if (activeInHierarchy) mb.Activate();
            }
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in comps) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { return comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            string rest = string.Join("/", parts.Skip(1));
            foreach (GameObject go in Host.objects)
            {
                if (go.name != parts[0] || !go.activeInHierarchy || name.StartsWith("/") && go.transform.par != null) continue;
                Transform t = rest.Length > 0 ? go.transform.Find(rest) : go.transform;
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }

        public void SendMessage(string method, object value)
        {
            if (!activeInHierarchy) return;
            bool any = false;
            foreach (Component c in comps.ToArray())
            {
                System.Reflection.MethodInfo m = c is MonoBehaviour && !c.destroyed ? Host.FindMethod(c.GetType(), method, true) : null;
                if (m == null) continue;
                any = true;
                Host.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!any) Debug.LogError("SendMessage " + method + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set { if (_enabled == value) return; _enabled = value; (this as MonoBehaviour)?.EnabledChanged(); }
        }
        public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type can be named, unlike Unity's RequireComponent, which also takes
        /// two or three.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
