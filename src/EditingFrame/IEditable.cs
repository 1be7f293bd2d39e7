using System;

namespace TelneMex.EditingFrame
{
    /// <summary>
    /// An element that opens its own editor; the callback receives what the editor needs.
    /// </summary>
    public interface IEditable
    {
        void SetEditAction(Action<object> callback);
    }
}
