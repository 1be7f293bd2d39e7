/*
 * Event-system handler contract that receives a double click with its pointer data.
 */
using UnityEngine.EventSystems;

namespace TelneMex.EditingFrame
{
    public interface IDoubleClickHandler : IEventSystemHandler
    {
        void OnDoubleClick(PointerEventData eventData);
    }
}
