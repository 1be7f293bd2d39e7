/*
 * A base behaviour for slide elements: a click makes the element SlidesManager's selection, a drag
 * moves it by the pointer delta, and resizing and rotation are each bracketed by a Begin call and
 * an End call. Each gesture takes a TransformData snapshot when it starts. When it ends, it gives
 * UndoController a pair of actions that reapply the before or after snapshot through ApplyData,
 * which also raises the move, resize and rotate events. SyncTransformationFrame keeps
 * TransformFrameController's frame on the element, but only while the element is selected.
 */
using TelneMex.UI.Slides;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TelneMex.EditingFrame
{
    /// <summary>
    /// An object on a slide that can be selected, moved, resized and rotated. A click selects it (a
    /// double click also reaches IDoubleClickHandler); each drag, resize and rotation is one undo step.
    /// </summary>
    public abstract class SelectableObject : MonoBehaviour, ISelectElementHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Carries the new local position after each drag step and after each ApplyData.
        /// </summary>
        public readonly UnityEvent<Vector3> MoveToEvent = new UnityEvent<Vector3>();
        public readonly UnityEvent<Vector3> AlignmentSelectableObjectEvent = new UnityEvent<Vector3>();
        public readonly UnityEvent<float> RotateEvent = new UnityEvent<float>();
        /// <summary>
        /// The arguments are the min anchor, the max anchor, the size and the local position.
        /// </summary>
        public readonly UnityEvent<Vector2, Vector2, Vector2, Vector3> ResizeEvent = new UnityEvent<Vector2, Vector2, Vector2, Vector3>();

        /// <summary>
        /// Null when no gesture is open; RecordChange relies on this to skip an End call that had
        /// no matching Begin.
        /// </summary>
        private TransformData _transformBeforeChange;

        /// <summary>
        /// Each read builds a new snapshot, so the value does not follow later moves.
        /// </summary>
        public TransformData TransformData => new TransformData((RectTransform) transform);

        public virtual void OnSelectElement(PointerEventData eventData)
        {
            SlidesManager.Instance.SelectedObject = this;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Selection goes through the event system, so every ISelectElementHandler on this
            // GameObject is told, not only this component.
            ExecuteEvents.Execute<ISelectElementHandler>(gameObject, eventData, (handler, data) => handler.OnSelectElement((PointerEventData) data));
            // A third quick click has a clickCount of 3, so it does not raise a second double
            // click.
            if (eventData.clickCount == 2)
            {
                ExecuteEvents.Execute<IDoubleClickHandler>(gameObject, eventData, (handler, data) => handler.OnDoubleClick((PointerEventData) data));
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // The state before the move is captured here so the drag can become one undo step.
            _transformBeforeChange = new TransformData((RectTransform) transform);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // The pointer delta is in screen pixels and is added to the local position unchanged.
            transform.localPosition += (Vector3) eventData.delta;
            MoveToEvent.Invoke(transform.localPosition);
            SyncTransformationFrame();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            RecordChange();
        }

        public virtual void OnLostFocus()
        {
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Places the object as the data says and tells the listeners.
        /// </summary>
        public virtual void ApplyData(TransformData data)
        {
            var rectTransform = (RectTransform) transform;
            rectTransform.anchorMin = data.MinAnchor;
            rectTransform.anchorMax = data.MaxAnchor;
            // The size is set after the anchors because SetSizeWithCurrentAnchors measures against
            // the anchors that were just assigned.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, data.Width);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, data.Height);
            var angles = rectTransform.localEulerAngles;
            angles.z = data.RotationAngleZ;
            rectTransform.localEulerAngles = angles;
            // The position is set last so the anchor changes above do not leave the element
            // displaced.
            rectTransform.localPosition = data.RectPosition;

            ResizeEvent.Invoke(data.MinAnchor, data.MaxAnchor, new Vector2(data.Width, data.Height), rectTransform.localPosition);
            RotateEvent.Invoke(data.RotationAngleZ);
            MoveToEvent.Invoke(rectTransform.localPosition);
        }

        public void BeginChangeSize()
        {
            _transformBeforeChange = new TransformData(TransformData);
        }

        public void EndChangeSize()
        {
            RecordChange();
        }

        public void BeginRotate()
        {
            _transformBeforeChange = new TransformData(TransformData);
        }

        public void EndRotate()
        {
            RecordChange();
        }

        protected void SyncTransformationFrame()
        {
            var frame = TransformFrameController.Instance;
            if (frame != null && SlidesManager.Instance.SelectedObject == this)
            {
                frame.SyncFrameWithSelectedObject(gameObject);
            }
        }

        private void RecordChange()
        {
            var before = _transformBeforeChange;
            var after = new TransformData(TransformData);
            // An End call without a Begin call, or a second End call, records nothing.
            if (before == null)
            {
                return;
            }
            // Clearing the snapshot here is what makes a repeated End call do nothing.
            _transformBeforeChange = null;
            // The lambdas capture separate snapshots, so later edits cannot change what this undo
            // step restores.
            UndoController.Singleton.Add(() => Restore(before), () => Restore(after));
        }

        private void Restore(TransformData data)
        {
            ApplyData(data);
            // ApplyData does not move the frame itself, so Restore syncs it to make the frame
            // follow undo and redo.
            SyncTransformationFrame();
        }
    }
}
