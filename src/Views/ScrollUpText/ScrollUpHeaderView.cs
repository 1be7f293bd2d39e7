/*
 * Sizes the header spacing from the element data using its top-offset flag. Data set while
 * inactive is applied on the next enable.
 */
using TelneMex.Models.ScrollUpText;

namespace TelneMex.Views.ScrollUpText
{
    public class ScrollUpHeaderView : SpacedViewContentComponent
    {
        private IScrollUpTextElementData _data;

        private void OnEnable()
        {
            if (_data != null)
                UpdateSize(_data, _data.UseOffsetFromTop);
        }

        public override void SetData(IScrollUpTextElementData data)
        {
            _data = data;
            if (isActiveAndEnabled)
                UpdateSize(data, data.UseOffsetFromTop);
        }
    }
}
