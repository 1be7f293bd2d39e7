/*
 * Keeps the frame's rectangle in _uvRect, in units of 0..1 relative to the parent, and UvRect
 * anchors the frame exactly to that area. Handle drags call Resize or Rotate. These change the
 * frame and then raise OnUpdateMask with the width, the height, the centre's offset from the
 * middle, and the rotation. Each drag is bracketed by the Begin and End events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TelneMex.EditingFrame
{
    /// <summary>
    /// The selection frame: it covers the selected element (a rectangle in its parent's 0..1 space) and
    /// its handles resize and rotate it, each change reported through OnUpdateMask. Setting UvRect only
    /// places the frame.
    /// </summary>
    public class TransformFrameControls : MonoBehaviour
    {
        /// <summary>
        /// When set, the height follows the width at the current ratio, so the vertical part of a
        /// drag is ignored.
        /// </summary>
        public bool isSaveAspectRatio;

        public OnUpdateMask OnUpdateMask = new OnUpdateMask();
        public UnityEvent OnBeginChangeSize = new UnityEvent();
        public UnityEvent OnEndChangeSize = new UnityEvent();
        public UnityEvent OnBeginRotate = new UnityEvent();
        public UnityEvent OnEndRotate = new UnityEvent();

        /// <summary>
        /// Starts as the whole parent area.
        /// </summary>
        private Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

        public bool IsActive
        {
            set => gameObject.SetActive(value);
        }

        public Rect UvRect
        {
            set
            {
                _uvRect = value;
                var rectTransform = (RectTransform) transform;
                rectTransform.anchorMin = value.min;
                rectTransform.anchorMax = value.max;
                // With a zero sizeDelta and position, the frame's edges sit exactly on its
                // anchors.
                rectTransform.sizeDelta = Vector2.zero;
                rectTransform.anchoredPosition = Vector2.zero;
            }
        }

        private void ReportChange()
        {
            // The centre is sent as an offset from the middle: for example, a rect spanning x
            // 0.5..1 has its centre at 0.75, which gives an offset of 0.25.
            OnUpdateMask.Invoke(_uvRect.width, _uvRect.height, _uvRect.center - new Vector2(0.5f, 0.5f), transform.localRotation);
        }

        public void ResetFrame()
        {
            // Only the stored rect and the rotation are reset here; the anchors stay where they
            // are until UvRect is set.
            _uvRect = new Rect(0f, 0f, 1f, 1f);
            transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// This assumes no rotation or scale. For example, with a parent rect min of (-500,-300)
        /// and size (1000,600), and an element at (0,0) with rect min (-100,-50) and size
        /// (200,100), the min is (400,250), giving a uv min of (0.4,0.417) and a size of
        /// (0.2,0.167).
        /// </summary>
        public static Rect GetUvRect(RectTransform element, RectTransform parent)
        {
            var parentRect = parent.rect;
            var min = (Vector2) element.localPosition + element.rect.min - parentRect.min;
            return new Rect(min / parentRect.size, element.rect.size / parentRect.size);
        }

        private void Resize(Vector2 delta)
        {
            var parentSize = ((RectTransform) transform.parent).rect.size;
            var size = _uvRect.size * parentSize;
            // The delta is doubled because the frame grows about its centre, so both opposite
            // edges move.
            var newSize = size + delta * 2f;
            if (isSaveAspectRatio)
                newSize.y = newSize.x * size.y / size.x;
            // MIN_EDGE_SIZE is in parent pixels and is applied after the aspect step, so the ratio
            // can break at the minimum size.
            newSize = new Vector2(Mathf.Max(newSize.x, TransformFrameController.MIN_EDGE_SIZE), Mathf.Max(newSize.y, TransformFrameController.MIN_EDGE_SIZE));
            // For example, with a parent of (1000,500), a centre of (0.5,0.5) and a new size of
            // (200,100), the uv size is (0.2,0.2) and the min is (0.4,0.4).
            UvRect = new Rect(_uvRect.center - newSize / parentSize / 2f, newSize / parentSize);
            ReportChange();
        }

        private void Rotate(PointerEventData eventData)
        {
            var center = (Vector2) transform.position;
            // The previous pointer position is the current position minus this frame's delta.
            var from = eventData.position - eventData.delta - center;
            var to = eventData.position - center;
            // For example, a move from (1,0) to (0,1) around the centre gives 90 degrees.
            var angle = (float) (Math.Atan2(to.y, to.x) - Math.Atan2(from.y, from.x)) * Mathf.Rad2Deg;
            transform.localEulerAngles = new Vector3(0f, 0f, transform.localEulerAngles.z + angle);
            ReportChange();
        }

        /// <summary>
        /// A resize or rotation handle of the frame.
        /// </summary>
        public class Handle : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
        {
            public bool IsRotation;

            /// <summary>
            /// Found again by walking up the parents on each use.
            /// </summary>
            private TransformFrameControls Controls => GetComponentInParent<TransformFrameControls>();

            public void OnBeginDrag(PointerEventData eventData)
            {
                (IsRotation ? Controls.OnBeginRotate : Controls.OnBeginChangeSize).Invoke();
            }

            public void OnDrag(PointerEventData eventData)
            {
                if (IsRotation)
                    Controls.Rotate(eventData);
                else
                    Controls.Resize(eventData.delta);
            }

            public void OnEndDrag(PointerEventData eventData)
            {
                (IsRotation ? Controls.OnEndRotate : Controls.OnEndChangeSize).Invoke();
            }
        }
    }
}
