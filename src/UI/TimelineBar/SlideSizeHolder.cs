/*
 * Resize handle for a slide bar cell that shows its cursor on hover. It keeps that cursor on exit
 * while a drag holds the press flag, and the base drag end restores the default.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelneMex.UI.TimelineBar
{
    public class SlideSizeHolder : SlideBaseHolder, IPointerEnterHandler, IPointerExitHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            Cursor.SetCursor(cursor, Vector2.zero, CursorMode.Auto);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isMouseDown)
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            if (!isMouseDown)
                return;
        }
    }
}
