// Stands in for Unity's UI: RectTransform and CanvasGroup, and UnityEngine.UI's Graphic, Text, Image,
// Selectable, Button, ScrollRect and LayoutElement (no rendering, raycasts or layout groups).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// In this stub, rect is built from sizeDelta and pivot alone, so it ignores the anchors; in
    /// Unity, sizeDelta equals the size only when the anchors coincide, and rect also depends on
    /// the parent's rect.
    /// </summary>
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta, offsetMin, offsetMax;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public struct Navigation
    {
        public enum Mode { None, Horizontal, Vertical, Automatic, Explicit }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        // Interactable unless a CanvasGroup here or above forbids it; a group ignoring its
        // parents ends the walk up.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.interactable) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clickEvent = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return clickEvent; } set { clickEvent = value; } }

        void Press()
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true, vertical = true;

        // How far the content can move: its size minus the view's (this object's rect).
        Vector2 range { get { return content.rect.size - ((RectTransform)transform).rect.size; } }

        // 0 shows the content's left end, 1 its right end.
        public float horizontalNormalizedPosition
        {
            get { float r = range.x; return r <= 0 ? 0 : -content.localPosition.x / r; }
            set { Vector3 p = content.localPosition; p.x = -value * range.x; content.localPosition = p; }
        }
        // 0 shows the content's bottom, 1 its top.
        public float verticalNormalizedPosition
        {
            get { float r = range.y; return r <= 0 ? 0 : 1 - content.localPosition.y / r; }
            set { Vector3 p = content.localPosition; p.y = (1 - value) * range.y; content.localPosition = p; }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>
        /// Dragging moves the content by the raw pointer delta with no bounds at all; Unity's
        /// ScrollRect by default keeps the content within elastic bounds and keeps it moving by
        /// inertia after the drag.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled) return;
            Vector3 p = content.localPosition;
            if (horizontal) p.x += eventData.delta.x;
            if (vertical) p.y += eventData.delta.y;
            content.localPosition = p;
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class LayoutElement : MonoBehaviour
    {
        public float minWidth = -1, minHeight = -1;
    }
}
