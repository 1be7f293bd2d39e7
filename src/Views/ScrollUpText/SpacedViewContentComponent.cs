using TelneMex.Models.ScrollUpText;
using TelneMex.Utils.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.ScrollUpText
{
	[RequireComponent(typeof(LayoutElement))]
    public abstract class SpacedViewContentComponent : ViewContentComponent
    {

        [SerializeField]
        private RectTransform _viewport;

        public LayoutElement LayoutComponent;

        protected void UpdateSize(IScrollUpTextElementData data, bool flag)
        {
            var height = _viewport.rect.height;
            if (data == null)
            {
                LayoutComponent.minHeight = height;
                return;
            }

            if (data.UseOffsetFromTop || data.UseOffsetFromBottom)
            {
                LayoutComponent.minHeight = flag ? height : -1;
					
                return;
            }


            {
                TextGenerationSettings generationSettings = GetTextGenerationSettings(data);
                string outputText = data.Text;

                var h = TextUtils.GetGenerator().GetPreferredHeight(outputText, generationSettings);
	            float result;
	            if (h >= height)
	            {
		            if (flag)
		            {
			            result = height;
		            }
		            else
		            {
			            result = -1;
		            }
	            }
	            else
	            {
		            result = height - h;
	            }

	            LayoutComponent.minHeight = result;
            }

        }
    }
}
