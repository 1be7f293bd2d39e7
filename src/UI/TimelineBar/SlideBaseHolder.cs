/*
 * Base drag handle for a slide bar cell. Beginning a drag sets the press flag, activates the
 * object and shows the serialized cursor. Each drag event stores only that event's horizontal
 * delta, in canvas units. Ending the drag clears the flag and restores the default cursor. Start
 * finds the canvas by tag, and OnDrag needs it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelneMex.UI.TimelineBar
{
    public class SlideBaseHolder : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        protected Canvas canvas;
        [SerializeField]
        protected Texture2D cursor;

        protected bool isMouseDown;
        protected float lastDragOffsetX;

        protected SlideBarViewCell SlideBarViewCell;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            isMouseDown = true;
            
            gameObject.SetActive(true);
            Cursor.SetCursor(cursor, Vector2.zero, CursorMode.Auto);

            lastDragOffsetX = 0;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // The flag makes drag events that did not begin on this handle do nothing.
            if (!isMouseDown)
                return;

            lastDragOffsetX = eventData.delta.x / canvas.scaleFactor;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (!isMouseDown)
                return;

            isMouseDown = false;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        protected void Start()
        {
            canvas = GameObject.FindGameObjectWithTag("WorkingRegionCanvas")
                           .GetComponent<Canvas>();

            SlideBarViewCell = transform.parent.gameObject
                    .GetComponent<SlideBarViewCell>();
        }
    }
}
