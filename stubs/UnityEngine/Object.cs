// Stand-in for Unity's Object: identity, "destroyed equals null", Instantiate (clones a hierarchy
// and copies serialized fields, re-pointing references inside the clone), Destroy and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }

    public partial class Object
    {
        static int s_nextId;
        [NonSerialized] internal readonly int m_id = ++s_nextId;
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object x, Object y) => Dead(x) ? Dead(y) : !Dead(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !Dead(exists);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Clone(original, null, false, position, rotation);

        public static void Destroy(Object obj, float t = 0f) => EngineLoop.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => EngineLoop.DontDestroyOnLoad(target);

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => (T)Find(typeof(T), includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Find(typeof(T), includeInactive).Cast<T>().ToArray();
        /// <summary>
        /// sortMode is ignored in this stub, while Unity sorts the results by instance ID when
        /// given FindObjectsSortMode.InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>();

        static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (GameObject go in EngineLoop.s_objects.ToArray())
            {
                if (go.m_destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Serialized.Create(original.GetType());
                Serialized.CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) EngineLoop.Enable(copy);
                return copy;
            }
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
                if (pair.Key is Component c)
                {
                    if (c is Behaviour b) ((Behaviour)pair.Value).m_enabled = b.m_enabled;
                    Serialized.CopyFields(c, pair.Value, map, 0);
                }
            root.name = source.name + "(Clone)";
            Transform t = root.m_transform, st = source.m_transform;
            if (parent != null) t.Attach(parent);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (parent == null || worldStays) { t.position = st.position; t.rotation = st.rotation; }
            foreach (object o in map.Values)
                if (o is GameObject go) EngineLoop.Register(go);
            if (root.Running) EngineLoop.Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_transform.GetType(), src.name) { m_activeSelf = src.m_activeSelf, layer = src.layer, tag = src.tag };
            map[src] = go;
            foreach (Component c in src.m_components)
                map[c] = c is Transform ? go.m_transform : go.AddRaw(c.GetType());
            foreach (Transform child in src.m_transform.m_children)
                CloneTree(child.gameObject, map).m_transform.Attach(go.m_transform);
            return go;
        }
    }

    // Unity's serialization rules, shared by Instantiate and JsonUtility: fields that are public or
    // [SerializeField] (not [NonSerialized], static or readonly) of serializable types. The engine's
    // own components (this assembly) keep all their non-readonly fields, as Unity's native ones do.
    internal static class Serialized
    {
        static readonly HashSet<Type> s_stop = new HashSet<Type>
            { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(GameObject) };

        internal static IEnumerable<FieldInfo> Fields(Type type, bool engineRule)
        {
            for (Type t = type; t != null && !s_stop.Contains(t); t = t.BaseType)
            {
                bool all = engineRule && t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (all || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
            }
        }

        internal static bool IsList(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        internal static bool Supported(Type t)
            => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
               || (IsList(t) ? !IsList(Element(t)) && Supported(Element(t)) : IsData(t));

        /// <summary>
        /// Any value type from outside the core library counts as data here even without
        /// [Serializable], whereas Unity serializes a custom struct only when it carries that
        /// attribute.
        /// </summary>
        static bool IsData(Type t)
            => !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly != typeof(object).Assembly
               && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false));

        internal static object Create(Type t)
            => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // Unity's serializer leaves no serialized string, list or data field null.
        internal static object Fill(object obj, int depth = 0)
        {
            if (depth > 7) return obj;
            foreach (FieldInfo f in Fields(obj.GetType(), false))
            {
                Type t = f.FieldType;
                if (t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t) || !Supported(t)) continue;
                object v = f.GetValue(obj);
                if (v == null) v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(Element(t), 0) : Create(t);
                if (!IsList(t) && t != typeof(string)) v = Fill(v, depth + 1);
                f.SetValue(obj, v);
            }
            return obj;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType(), true))
                if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out object v)) f.SetValue(dst, v);
        }

        static bool TryCopy(object v, Type t, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            // A field whose value type is unsupported, such as decimal or DateTime, is still
            // copied into the clone here, while Unity does not serialize such a field and so
            // leaves it as the clone's own construction set it.
            if (!Supported(t) || depth > 8) return t.IsValueType;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v != null && map.TryGetValue(v, out object mapped)) result = mapped;
                return true;
            }
            if (v == null || t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (IsList(t))
            {
                Type et = Element(t);
                var items = new List<object>();
                foreach (object item in (IList)v)
                {
                    if (!TryCopy(item, et, map, depth + 1, out object copy)) return false;
                    items.Add(copy);
                }
                IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                    if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                result = list;
                return true;
            }
            result = t.IsValueType ? v : Create(t);
            CopyFields(v, result, map, depth + 1);
            return true;
        }
    }
}
