// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. Rotation is kept as
// angles only; positions and scales compose through the parents without it.
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Vector3 m_LocalEulerAngles;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : Vector3.Divide(value - m_Parent.position, m_Parent.lossyScale); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 localEulerAngles
        {
            get { return m_LocalEulerAngles; }
            set { m_LocalEulerAngles = value; }
        }

        public Vector3 eulerAngles
        {
            // Here the world angles are a plain sum of local angles and can leave 0..360; Unity
            // composes the rotations and reports angles in 0..360.
            get { return m_Parent == null ? m_LocalEulerAngles : m_Parent.eulerAngles + m_LocalEulerAngles; }
            set { m_LocalEulerAngles = m_Parent == null ? value : value - m_Parent.eulerAngles; }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent)
                return;
            Vector3 pos = position, scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            Detach();
            m_Parent = newParent;
            if (newParent != null)
                newParent.m_Children.Add(this);
            else
                Engine.AddRoot(gameObject);
            // Only position and scale are carried over when worldPositionStays is true. Unity's
            // SetParent also keeps the world rotation, while this stub keeps the local angles.
            if (worldPositionStays)
            {
                position = pos;
                m_LocalScale = m_Parent == null ? scale : Vector3.Divide(scale, m_Parent.lossyScale);
            }
            if (was != gameObject.activeInHierarchy)
                Engine.Refresh(gameObject);
        }

        internal void Detach()
        {
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            else
                Engine.RemoveRoot(gameObject);
            m_Parent = null;
        }

        public void SetAsFirstSibling() => MoveSibling(true);

        public void SetAsLastSibling() => MoveSibling(false);

        void MoveSibling(bool first)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Insert(first ? 0 : m_Parent.m_Children.Count, this);
            }
            else if (Engine.s_Roots.Remove(gameObject))
                Engine.s_Roots.Insert(first ? 0 : Engine.s_Roots.Count, gameObject);
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'; inactive children too.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => new List<Transform>(m_Children).GetEnumerator();
    }

    public class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100, 100);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 anchoredPosition
        {
            // Anchors are not modeled: anchoredPosition here is localPosition's x and y, whereas
            // Unity measures it from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>The rect in world space: xMin, yMin, width, height.</summary>
        internal Rect WorldRect()
        {
            Vector3 p = position, s = lossyScale;
            float w = m_SizeDelta.x * s.x, h = m_SizeDelta.y * s.y;
            return new Rect(p.x - m_Pivot.x * w, p.y - m_Pivot.y * h, w, h);
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Rect r = rect.WorldRect();
            return screenPoint.x >= r.x && screenPoint.x <= r.x + r.width && screenPoint.y >= r.y && screenPoint.y <= r.y + r.height;
        }
    }
}
