// Stand-in for Unity's Transform and RectTransform, written for this game's calls: a parent and
// child hierarchy whose world position, rotation and scale are composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.Normalized(); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = (m_Parent == null ? value.Normalized() : Quaternion.Inverse(m_Parent.rotation) * value.Normalized()).Normalized();
        }

        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
            return new Vector3(v.x / m_LocalScale.x, v.y / m_LocalScale.y, v.z / m_LocalScale.z);
        }

        /// <summary>
        /// There is no setter here. In Unity, assigning parent reparents the transform as
        /// SetParent(p) does.
        /// </summary>
        public Transform parent => m_Parent;
        public int childCount => m_Children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, while Unity throws
        /// a UnityException.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];

        /// <summary>Keeps the world position, rotation and scale, as Unity does by default.</summary>
        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (p == null)
            {
                Detach();
                EngineLoop.AddRoot(gameObject);
            }
            else SetParentRaw(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        internal void SetParentRaw(Transform p)
        {
            Detach();
            m_Parent = p;
            p.m_Children.Add(this);
        }

        internal void Detach()
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else EngineLoop.RemoveRoot(gameObject);
            m_Parent = null;
        }

        /// <summary>
        /// Follows a path of child names. On a placeholder, missing children are made blank
        /// placeholders, as the prefab would have had them.
        /// </summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_Children)
                    if (c.name == part && !c.m_Destroyed) { next = c; break; }
                if (next == null)
                {
                    if (!t.gameObject.m_Placeholder) return null;
                    next = new GameObject(part, true, true).transform;
                    next.SetParentRaw(t);
                }
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => new List<Transform>(m_Children).GetEnumerator();

        internal virtual void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalRotation = t.m_LocalRotation;
            m_LocalScale = t.m_LocalScale;
        }
    }

    /// <summary>
    /// Offsets of the lower-left and upper-right corners from the anchors, with the pivot in the
    /// middle: sizeDelta and anchoredPosition follow from them.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        public Vector2 sizeDelta
        {
            get => offsetMax - offsetMin;
            set { var c = anchoredPosition; offsetMin = c - value / 2; offsetMax = c + value / 2; }
        }

        public Vector2 anchoredPosition
        {
            get => (offsetMin + offsetMax) / 2;
            set { var s = sizeDelta; offsetMin = value - s / 2; offsetMax = value + s / 2; }
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) { offsetMin = r.offsetMin; offsetMax = r.offsetMax; }
        }
    }
}
