// Stand-in for Unity's prefab and scene files: builds an object tree from a JSON layout (format in DESIGN.md,
// "Prefab layouts"), setting the components' serialized fields the way the inspector would.
// A component object may name its type with "component" instead of "type", so that "type" can set a field (ItemObject.type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Layout
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static Dictionary<string, Type> _types;

        // Builds the tree inactive, binds the fields, then gives the root its "active" state (Awake sees bound fields).
        public static GameObject Build(string json)
        {
            GameObject root = Make(json, out bool active);
            root.SetActive(active);
            return root;
        }

        // A prefab for Resources.Load: kept inactive and out of the scene; its clones take the layout's active state.
        internal static GameObject BuildAsset(string json)
        {
            GameObject root = Make(json, out bool active);
            root.MarkAsAsset(active);
            return root;
        }

        static GameObject Make(string json, out bool active)
        {
            JObject spec = JObject.Parse(json);
            var bindings = new List<(Component, JObject)>();
            GameObject root = Create(spec, null, bindings, true);
            foreach (var (c, o) in bindings)
                foreach (JProperty p in o.Properties())
                    if (p.Name != (o["component"] != null ? "component" : "type")) Set(c, p.Name, p.Value, root.transform);
            active = (bool?)spec["active"] ?? true;
            return root;
        }

        static GameObject Create(JObject spec, Transform parent, List<(Component, JObject)> bindings, bool isRoot)
        {
            JToken[] comps = (spec["components"] as JArray)?.ToArray() ?? new JToken[0];
            string TypeOf(JToken c) { return c.Type == JTokenType.String ? (string)c : (string)(c["component"] ?? c["type"]); }
            string name = (string)spec["name"] ?? "GameObject";
            GameObject go = comps.Any(c => TypeOf(c) == "RectTransform") ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (isRoot || !((bool?)spec["active"] ?? true)) go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);

            if (spec["layer"] != null) go.layer = LayerMask.NameToLayer((string)spec["layer"]);
            if (spec["position"] != null) go.transform.localPosition = (Vector3)Convert(spec["position"], typeof(Vector3), null, null);
            if (spec["euler"] != null) go.transform.localEulerAngles = (Vector3)Convert(spec["euler"], typeof(Vector3), null, null);
            if (spec["scale"] != null) go.transform.localScale = (Vector3)Convert(spec["scale"], typeof(Vector3), null, null);
            if (spec["size"] != null) ((RectTransform)go.transform).sizeDelta = (Vector2)Convert(spec["size"], typeof(Vector2), null, null);

            foreach (JToken c in comps)
            {
                string type = TypeOf(c);
                Component comp = type == "RectTransform" ? go.transform : go.AddComponent(Resolve(type));
                if (c is JObject o) bindings.Add((comp, o));
            }
            if (spec["children"] is JArray children)
                foreach (JToken child in children) Create((JObject)child, go.transform, bindings, false);
            return go;
        }

        // A component type by simple name over the loaded assemblies (the engine's first, then the game's).
        static Type Resolve(string name)
        {
            if (_types == null || !_types.ContainsKey(name))
            {
                try { System.Reflection.Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
                var found = new Dictionary<string, Type>();
                foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == typeof(Component).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine"))
                    .OrderBy(a => a == typeof(Component).Assembly ? 0 : a.GetName().Name == "Assembly-CSharp" ? 1 : 2))
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in types)
                        if (typeof(Component).IsAssignableFrom(t) && !found.ContainsKey(t.Name)) found[t.Name] = t;
                }
                _types = found;
            }
            return _types.TryGetValue(name, out Type type) ? type : throw new InvalidOperationException("Layout: no component type " + name);
        }

        // Sets a field (any visibility, base classes too) or else a property of the target.
        static void Set(object target, string key, JToken value, Transform root)
        {
            // Any field matches the key, and a property does too: a private field without
            // [SerializeField], or a [NonSerialized] one, can be set here, whereas Unity's scene
            // and prefab data can only set the fields its serializer keeps.
            for (Type b = target.GetType(); b != null; b = b.BaseType)
            {
                FieldInfo f = b.GetField(key, Members);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, f.GetValue(target), root)); return; }
                PropertyInfo p = b.GetProperty(key, Members);
                if (p != null && p.GetIndexParameters().Length == 0)
                {
                    object v = Convert(value, p.PropertyType, p.CanRead ? p.GetValue(target) : null, root);
                    if (p.CanWrite) p.SetValue(target, v);
                    return;
                }
            }
            throw new InvalidOperationException("Layout: " + target.GetType().Name + " has no field or property " + key);
        }

        static object Convert(JToken v, Type type, object current, Transform root)
        {
            if (type == typeof(string)) return (string)v;
            if (type.IsEnum) return Enum.Parse(type, (string)v, true);
            if (type.IsPrimitive) return System.Convert.ChangeType(((JValue)v).Value, type, CultureInfo.InvariantCulture);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
            {
                float[] a = v.Select(x => (float)x).ToArray();
                float At(int i, float d) { return i < a.Length ? a[i] : d; }
                if (type == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (type == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
            }
            if (typeof(UnityEvent).IsAssignableFrom(type))
            {
                // [{"target": "path", "method": "TypeName.methodName"}]: that component's public no-argument method.
                UnityEvent ev = (UnityEvent)(current ?? Activator.CreateInstance(type));
                foreach (JToken call in v)
                {
                    string m = (string)call["method"];
                    int dot = m.LastIndexOf('.');
                    GameObject go = (GameObject)Convert(call["target"], typeof(GameObject), null, root);
                    Component target = go.GetComponent(Resolve(m.Substring(0, dot)));
                    if (target == null) throw new InvalidOperationException("Layout: no " + m.Substring(0, dot) + " on " + go.name);
                    ev.m_PersistentCalls.Add(new PersistentCall { target = target, method = m.Substring(dot + 1) });
                }
                return ev;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                string s = (string)v;
                object found;
                if (s.StartsWith("@")) found = Resources.Load(s.Substring(1), type);
                else
                {
                    Transform t = s.Length == 0 ? root : root.Find(s);
                    found = t == null ? null : type == typeof(GameObject) ? t.gameObject : type.IsInstanceOfType(t) ? t : (object)t.GetComponent(type);
                }
                if (found == null || (found is Object o && o == null)) throw new InvalidOperationException("Layout: nothing of type " + type.Name + " at " + s);
                return found;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                object[] items = v.Select(x => Convert(x, e, null, root)).ToArray();
                if (type.IsArray)
                {
                    Array arr = Array.CreateInstance(e, items.Length);
                    for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            // A nested [Serializable] class or struct: its own keys set its fields.
            object obj = current ?? Activator.CreateInstance(type, true);
            foreach (JProperty p in ((JObject)v).Properties()) Set(obj, p.Name, p.Value, root);
            return obj;
        }
    }
}
