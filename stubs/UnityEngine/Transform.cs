// Stand-in for the Unity engine's Transform and RectTransform: hierarchy, sibling order and plain
// position/size values. There is no layout engine; a RectTransform's rect follows from its parent's
// rect, its anchors, sizeDelta and pivot as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform ParentTransform;
        internal readonly List<Transform> Children = new List<Transform>();
        private Vector3 _localPosition;
        private Vector3 _localScale = Vector3.one;
        private Quaternion _localRotation = Quaternion.identity;

        public Transform parent
        {
            get => ParentTransform;
            set => SetParent(value);
        }

        public Transform root => ParentTransform == null ? this : ParentTransform.root;

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        public IEnumerator GetEnumerator() => new List<Transform>(Children).GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == ParentTransform) return;
            bool was = gameObject.activeInHierarchy;
            if (ParentTransform != null) ParentTransform.Children.Remove(this);
            else Engine.RemoveRoot(gameObject);
            ParentTransform = p;
            if (p != null) p.Children.Add(this);
            else Engine.AddRoot(gameObject);
            if (was != gameObject.activeInHierarchy) Engine.HierarchyActivationChanged(gameObject, !was);
        }

        /// <summary>Joins a detached copy to a parent (or the roots) without messages.</summary>
        internal void Attach(Transform p)
        {
            ParentTransform = p;
            if (p != null) p.Children.Add(this);
            else Engine.AddRoot(gameObject);
        }

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var child in current.Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.ParentTransform)
            {
                if (t == p) return true;
            }
            return false;
        }

        public int GetSiblingIndex() => ParentTransform == null ? Engine.RootIndex(gameObject) : ParentTransform.Children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (ParentTransform == null) return;
            var list = ParentTransform.Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void DetachChildren()
        {
            foreach (var child in new List<Transform>(Children)) child.SetParent(null);
        }

        public virtual Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }

        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Quaternion rotation
        {
            get => ParentTransform == null ? _localRotation : Multiply(ParentTransform.rotation, _localRotation);
            set => _localRotation = ParentTransform == null ? value : Multiply(Inverse(ParentTransform.rotation), value);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => ParentTransform == null ? _localScale : Vector3.Scale(ParentTransform.lossyScale, _localScale);

        public Vector3 position
        {
            get => ParentTransform == null ? localPosition : ParentTransform.TransformPoint(localPosition);
            set => localPosition = ParentTransform == null ? value : ParentTransform.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        private static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        private static Quaternion Multiply(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private float m_PositionZ;

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        private Rect ParentRect => (ParentTransform as RectTransform)?.rect ?? new Rect(0, 0, 0, 0);

        private Vector2 AnchorMinPosition => ParentRect.position + Vector2.Scale(m_AnchorMin, ParentRect.size);
        private Vector2 AnchorMaxPosition => ParentRect.position + Vector2.Scale(m_AnchorMax, ParentRect.size);

        private Vector2 AnchorReference => AnchorMinPosition + Vector2.Scale(AnchorMaxPosition - AnchorMinPosition, m_Pivot);

        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentRect.size) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                var p = AnchorReference + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_PositionZ);
            }
            set
            {
                m_AnchoredPosition = (Vector2)value - AnchorReference;
                m_PositionZ = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = AnchorMaxPosition - AnchorMinPosition;
            var delta = m_SizeDelta;
            if (axis == Axis.Horizontal) delta.x = size - parentSize.x;
            else delta.y = size - parentSize.y;
            m_SizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin);
            corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax);
            corners[3] = new Vector3(r.xMax, r.yMin);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
