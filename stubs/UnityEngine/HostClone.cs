// Stand-in for Unity's Object.Instantiate: clones the whole hierarchy and copies fields as Unity's serializer
// would, pointing references into the source hierarchy at their clones. Engine components (this assembly)
// keep all their fields except [NonSerialized]; game scripts keep public and [SerializeField] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original.Owner;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, null, map);
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            // When a parent is given, any position and rotation passed in are ignored and the
            // clone keeps the source's local values under that parent; Unity's Instantiate with a
            // position, a rotation and a parent places the clone at that world position and
            // rotation.
            if (parent != null) t.SetParent(parent, false);
            else { t.lp = position ?? src.transform.position; t.lr = rotation ?? src.transform.rotation; }
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
            }
            root.SetActive(src.self);
            return map[original];
        }

        // Built inactive (the root) or under the inactive root, so no life cycle runs before the fields are set.
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.self = false;
            go.layer = src.layer;
            Transform st = src.transform;
            if (st is RectTransform sr) ((RectTransform)go.AddComponent(typeof(RectTransform))).sizeDelta = sr.sizeDelta;
            Transform t = go.transform;
            if (parent != null) t.SetParent(parent, false);
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (parent != null) go.self = src.self;
            map[src] = go;
            map[st] = t;
            for (int i = 1; i < src.comps.Count; i++) map[src.comps[i]] = go.Add(src.comps[i].GetType(), false);
            foreach (Transform k in st.kids) CloneTree(k.go, t, map);
            return go;
        }

        static bool Core(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || typeof(Transform).IsAssignableFrom(t);
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !Core(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || !engine && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    object value;
                    if (TryCopy(f.GetValue(from), engine, map, depth, out value)) f.SetValue(to, value);
                }
            }
        }

        static bool TryCopy(object v, bool engine, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null field is copied as null, whereas Unity's serializer gives the clone an empty
            // array or list, or a new instance of a [Serializable] class, in place of null.
            if (v == null || v is string || v is Delegate) return v == null || engine || v is string;
            if (v is Object o) { Object m; if (map.TryGetValue(o, out m)) result = m; return true; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            if (depth > 10) return engine;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    if (!TryCopy(a.GetValue(i), engine, map, depth + 1, out e)) return engine;
                    n.SetValue(e, i);
                }
                result = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e;
                    if (!TryCopy(item, engine, map, depth + 1, out e)) return engine;
                    n.Add(e);
                }
                result = n;
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, t, map, depth + 1);
                result = n;
                return true;
            }
            return engine;
        }
    }
}
