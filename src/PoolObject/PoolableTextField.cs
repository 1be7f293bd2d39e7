/*
 * Applies a full set of text-generation settings, layout and text to a pooled UI Text so the
 * object can be reused for a different label.
 */
using TelneMex.EditingFrame;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.PoolObject
{
    [RequireComponent(typeof(Text))]
    public class PoolableTextField : UiPoolObject
    {
        private Text _textComponent;
        
        /// <summary>
        /// The Text component is cached here, and the RectTransform by base.Awake, so Initialize
        /// can only run after Awake.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _textComponent = GetComponent<Text>();
        }

        /// <summary>
        /// Every text property is overwritten, so nothing left from a previous use carries over.
        /// </summary>
        public void Initialize(TextGenerationSettings settings, [NotNull] TransformData transformData, [NotNull] string text)
        {
            _textComponent.alignByGeometry = settings.alignByGeometry;
            _textComponent.color = settings.color;
            _textComponent.font = settings.font;
            _textComponent.fontSize = settings.fontSize;
            _textComponent.fontStyle = settings.fontStyle;
            _textComponent.horizontalOverflow = settings.horizontalOverflow;
            _textComponent.lineSpacing = settings.lineSpacing;
            _textComponent.resizeTextForBestFit = settings.resizeTextForBestFit;
            _textComponent.resizeTextMaxSize = settings.resizeTextMaxSize;
            _textComponent.resizeTextMinSize = settings.resizeTextMinSize;
            _textComponent.supportRichText = settings.richText;
            _textComponent.alignment = settings.textAnchor;
            _textComponent.verticalOverflow = settings.verticalOverflow;
            
            UiTransform.pivot = settings.pivot;
            UiTransform.localScale = UnityEngine.Vector3.one * settings.scaleFactor;
            // Anchors are set before the sizes because SetSizeWithCurrentAnchors measures size
            // against the current anchors; in the other order the sizes would use the old anchors.
            UiTransform.anchorMin = transformData.MinAnchor;
            UiTransform.anchorMax = transformData.MaxAnchor;
            UiTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, transformData.Width);
            UiTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, transformData.Height);

            // Only the Z angle is replaced; the X and Y angles the object already had are kept.
            var tmpRotation = UiTransform.localRotation;
            var tmpEulerAngles = tmpRotation.eulerAngles;
            tmpEulerAngles.z = transformData.RotationAngleZ;
            tmpRotation.eulerAngles = tmpEulerAngles;
            UiTransform.localRotation = tmpRotation;

            // Position is set last, after the pivot, anchors and size it depends on.
            UiTransform.localPosition = transformData.RectPosition;
            
            _textComponent.text = text;
        }
    }
}
