// Stand-in for Unity's UnityEngine.UI.ScrollRect, headless: no dragging or inertia. The normalized
// positions are read from and written to the content's place against the viewport (the scroll rect itself
// when viewport is empty), as Unity's; OnScroll moves the content by the scroll delta. A change of the
// content's place fires onValueChanged with the normalized position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public float scrollSensitivity = 1f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        private RectTransform View => viewport != null ? viewport : (RectTransform)transform;

        public float horizontalNormalizedPosition
        {
            get => UiScroll.GetNormalized(View, content, 0);
            set => Notify(() => UiScroll.SetNormalized(View, content, 0, value));
        }

        public float verticalNormalizedPosition
        {
            get => UiScroll.GetNormalized(View, content, 1);
            set => Notify(() => UiScroll.SetNormalized(View, content, 1, value));
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (IsActive()) Notify(() => UiScroll.Scroll(content, data, horizontal, vertical, scrollSensitivity));
        }

        private void Notify(Action move)
        {
            if (content == null) return;
            var before = content.localPosition;
            move();
            if (content.localPosition != before) onValueChanged?.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
        }
    }

    /// <summary>The scroll arithmetic that ScrollRect and LoopScrollRect share (world space, no rotation).</summary>
    internal static class UiScroll
    {
        private static (float min, float size) Extent(RectTransform t, int axis)
        {
            var corners = new Vector3[4];
            t.GetWorldCorners(corners);
            float a = axis == 0 ? corners[0].x : corners[0].y, b = axis == 0 ? corners[2].x : corners[2].y;
            return (Math.Min(a, b), Math.Abs(b - a));
        }

        internal static float GetNormalized(RectTransform view, RectTransform content, int axis)
        {
            if (content == null) return 0;
            var (viewMin, viewSize) = Extent(view, axis);
            var (contentMin, contentSize) = Extent(content, axis);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize)) return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        internal static void SetNormalized(RectTransform view, RectTransform content, int axis, float value)
        {
            var (viewMin, viewSize) = Extent(view, axis);
            var (contentMin, contentSize) = Extent(content, axis);
            float delta = viewMin - value * (contentSize - viewSize) - contentMin;
            content.position += axis == 0 ? new Vector3(delta, 0) : new Vector3(0, delta);
        }

        /// <summary>Moves the content by the scroll delta (down is positive), along the scrolling axes only.</summary>
        internal static void Scroll(RectTransform content, PointerEventData data, bool horizontal, bool vertical, float sensitivity)
        {
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (vertical && !horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
                delta.x = 0;
            }
            if (horizontal && !vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
                delta.y = 0;
            }
            content.anchoredPosition += delta * sensitivity;
        }
    }
}
