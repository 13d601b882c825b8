// Stand-in for Unity's Component, Behaviour and MonoBehaviour: only the members this game calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GO;
        internal bool m_Awoken, m_EnableSent, m_Started;

        public GameObject gameObject { get { return m_GO; } }
        public Transform transform { get { return m_GO == null ? null : m_GO.m_Transform; } }
        public string tag { get { return m_GO.tag; } set { m_GO.tag = value; } }
        internal override string GetName() { return m_GO == null ? base.GetName() : m_GO.name; }
        internal override void SetName(string value) { if (m_GO == null) base.SetName(value); else m_GO.name = value; }

        public T GetComponent<T>() { return m_GO.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GO.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GO.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GO.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GO.GetComponentInParent<T>(); }

        /// <summary>Stand-in hook: called on a copy made by Instantiate after its fields were copied from
        /// the original (stub components that hold private shared state fix it up here).</summary>
        internal virtual void OnInstantiated(Component original) { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GO != null && m_GO.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in m_Coroutines.ToArray()) if (c.m_Root == routine) c.Stop();
        }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) c.Stop(); }
    }
}
