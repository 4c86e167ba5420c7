// Stand-in for the Unity engine (UnityEngine.Transform/Space): not Unity's code, only the members this project calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition, m_LocalScale = Vector3.one;
        Quaternion m_LocalRotation = Quaternion.identity;

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public int childCount => m_Children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub, unlike
        /// Unity, which throws a UnityException about the child being out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.m_Children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// There is no check against parenting to this transform or one of its descendants in this
        /// stub, so such a call makes a cycle, unlike Unity, which refuses the change.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            var scene = root.gameObject.m_Scene;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else SceneManager.MoveToScene(gameObject, null);
            if (p != null) AttachTo(p);
            else { m_Parent = null; SceneManager.MoveToScene(gameObject, scene ?? SceneManager.ActiveData); }
            if (worldPositionStays)
            {
                rotation = rot; position = pos;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            SyncTree();
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;
        // Takes the place of another transform on the same object (a RectTransform replacing a Transform).
        internal void TakeOver(Transform old)
        {
            m_Parent = old.m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            foreach (var c in old.m_Children) { c.m_Parent = this; m_Children.Add(c); }
            m_LocalPosition = old.m_LocalPosition; m_LocalRotation = old.m_LocalRotation; m_LocalScale = old.m_LocalScale;
        }
        internal void AttachTo(Transform p) { m_Parent = p; p.m_Children.Add(this); }

        internal IEnumerable<Transform> SelfAndDescendants() => new[] { this }.Concat(m_Children.ToList().SelectMany(c => c.SelfAndDescendants()));
        internal void SyncTree() { foreach (var t in SelfAndDescendants().ToList()) foreach (var c in t.gameObject.m_Components.ToList()) c.Sync(); }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scale is multiplied axis by axis up the chain in this stub, ignoring parent rotation,
        /// unlike Unity, whose lossyScale accounts for rotated parents with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformVector(Vector3 v) => TransformPoint(v) - TransformPoint(Vector3.zero);
        public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? TransformDirection(t) : t;
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
    }
}
