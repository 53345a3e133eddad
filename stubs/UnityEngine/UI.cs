// Stands in for Unity's UnityEngine.UI: Graphic, MaskableGraphic, Image, RawImage, Selectable, Button, Toggle, ScrollRect, AspectRatioFitter, and RectTransformUtility's hit test.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        protected void SetSize(float w, float h) { var rt = rectTransform; if (rt != null) rt.sizeDelta = new Vector2(w, h); }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public void SetNativeSize() { if (sprite != null) SetSize(sprite.rect.width * 100 / sprite.pixelsPerUnit, sprite.rect.height * 100 / sprite.pixelsPerUnit); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public void SetNativeSize() { if (texture != null) SetSize(texture.width, texture.height); }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }

    // The normalized positions place the content inside the viewport: horizontal 0 = content's left edge at the view's left,
    // vertical 1 = content's top edge at the view's top. Without a content larger than the view the value is only kept.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content, viewport;
        float hn, vn = 1;
        float Hidden(int axis)
        {
            var view = viewport != null ? viewport : transform as RectTransform;
            if (content == null || view == null) return 0;
            return axis == 0 ? content.rect.width - view.rect.width : content.rect.height - view.rect.height;
        }
        public float horizontalNormalizedPosition
        {
            get { float d = Hidden(0); return d > 0 ? -content.anchoredPosition.x / d : hn; }
            set { hn = value; float d = Hidden(0); if (d > 0) content.anchoredPosition = new Vector2(-value * d, content.anchoredPosition.y); }
        }
        public float verticalNormalizedPosition
        {
            get { float d = Hidden(1); return d > 0 ? 1 - content.anchoredPosition.y / d : vn; }
            set { vn = value; float d = Hidden(1); if (d > 0) content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * d); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : MonoBehaviour
    {
        public enum AspectMode { WidthControlsHeight = 1, HeightControlsWidth = 2 }
        public AspectMode aspectMode;
        float ratio = 1;
        public float aspectRatio { get => ratio; set { ratio = value; Fit(); } }
        void Fit()
        {
            var rt = transform as RectTransform; if (rt == null) return;
            var s = rt.sizeDelta;
            if (aspectMode == AspectMode.WidthControlsHeight) rt.sizeDelta = new Vector2(s.x, s.x / ratio);
            else if (aspectMode == AspectMode.HeightControlsWidth) rt.sizeDelta = new Vector2(s.y * ratio, s.y);
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Screen space is UI world space unless a camera is given (an overlay canvas passes none).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            if (rect == null) return false;
            Vector2 p = cam != null ? (Vector2)cam.ScreenToWorldPoint(screenPoint) : screenPoint;
            var c = new Vector3[4]; rect.GetWorldCorners(c);
            float x0 = Mathf.Min(c[0].x, c[2].x), x1 = Mathf.Max(c[0].x, c[2].x), y0 = Mathf.Min(c[0].y, c[2].y), y1 = Mathf.Max(c[0].y, c[2].y);
            return p.x >= x0 && p.x <= x1 && p.y >= y0 && p.y <= y1;
        }
    }
}
