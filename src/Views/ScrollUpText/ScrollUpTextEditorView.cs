/*
 * Editor window for a scroll-up text element. Open takes the element data as its first option,
 * shows the window and fills the controls. Font, alignment, toggle, text and style events are
 * forwarded to the editor view model. The text is rendered through the rich text generator, and
 * the cached result is used both to parse edits and to place the caret every frame. Undo is
 * switched off while controls are filled and while a color is being picked.
 */
using TelneMex.Models.RichText;
using TelneMex.Models.ScrollUpText;
using TelneMex.UI.Common;
using TelneMex.Utils.WindowManager;
using TelneMex.ViewModels.RichText;
using TelneMex.ViewModels.ScrollUpText;
using JetBrains.Annotations;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.ScrollUpText
{
    public class ScrollUpTextEditorView : UiWindow, IScrollUpProcessor, IOpenable
    {
        [SerializeField] private ScrollUpTextEditorViewModel _editorViewModel;
        [SerializeField] private FontListDropdown _fontListDropdown;
        [SerializeField] private TextAlignmentSelector _alignmentSelector;
        [SerializeField] private Toggle _topOffsetToggle;
        [SerializeField] private Toggle _playToEndToggle;
        [SerializeField] private InputField _textInput;

        private IScrollUpTextElementData _currentData;
        private ScrollUpTextElementData _backUpTextElementData;
        private IRichTextGeneratorResult _cachedResult;

        private void LateUpdate()
        {
            // Runs after the frame's updates so the caret is placed against the cached rich text
            // result.
            RichTextHelper.CaretSupport.UpdateCaret(_textInput, _cachedResult);
        }

        public void SetData(IScrollUpTextElementData data)
        {
            _currentData = data;
            // Control values set below happen with undo off, and undo is turned back on at the
            // end.
            UndoController.Singleton.SetEnabled(false);
            _fontListDropdown.SetFont(data.FontName);
            _alignmentSelector.SetValue(data.Alignment);
            _topOffsetToggle.isOn = data.UseOffsetFromTop;
            _playToEndToggle.isOn = data.UseOffsetFromBottom;

            var text = _textInput.textComponent;
            text.font = FontManager.Singleton.GetFont(data.FontName);
            text.fontSize = data.FontSize;
            text.color = data.FontColor;
            text.fontStyle = data.Style;
            text.alignment = data.Alignment;
            // The cached result is kept so TextWasChanged can parse edits against it and
            // LateUpdate can place the caret.
            _cachedResult = RichTextHelper.Generator.GenerateText(data.StyledTextList);
            _textInput.text = _cachedResult.Text;

            UndoController.Singleton.SetEnabled(true);
        }

        public void Open(params object[] options)
        {
            // Without options, or when the first option is not element data, the window is not
            // shown.
            if (options.Length < 1)
            {
                return;
            }

            if (!(options[0] is IScrollUpTextElementData data))
            {
                return;
            }

            ShowWindow();
            gameObject.SetActive(true);
            SetData(data);
        }

        [UsedImplicitly]
        public void FontWasSelected(string fontName)
        {
            _editorViewModel.FontWasChanged(fontName);
        }

        [UsedImplicitly]
        public void AlignmentWasChanged(TextAnchor alignment)
        {
            _editorViewModel.AlignmentWasChanged(alignment);
        }

        [UsedImplicitly]
        public void TopOffsetToggleWasSwitched(bool value)
        {
            _editorViewModel.TopOffsetTriggerWasChanged(value);
        }

        [UsedImplicitly]
        public void PlayToEndToggleWasSwitched(bool value)
        {
            _editorViewModel.PlayToEndTriggerWasChanged(value);
        }

        [UsedImplicitly]
        public void TextWasChanged(string text)
        {
            var parser = RichTextHelper.Parser;
            // The raw field text is parsed against the cached generator result into styled runs
            // for the view model.
            _editorViewModel.TextWasChanged(parser.Parse(_cachedResult, text));
        }

        [UsedImplicitly]
        public void TextSizeWasChanged(int size)
        {
            // Copies the first styled run, changes only its size and sends it as a one-element
            // list. The color and style handlers below do the same for their property.
            var styledTextData = _currentData.StyledTextList.ToArray()[0] as RichTextData;
            RichTextData data = new RichTextData(styledTextData) {Size = size};
            _editorViewModel.TextWasChanged(new RichTextData[] {data});
        }

        [UsedImplicitly]
        public void TextColorWasChanged(Color color)
        {
            var styledTextData = _currentData.StyledTextList.ToArray()[0] as RichTextData;
            RichTextData data = new RichTextData(styledTextData) {TextColor = color};
            _editorViewModel.TextWasChanged(new RichTextData[] {data});
        }

        [UsedImplicitly]
        public void TextStyleWasChanged(FontStyle style)
        {
            var styledTextData = _currentData.StyledTextList.ToArray()[0] as RichTextData;
            RichTextData data = new RichTextData(styledTextData) {Style = style};
            _editorViewModel.TextWasChanged(new RichTextData[] {data});
        }

        [UsedImplicitly]
        public void ColorSelectionWasBegin()
        {
            UndoController.Singleton.SetEnabled(false);
            HotKeysManager.SetEnabled(false);
            // Keeps a copy of the current data before picking starts; it is handed to the view
            // model when picking ends.
            _backUpTextElementData = new ScrollUpTextElementData(_currentData as ScrollUpTextElementData);
        }

        [UsedImplicitly]
        public void ColorSelectionWasFinished()
        {
            UndoController.Singleton.SetEnabled(true);
            HotKeysManager.SetEnabled(true);
            // Undo and hotkeys come back on, and the snapshot taken when picking began is passed
            // on.
            _editorViewModel.ColorSelectionWasFinished(_backUpTextElementData);
        }

        [UsedImplicitly]
        public void Close()
        {
            // The view model is told about the close before the window is hidden and deactivated.
            _editorViewModel.ViewWasClosed();
            HideWindow();
            gameObject.SetActive(false);
        }

        [UsedImplicitly]
        public void Revert()
        {
            _editorViewModel.Revert();
        }
    }
}
