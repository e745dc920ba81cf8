// Stand-in for Unity's GameObject: components, hierarchy-aware active state, tag, layer, scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal Transform m_transform;
        [NonSerialized] internal bool m_activeSelf = true, m_live;
        [NonSerialized] internal int m_scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components) : this(typeof(Transform), name)
        {
            EngineLoop.Register(this);
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(Type transformType, string name)
        {
            base.name = name;
            m_transform = (Transform)AddRaw(transformType);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// This stub accepts any string as a tag, whereas Unity throws when a tag that is not
        /// defined in the tag manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// This stub accepts any layer number, whereas Unity logs an error for a value outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;
        public Scene scene => new Scene(m_transform.root.gameObject.m_scene);

        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
            => !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
        // Live (in a scene, not a prefab) and active: the scripts on it run.
        internal bool Running => m_live && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            EngineLoop.ActiveChanged(this, was);
        }

        internal Component AddRaw(Type type)
        {
            var c = (Component)Serialized.Fill(Activator.CreateInstance(type, true));
            c.m_gameObject = this;
            m_components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                return componentType.IsInstanceOfType(m_transform) ? null : ReplaceTransform(componentType);
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because it is already there");
                return null;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes<RequireComponent>(true))
                foreach (Type required in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (required != null && !required.IsAbstract && GetComponent(required) == null) AddComponent(required);
            Component c = AddRaw(componentType);
            EngineLoop.Wake(c);
            return c;
        }

        Transform ReplaceTransform(Type type)
        {
            Transform old = m_transform, t = (Transform)AddRaw(type);
            m_components.Remove(t);
            m_components[m_components.IndexOf(old)] = t;
            m_transform = t;
            t.m_localPosition = old.m_localPosition;
            t.m_localRotation = old.m_localRotation;
            t.m_localScale = old.m_localScale;
            t.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = t;
            foreach (Transform child in old.m_children) { child.m_parent = t; t.m_children.Add(child); }
            old.m_destroyed = true;
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T found) return found;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public bool TryGetComponent(Type type, out Component component) => (component = GetComponent(type)) != null;

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var results = new List<T>();
            GetComponentsInChildren(includeInactive, results);
            return results.ToArray();
        }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, includeInactive, results);
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_components)
                if (c is T found) results.Add(found);
            foreach (Transform child in go.m_transform.m_children)
                Collect(child.gameObject, includeInactive, results);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                T found = includeInactive || t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default;
                if (found != null) return found;
            }
            return default;
        }
    }
}
