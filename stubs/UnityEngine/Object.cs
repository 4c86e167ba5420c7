// Stand-in for the Unity engine (UnityEngine.Object): not Unity's code, only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        int m_Id = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !this;
        public override int GetHashCode() => m_Id;

        public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) StandInEngine.s_ToDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) => StandInEngine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            // For a child object this moves its whole root hierarchy to the DontDestroyOnLoad
            // scene, whereas Unity applies DontDestroyOnLoad only to root objects and warns
            // otherwise.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) SceneManagement.SceneManager.MoveToScene(go.transform.root.gameObject, SceneManagement.SceneManager.DontDestroyScene);
        }

        // Unity's serialization keeps [Serializable] classes, lists and arrays per copy; references into the copied hierarchy point at the copies.
        internal virtual Object CloneObject()
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var c = ShallowCopy();
            map[this] = c;
            CopyFields(c, map);
            return c;
        }

        internal Object ShallowCopy()
        {
            // MemberwiseClone keeps every field of the copy, private and unserialized ones
            // included, whereas Unity's Instantiate copies only serialized fields, so the others
            // start from their initializers.
            var c = (Object)MemberwiseClone();
            c.m_Id = ++s_NextId;
            c.m_Destroyed = false;
            return c;
        }

        internal static void CopyFields(object target, Dictionary<object, object> map)
        {
            for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string)) f.SetValue(target, CopyValue(f.GetValue(target), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            var t = v.GetType();
            if (v is Array a)
            {
                var c = (Array)a.Clone();
                map[v] = c;
                if (!t.GetElementType().IsPrimitive) for (int i = 0; i < c.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map), i);
                return c;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(v is Delegate))
            {
                var c = s_MemberwiseClone.Invoke(v, null);
                map[v] = c;
                CopyFields(c, map);
                return c;
            }
            return v;
        }
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var c = (T)Clone(original, parent, false);
            var t = (c as GameObject)?.transform ?? (c as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return c;
        }

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { var c = original.CloneObject(); c.name = original.name + "(Clone)"; return c; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var go = GameObject.CloneTree(srcGo, map);
            go.name = srcGo.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>().ToList()) CopyFields(c, map);
            if (parent != null) go.transform.SetParent(parent, worldPositionStays);
            else SceneManagement.SceneManager.MoveToScene(go, SceneManagement.SceneManager.ActiveData);
            go.transform.SyncTree();
            return (Object)map[original];
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        /// <summary>
        /// The sort mode is ignored, and results come in scene and hierarchy order, whereas Unity
        /// sorts them by instance ID when asked for InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var all = SceneManagement.SceneManager.AllGameObjects().Where(g => includeInactive || g.activeInHierarchy);
            return type.IsAssignableFrom(typeof(GameObject)) && type != typeof(Object) ? all.ToArray<Object>()
                : all.SelectMany(g => g.m_Components).Where(c => type.IsInstanceOfType(c)).ToArray<Object>();
        }
    }
}
