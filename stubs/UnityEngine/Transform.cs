// Stand-in for Unity's Transform and RectTransform: hierarchy, siblings, local and world placement, anchors and pivot.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;
        internal virtual void SetLocalPosition(Vector3 v) => m_LocalPosition = v;

        public Vector3 localPosition { get => GetLocalPosition(); set => SetLocalPosition(value); }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + localPosition;
            return m_Parent == null ? q : m_Parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(m_LocalRotation) * ((m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent)) return;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Link(parent, -1);
            if (worldPositionStays)
            {
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                position = pos;
                rotation = rot;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActiveChanged(go, was);
        }
        // Moves this transform under parent (at index, or last) without touching its local values.
        internal void Link(Transform parent, int index)
        {
            m_Parent?.children.Remove(this);
            m_Parent = parent;
            if (parent != null) parent.children.Insert(index < 0 ? parent.children.Count : index, this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            // Here a root transform keeps its place, since this stub only reorders a parent's
            // children list; Unity, by contrast, also reorders a scene's root objects when
            // SetSiblingIndex, SetAsFirstSibling or SetAsLastSibling is called on a root.
            if (m_Parent == null) return;
            var p = m_Parent;
            p.children.Remove(this);
            p.children.Insert(Mathf.Clamp(index, 0, p.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    // localPosition = anchoredPosition + the offset of the anchors' point at the pivot from the
    // parent's pivot (the pivot is the centre unless set); a root measures against the screen.
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        Vector2 ParentSize()
        {
            if (m_Parent is RectTransform p) return p.rect.size;
            return new Vector2(Screen.width, Screen.height);
        }
        Vector2 AnchorOffset()
        {
            var s = ParentSize();
            var pp = m_Parent is RectTransform p ? p.m_Pivot : new Vector2(0.5f, 0.5f);
            return new Vector2((m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x - pp.x) * s.x, (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y - pp.y) * s.y);
        }
        public Rect rect
        {
            get
            {
                var s = ParentSize();
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * s.x, h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * s.y;
                return new Rect(-w * m_Pivot.x, -h * m_Pivot.y, w, h);
            }
        }

        // The rect on the screen (rotation aside).
        internal Rect WorldRect()
        {
            Vector3 p = position, s = lossyScale;
            var r = rect;
            return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
        }

        internal override Vector3 GetLocalPosition()
        {
            var o = AnchorOffset();
            return new Vector3(m_AnchoredPosition.x + o.x, m_AnchoredPosition.y + o.y, m_LocalPosition.z);
        }
        internal override void SetLocalPosition(Vector3 v)
        {
            var o = AnchorOffset();
            m_AnchoredPosition = new Vector2(v.x - o.x, v.y - o.y);
            m_LocalPosition.z = v.z;
        }
    }
}
