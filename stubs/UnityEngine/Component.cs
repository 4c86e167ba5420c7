// Stand-in for the Unity engine (UnityEngine.Component/Behaviour): not Unity's code, only the members this project calls.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_Constructing;
        internal GameObject m_GameObject = s_Constructing;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject?.name; set => m_GameObject.name = value; }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        // Called when this component's active/enabled state may have changed.
        internal virtual void Sync() { }
        internal virtual void OnDestroyed() { }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set { if (m_Enabled == value) return; m_Enabled = value; if (m_GameObject != null) Sync(); } }
    }
}
