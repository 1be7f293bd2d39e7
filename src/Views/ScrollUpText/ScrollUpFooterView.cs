/*
 * Sizes the footer spacing from the element data using its bottom-offset flag. Data set while
 * inactive is applied on the next enable.
 */
using TelneMex.Models.ScrollUpText;

namespace TelneMex.Views.ScrollUpText
{
    public class ScrollUpFooterView : SpacedViewContentComponent
    {
        private IScrollUpTextElementData _data;

        private void OnEnable()
        {
            if (_data != null)
                UpdateSize(_data, _data.UseOffsetFromBottom);
        }

        public override void SetData(IScrollUpTextElementData data)
        {
            _data = data;
            if (isActiveAndEnabled)
                UpdateSize(data, data.UseOffsetFromBottom);
        }
    }
}
