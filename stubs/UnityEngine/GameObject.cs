// Stand-in for the Unity engine (UnityEngine.GameObject): not Unity's code, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag that is not defined in the
        /// project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here; Unity reports an error for layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = (Transform)Create(typeof(Transform));
            if (inScene) SceneManager.MoveToScene(this, SceneManager.ActiveData);
        }

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            transform.SyncTree();
        }
        public bool CompareTag(string tag) => this.tag == tag;

        Component Create(Type type)
        {
            Component.s_Constructing = this;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = this;
                m_Components.Add(c);
                return c;
            }
            finally { Component.s_Constructing = null; }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                var old = transform;
                transform = (Transform)Create(type);
                transform.TakeOver(old);
                m_Components.Remove(old);
                old.m_Destroyed = true;
                m_Components.Remove(transform);
                m_Components.Insert(0, transform);
                return transform;
            }
            var c = Create(type);
            c.Sync();
            return c;
        }

        IEnumerable<Component> Live => m_Components.Where(c => !c.m_Destroyed);
        public T GetComponent<T>() => Live.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        /// <summary>
        /// Every primitive type gets a BoxCollider and a Mesh set up with only a name and unit
        /// bounds. Unity instead gives spheres a SphereCollider, capsules and cylinders a
        /// CapsuleCollider, and planes and quads a MeshCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString(), bounds = new Bounds(Vector3.zero, Vector3.one) };
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        /// <summary>
        /// Matches the whole name only; Unity also treats slashes as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in SceneManager.AllGameObjects())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        // A copy of the hierarchy, outside any scene; components are copied as they are (fields fixed up by the caller).
        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false) { m_ActiveSelf = src.m_ActiveSelf, tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.Live)
            {
                if (c is Transform) continue;
                var cc = (Component)c.ShallowCopy();
                (cc as MonoBehaviour)?.ResetCopy();
                cc.m_GameObject = go;
                go.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in src.transform.m_Children)
                CloneTree(child.gameObject, map).transform.AttachTo(go.transform);
            return go;
        }
    }
}
