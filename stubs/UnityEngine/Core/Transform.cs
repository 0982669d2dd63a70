// Stand-in for UnityEngine.Transform and RectTransform (positions: parent position + parent lossyScale * local; rotation kept, not applied to positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + Mul(m_Parent.lossyScale, m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : Div(value - m_Parent.position, m_Parent.lossyScale);
        }

        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale);

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root => m_Parent == null ? this : m_Parent.root;

        public int childCount => m_Children.Count;

        /// <summary>
        /// An out-of-range index throws ArgumentOutOfRangeException from the list here, while Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];

        /// <summary>
        /// A transform without a parent always reports 0 here, while Unity gives its place among
        /// the scene's root objects; likewise SetSiblingIndex does nothing here for such a
        /// transform.
        /// </summary>
        public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Vector3 scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            Link(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_LocalScale = m_Parent == null ? scale : Div(scale, m_Parent.lossyScale);
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                Engine.RefreshTree(gameObject);
            }
        }

        // Re-links without messages or position changes.
        internal void Link(Transform parent)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
        }

        // AddComponent<RectTransform>() on a plain object swaps its Transform, keeping place and children.
        internal void ReplaceWith(Transform t)
        {
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalScale = m_LocalScale;
            t.m_LocalRotation = m_LocalRotation;
            t.m_Children = m_Children;
            foreach (Transform child in m_Children)
            {
                child.m_Parent = t;
            }
            if (m_Parent != null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
                t.m_Parent = m_Parent;
            }
            GameObject go = gameObject;
            go.m_Components.Remove(this);
            go.Attach(t);
            m_Destroyed = true;
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.m_Children.Find(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_Parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        public void DetachChildren()
        {
            foreach (Transform child in m_Children.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        public void Translate(Vector3 translation) => position = position + translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        /// <summary>
        /// Unity also applies the rotation here, but this stub only scales and offsets, and
        /// InverseTransformPoint below undoes just that.
        /// </summary>
        public Vector3 TransformPoint(Vector3 position) => this.position + Mul(lossyScale, position);

        public Vector3 InverseTransformPoint(Vector3 position) => Div(position - this.position, lossyScale);

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        internal static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Safe(a.x, b.x), Safe(a.y, b.y), Safe(a.z, b.z));

        private static float Safe(float a, float b) => b == 0f ? 0f : a / b;

        private static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    public class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchor reference point, but here it is
            // always the local x and y, which matches Unity only when that point sits on the
            // parent's pivot.
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => m_AnchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => m_AnchorMax = value;
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => m_Pivot = value;
        }

        /// <summary>
        /// Unity offsets the rect by the pivot (x = -pivot.x * width) and, with spread anchors,
        /// sizes it from the parent, but here it is always centred and sized by sizeDelta alone.
        /// </summary>
        public Rect rect => new Rect(-m_SizeDelta.x * 0.5f, -m_SizeDelta.y * 0.5f, m_SizeDelta.x, m_SizeDelta.y);
    }
}
