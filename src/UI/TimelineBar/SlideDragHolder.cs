/*
 * Slide bar cell drag handle that relies on SlideBaseHolder's press flag, cursor swap and
 * horizontal delta tracking.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelneMex.UI.TimelineBar
{
    public class SlideDragHolder : SlideBaseHolder
    {
        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            if (!isMouseDown)
                return;
        }
    }
}
