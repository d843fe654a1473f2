// Stand-in for Unity's UnityEngine.UI: Graphic, Image, Text, Selectable, Button, Toggle (+ ToggleGroup),
// ScrollRect and LayoutRebuilder. State only, nothing is drawn; `show` prints it.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        protected bool useLegacyMeshGeneration { get; set; }

        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp(value, 0, 1); }

        public void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Its own flag and every CanvasGroup above it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (c is CanvasGroup g && g.enabled && !g.interactable) return false;
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    // onClick's persistent listeners are the prefab's "Click" listeners.
    public class Button : Selectable, IPointerClickHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) PersistentCall.Fire(this, "Click", null);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn { get => m_IsOn; set => Set(value); }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.toggles.Remove(this);
                m_Group = value;
                if (m_Group != null && isActiveAndEnabled) m_Group.toggles.Add(this);
            }
        }

        void OnEnable() { if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this); }
        void OnDisable() => m_Group?.toggles.Remove(this);

        // In a group that allows no switch-off, the one toggle on stays on, and turning one on
        // turns the others off.
        void Set(bool value)
        {
            if (m_IsOn == value) return;
            var g = m_Group != null && m_Group.isActiveAndEnabled && m_Group.toggles.Contains(this) ? m_Group : null;
            if (!value && g != null && !g.allowSwitchOff && !g.toggles.Exists(t => t != this && t.m_IsOn)) return;
            m_IsOn = value;
            if (value && g != null)
                foreach (var t in g.toggles.ToArray())
                    if (t != this && t.m_IsOn) t.Set(false);
            PersistentCall.Fire(this, "ValueChanged", value);
            onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
    }

    // Nothing moves on its own (no inertia, no elastic bounds): a drag moves the content by the
    // pointer's delta along the enabled axes.
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }

        public virtual void StopMovement() { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        // The content follows the drag's delta on its axes, as far as its ends allow: its edges stay
        // outside the view's (this object's rect), and content that fits in the view does not move.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null || !IsActive()) return;
            Rect v = ((RectTransform)transform).WorldRect(), c = m_Content.WorldRect();
            var d = eventData.delta;
            m_Content.anchoredPosition += new Vector2(m_Horizontal ? Limit(d.x, v.xMax - c.xMax, v.xMin - c.xMin) : 0, m_Vertical ? Limit(d.y, v.yMax - c.yMax, v.yMin - c.yMin) : 0);
        }
        static float Limit(float d, float low, float high) => low > high ? 0 : Mathf.Clamp(d, low, high);
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    // Clips what its children take: a tap outside its rect reaches none of them.
    public class RectMask2D : UIBehaviour { }

    // Layout is not computed: positions are what the prefabs and the code set.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
