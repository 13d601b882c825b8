// Stand-in for Unity's GameObject: only the members this game calls (hierarchy, activation, components, tags, lookups).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        internal bool m_Placeholder;   // blank stand-in for missing content: lookups below it create what they ask for
        internal bool m_Asset;         // a prefab asset root: never in a scene, never active
        internal int m_Scene;          // scene handle (meaningful on roots)
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            SetName(name);
            m_Transform = new Transform();
            m_Transform.m_GO = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public Scene scene { get { return new Scene(m_Transform.RootGO.m_Scene); } }

        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get
            {
                Transform t = m_Transform, last = t;
                for (; t != null; t = t.m_Parent) { if (!t.m_GO.m_Active) return false; last = t; }
                return !last.m_GO.m_Asset && !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed) return;
            bool before = activeInHierarchy;
            m_Active = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.HierarchyActiveChanged(this, after);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            var found = GetComponentNoCreate(type);
            if (found != null) return found;
            // On a placeholder object a missing concrete component is added and returned here,
            // while Unity's GetComponent never adds a component and returns null when none is
            // found.
            if (m_Placeholder && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return AddComponent(type);
            return null;
        }

        internal Component GetComponentNoCreate(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(m_Transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.m_GO.activeInHierarchy) return;
            foreach (var c in t.m_GO.m_Components) if (c is T x && !c.m_Destroyed) list.Add(x);
            foreach (var ch in t.m_Children.ToArray()) Collect(ch, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            // This stub also finds components on inactive objects, this one and its parents.
            // Unity's parameterless GetComponentInParent only returns components on active
            // GameObjects.
            for (var t = m_Transform; t != null; t = t.m_Parent)
                foreach (var c in t.m_GO.m_Components) if (c is T x && !c.m_Destroyed) return x;
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

        /// <summary>The active object with this name ('/'-paths from a root); a blank scene placeholder when there is none.</summary>
        public static GameObject Find(string name) { return Engine.FindActive(name) ?? Engine.SceneObject(name); }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.SceneObject(tag, tag); }
        public static GameObject FindWithTag(string tag) { return Engine.SceneObject(tag, tag); }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, because no tag list is
        /// checked, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.AllObjects()) if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
