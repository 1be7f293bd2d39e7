/*
 * Rebuilds the visible text of a scroll-up element. It destroys every child except the template,
 * then clones the template with the data's font, size, style, color and alignment. The clone's
 * minimum layout height is set to the generator's preferred height for the text. Data set while
 * the object is inactive is applied on the next enable.
 */
using TelneMex.Models.ScrollUpText;
using TelneMex.Utils.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.ScrollUpText
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollUpTextContainerView : ViewContentComponent
    {
        [SerializeField] private GameObject _template;

        private IScrollUpTextElementData _data;

        private void OnEnable()
        {
            if (_data != null)
                ApplyData();
        }

        public override void SetData(IScrollUpTextElementData data)
        {
            _data = data;
            if (isActiveAndEnabled)
                ApplyData();
        }

        private void ApplyData()
        {
            var generationSettings = GetTextGenerationSettings(_data);
            var text = _data.Text;
            // The height is measured from the data's generation settings before the clone exists,
            // then applied as the clone's minimum height.
            var preferredHeight = TextUtils.GetGenerator().GetPreferredHeight(text, generationSettings);

            RemoveTextFields();
            var textComponent = AddText(text, _data);
            var layoutElement = textComponent.GetComponent<LayoutElement>();
            layoutElement.minHeight = preferredHeight;
        }

        private void RemoveTextFields()
        {
            // Children are walked from last to first, and the template is skipped because each
            // rebuild clones it.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i);
                if (child.gameObject == _template)
                    continue;

                Destroy(child.gameObject);
            }
        }

        private Text AddText(string text, IScrollUpTextElementData data)
        {
            // The clone is activated only after all text properties are set, since the template
            // itself may be inactive.
            var instance = Instantiate(_template, transform, false);
            var textComponent = instance.GetComponent<Text>();
            textComponent.alignment = data.Alignment;
            textComponent.font = FontManager.Singleton.GetFont(data.FontName);
            textComponent.text = text;
            textComponent.fontSize = data.FontSize;
            textComponent.fontStyle = data.Style;
            textComponent.color = data.FontColor;
            instance.SetActive(true);
            return textComponent;
        }
    }
}
