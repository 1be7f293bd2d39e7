/*
 * Base for scroll-up content pieces that act as spacers. Each one sets a LayoutElement's minimum
 * height from the viewport height and from the laid-out height of the text, measured with the
 * settings built by GetTextGenerationSettings.
 */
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

        /// <summary>
        /// useOffset chooses between a full-viewport spacer and an unset minimum (-1, which a
        /// LayoutElement ignores) when the text fills the view or offsets are enabled.
        /// </summary>
        protected void UpdateSize(IScrollUpTextElementData data, bool useOffset)
        {
            var height = _viewport.rect.height;
            // With no data, the spacer is as tall as the viewport.
            if (data == null)
            {
                LayoutComponent.minHeight = height;
                return;
            }

            if (data.UseOffsetFromTop || data.UseOffsetFromBottom)
            {
                LayoutComponent.minHeight = useOffset ? height : -1;
					
                return;
            }


            {
                TextGenerationSettings generationSettings = GetTextGenerationSettings(data);
                string outputText = data.Text;

                var preferredHeight = TextUtils.GetGenerator().GetPreferredHeight(outputText, generationSettings);
	            float result;
	            // For example, a 500 high viewport and 320 high text give a 180 spacer, so text
	            // plus spacer fill the view; 600 high text gives 500 or -1 depending on useOffset.
	            if (preferredHeight >= height)
	            {
		            if (useOffset)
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
		            result = height - preferredHeight;
	            }

	            LayoutComponent.minHeight = result;
            }

        }
    }
}
