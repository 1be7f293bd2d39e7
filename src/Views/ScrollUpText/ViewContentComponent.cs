/*
 * Abstract base for components inside a scroll-up text element. Each receives the element's model
 * through SetData. It can also build TextGenerationSettings that match the model's font, size,
 * style, colour and alignment, for measuring how the text lays out.
 */
using TelneMex.Models.ScrollUpText;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.ScrollUpText
{
    [RequireComponent(typeof (RectTransform))]
    public abstract class ViewContentComponent : MonoBehaviour, IScrollUpProcessor
    {
	    public RectTransform TransformComponent;

        public abstract void SetData(IScrollUpTextElementData data);

        /// <summary>
        /// Added to the generation extents so neither component of the size is exactly zero.
        /// </summary>
        public readonly Vector2 VectorEpsilon = new Vector2(0.0001f, 0.0001f);
		
        protected TextGenerationSettings GetTextGenerationSettings(IScrollUpTextElementData data)
        {
            var parentCanvases = GetComponentsInParent<Canvas>();
            // Requires a Canvas on this object or a parent; the first entry returned is the
            // nearest one.
            var parentCanvas = parentCanvases[0];

            // Width is the rect width times the canvas scale factor with zero height, and text
            // wraps horizontally, so only the line width limits the layout.
            return new TextGenerationSettings
            {
                textAnchor = data.Alignment,
                color = data.FontColor,
                generationExtents = Vector2.right * TransformComponent.rect.width * parentCanvas.scaleFactor + VectorEpsilon,
                font = FontManager.Singleton.GetFont(data.FontName),
                pivot = Vector2.up,
                richText = true,
                fontSize = data.FontSize,
                lineSpacing = 1,
                fontStyle = data.Style,
                resizeTextForBestFit = false,
                resizeTextMinSize = 0,
                resizeTextMaxSize = 0,
                updateBounds = false,
                horizontalOverflow = HorizontalWrapMode.Wrap,
                verticalOverflow = VerticalWrapMode.Truncate,
                generateOutOfBounds = true,
                scaleFactor = 1f,

            };
        }
    }
}
