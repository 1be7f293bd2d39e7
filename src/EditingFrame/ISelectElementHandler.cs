/*
 * Event-system handler contract that is called with pointer data when an element is selected.
 */
using UnityEngine.EventSystems;

namespace TelneMex.EditingFrame
{
    public interface ISelectElementHandler : IEventSystemHandler
    {
        void OnSelectElement(PointerEventData eventData);
    }
}
