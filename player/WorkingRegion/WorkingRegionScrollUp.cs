// The WorkingRegion scene's part for scroll-up text: view models, prefab, editor.
using TelneMex.DebugDetail;
using TelneMex.MVVM.Views;
using TelneMex.UI.Common;
using TelneMex.ViewModels.ScrollUpText;
using TelneMex.Views;
using TelneMex.Views.ScrollUpText;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>
    /// Builds the scroll-up text part. Its prefab goes under the base's Templates node, so
    /// WorkingRegionBase.Build must have run first.
    /// </summary>
    public static class WorkingRegionScrollUp
    {
        public static void Build(Transform root)
        {
            var viewModel = Add<ScrollUpTextViewModel>("ScrollUpTextViewModel", root);
            // The prefab is built under the Templates child found by name, which keeps it inactive
            // with the other templates.
            viewModel.Set("_prefab", Prefab(root.Find("Templates")));
            Add<Button>("AddScrollUpTextButton", viewModel.transform).onClick.Wire(viewModel, "AddScrollUpText");

            var editorViewModel = Add<ScrollUpTextEditorViewModel>("ScrollUpTextEditorViewModel", root);
            // The editor view starts inactive; its view model holds the view's GameObject rather
            // than the component.
            var view = Add<ScrollUpTextEditorView>("ScrollUpTextEditor", root, false);
            editorViewModel.Set("_editorView", view.gameObject);

            var fontList = Add<FontListDropdown>("FontListDropdown", view.transform);
            // A new event instance is created, pre-wired to the view's handler, and then stored in
            // the dropdown. The dropdown raises an event that already has its listener.
            fontList.Set("_dropdown", Add<Dropdown>("Dropdown", fontList.transform))
                .Set("_onFontSelectedEvent", Wired(new FontListDropdown.FontSelectedEvent(), view, "FontWasSelected"));
            var alignment = Add<TextAlignmentSelector>("TextAlignmentSelector", view.transform);
            // Alignment input takes two hops: each toggle calls the selector, and the selector's
            // own event then calls the view's AlignmentWasChanged.
            alignment.Set("_leftToggle", Toggle("Left", alignment.transform, alignment, "LeftTriggerWasChanged"))
                .Set("_middleToggle", Toggle("Middle", alignment.transform, alignment, "MiddleTriggerWasChanged"))
                .Set("_rightToggle", Toggle("Right", alignment.transform, alignment, "RightTriggerWasChanged"))
                .Set("_onValueChanged", Wired(new TextAlignmentSelector.TextAlignmentSelectedEvent(), view, "AlignmentWasChanged"));
            var textInput = Add<InputField>("TextInput", view.transform);
            // The view receives the text only when editing ends, not on each keystroke.
            textInput.onEndEdit.Wire(view, "TextWasChanged");
            var size = Add<FontSizeDropdown>("FontSizeDropdown", view.transform);
            size.Set("_dropdown", Add<Dropdown>("Dropdown", size.transform))
                .Set("_onSizeWasSelectedEvent", Wired(new FontSizeDropdown.SizeSelectedEvent(), view, "TextSizeWasChanged"));
            var color = Add<ColorSelectionButton>("ColorSelectionButton", view.transform);
            // The preview Image and the Button added below both sit on the color button's own
            // GameObject. Its three events report the color change and the opening and closing of
            // the picker to the view.
            color.Set("_previewImage", color.gameObject.AddComponent<Image>())
                .Set("_onColorChangedCallback", Wired(new ColorSelectionButton.ChangedColorEvent(), view, "TextColorWasChanged"))
                .Set("_onOpenColorPicker", Wired(new ColorSelectionButton.OpenWindowEvent(), view, "ColorSelectionWasBegin"))
                .Set("_onExitCallback", Wired(new ColorSelectionButton.CloseWindowEvent(), view, "ColorSelectionWasFinished"));
            color.gameObject.AddComponent<Button>().onClick.Wire(color, "OnOpenColorPickerClick");
            var style = Add<TextStyleSelector>("TextStyleSelector", view.transform);
            style.Set("_boldStyleToggle", Toggle("Bold", style.transform, style, "BoldTriggerWasChanged"))
                .Set("_italicStyleToggle", Toggle("Italic", style.transform, style, "ItalicTriggerWasChanged"))
                .Set("_onValueChanged", Wired(new TextStyleSelector.FontStyleSelectedEvent(), view, "TextStyleWasChanged"));
            // The top-offset and play-to-end toggles are created inline and wired straight to the
            // view.
            view.Set("_editorViewModel", editorViewModel).Set("_fontListDropdown", fontList).Set("_alignmentSelector", alignment)
                .Set("_topOffsetToggle", Toggle("TopOffsetToggle", view.transform, view, "TopOffsetToggleWasSwitched"))
                .Set("_playToEndToggle", Toggle("PlayToEndToggle", view.transform, view, "PlayToEndToggleWasSwitched"))
                .Set("_textInput", textInput);
            Add<Button>("Revert", view.transform).onClick.Wire(view, "Revert");
            Add<Button>("Close", view.transform).onClick.Wire(view, "Close");

            var debug = Add<TestControlsScrollUpText>("TestControlsScrollUpText", root);
            // TextField is assigned directly instead of through Set, so it must be an accessible
            // member of the test controls.
            debug.TextField = Add<InputField>("TextField", debug.transform);
        }

        private static GameObject Prefab(Transform templates)
        {
            // The element is created at 1000x600 under the templates parent.
            var element = Add<ScrollUpTextElementView>("ScrollUpTextPrefab", templates);
            ((RectTransform) element.transform).sizeDelta = new Vector2(1000, 600);
            // The ScrollRect is fetched, not added, so it must already be on the object when the
            // element is added. Otherwise the viewport assignment below throws.
            var scrollRect = element.GetComponent<ScrollRect>();
            var viewport = Stretch(Node("Viewport", element.transform).transform);
            var content = (RectTransform) Node("Content", viewport).transform;
            // The content spans the full width along the top edge, with a top-centre pivot and a
            // height of 1800. That is three times the 600 viewport, so at the top scroll position
            // 1200 px of content lie below the visible area.
            content.anchorMin = new Vector2(0, 1);
            content.anchorMax = Vector2.one;
            content.pivot = new Vector2(0.5f, 1);
            content.sizeDelta = new Vector2(0, 1800);
            scrollRect.viewport = viewport;
            scrollRect.content = content;
            element.Set("_scrollRect", scrollRect);

            var header = Add<ScrollUpHeaderView>("Header", content);
            var container = Add<ScrollUpTextContainerView>("TextContainer", content);
            var footer = Add<ScrollUpFooterView>("Footer", content);
            // Header and footer share the SpacedViewContentComponent base. Each gets its existing
            // LayoutElement, fetched rather than added, and the viewport.
            foreach (var spacer in new SpacedViewContentComponent[] { header, footer })
            {
                spacer.LayoutComponent = spacer.GetComponent<LayoutElement>();
                spacer.Set("_viewport", viewport);
            }
            foreach (var part in new ViewContentComponent[] { header, container, footer })
                part.TransformComponent = Stretch(part.transform);
            // The text template starts inactive and gets a LayoutElement before the container
            // stores it.
            var template = Add<Text>("TextTemplate", container.transform, false);
            template.gameObject.AddComponent<LayoutElement>();
            container.Set("_template", template.gameObject);
            return element.gameObject;
        }

        /// <summary>
        /// Creates a toggle and wires its value change to the method named on the target. Calls in
        /// this class resolve to this helper.
        /// </summary>
        private static Toggle Toggle(string name, Transform parent, Object target, string method)
        {
            var toggle = Add<Toggle>(name, parent);
            toggle.onValueChanged.Wire(target, method);
            return toggle;
        }

        /// <summary>
        /// Wires a listener onto an event and returns the same instance, so a pre-wired event can
        /// be passed inline to Set.
        /// </summary>
        private static T Wired<T>(T unityEvent, Object target, string method) where T : UnityEventBase
        {
            unityEvent.Wire(target, method);
            return unityEvent;
        }

        /// <summary>
        /// Works like WorkingRegionBase's Stretched but takes an existing transform. The cast
        /// requires that transform to be a RectTransform.
        /// </summary>
        private static RectTransform Stretch(Transform transform)
        {
            var rectTransform = (RectTransform) transform;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
            return rectTransform;
        }
    }
}
