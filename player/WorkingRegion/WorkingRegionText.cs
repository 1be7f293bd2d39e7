// The WorkingRegion scene's part for text: ElementsPanel, TextSettingsPanel, text prefab, EditSlidesPanel, effects, colour picker, SnapshotController.
using TelneMex.Animations;
using TelneMex.EditSlidesPanel;
using TelneMex.SlideElements;
using TelneMex.TextPanel;
using TelneMex.UI;
using TelneMex.UI.ColorPicker;
using TelneMex.UI.Slides;
using TextFx;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Player
{
    /// <summary>
    /// Builds the text-editing parts of the scene under root and wires their UI events to handler
    /// methods by name. The names passed to Set match serialized fields of the receiving
    /// components, as SnapshotController's fields show. Build needs a SlidesManager to exist under
    /// root already, because the last step looks it up to hand over the text prefab.
    /// </summary>
    public static class WorkingRegionText
    {
        public static void Build(Transform root)
        {
            // Before EditSlidesPanel: its Awake reads the transitions.
            var snapshot = SceneKit.Add<SnapshotController>("SnapshotController", root);
            // The third argument false creates the node inactive, so the transition view starts
            // hidden until SetVisible(true) is called. The From and To images sit inside it, and
            // the Animation goes on the controller's own object.
            var view = SceneKit.Node("View", snapshot.transform, false);
            snapshot.Set("_view", view)
                .Set("_fromImage", SceneKit.Add<RawImage>("From", view.transform))
                .Set("_toImage", SceneKit.Add<RawImage>("To", view.transform))
                .Set("_animation", snapshot.gameObject.AddComponent<Animation>());

            // The colour picker's Window starts inactive. Finishing an edit in the hex field calls
            // OnHexEntered, and CloseButton calls Close.
            var picker = SceneKit.Add<ColorPickerHandler>("ColorPicker", root);
            var window = SceneKit.Node("Window", picker.transform, false);
            var hex = SceneKit.Add<InputField>("HexField", window.transform);
            hex.onEndEdit.Wire(picker, nameof(ColorPickerHandler.OnHexEntered));
            picker.Set("_window", window).Set("_hexField", hex).Set("_preview", SceneKit.Add<Image>("Preview", window.transform));
            Button("CloseButton", window.transform, picker, nameof(ColorPickerHandler.Close));

            // TextSettings is a child of ElementsPanel and is handed to it as _textSettings. The
            // undo and redo buttons further down also call handlers on this ElementsPanel.
            var elements = SceneKit.Add<ElementsPanel>("ElementsPanel", root);
            var settings = SceneKit.Add<TextSettingsPanel>("TextSettings", elements.transform);
            elements.Set("_textSettings", settings);

            // The font dropdown is a SearchDropDownBox. GetComponent expects a PatternInput on the
            // same object. A new PatternInputWasChanged event is created, wired to the dropdown's
            // OnPatternChanged and stored as the input's _onChanged, so pattern changes reach the
            // dropdown.
            var fonts = Dropdown<SearchDropDownBox>("FontDropdown", settings.transform, settings, nameof(TextSettingsPanel.SelectFont));
            var pattern = fonts.GetComponent<PatternInput>();
            var patternChanged = new PatternInput.PatternInputWasChanged();
            patternChanged.Wire(fonts, nameof(SearchDropDownBox.OnPatternChanged));
            pattern.Set("_onChanged", patternChanged);
            var color = SceneKit.Add<ColorPickerButton>("ColorButton", settings.transform);
            color.Set("_previewImage", SceneKit.Add<Image>("Swatch", color.transform));
            // The Button is added to the ColorButton object itself, so a click anywhere on the
            // swatch button calls OnOpenColorPickerClick.
            Button(color.gameObject, color, nameof(ColorPickerButton.OnOpenColorPickerClick));
            // The alignment group keeps allowSwitchOff at its default, and Middle is created on.
            // The markers group allows switching off, so neither Points nor Numbers has to be on.
            var alignment = SceneKit.Add<ToggleGroup>("Alignment", settings.transform);
            var markers = SceneKit.Add<ToggleGroup>("Markers", settings.transform);
            markers.allowSwitchOff = true;
            // Bold and Italic have no group and share the handler SelectFontStyle. Points and
            // Numbers share SelectNumberedTextStyle, so each handler serves more than one toggle.
            settings.Set("_fontsDropdown", fonts)
                .Set("_fontsSizeDropdown", Dropdown<Dropdown>("SizeDropdown", settings.transform, settings, nameof(TextSettingsPanel.SelectFontSize)))
                .Set("_boldStyle", Toggle("Bold", settings.transform, settings, nameof(TextSettingsPanel.SelectFontStyle)))
                .Set("_italicStyle", Toggle("Italic", settings.transform, settings, nameof(TextSettingsPanel.SelectFontStyle)))
                .Set("_leftAlignment", Toggle("Left", alignment.transform, settings, nameof(TextSettingsPanel.SelectTextAlignment), alignment))
                .Set("_middleAlignment", Toggle("Middle", alignment.transform, settings, nameof(TextSettingsPanel.SelectTextAlignment), alignment, true))
                .Set("_rightAlignment", Toggle("Right", alignment.transform, settings, nameof(TextSettingsPanel.SelectTextAlignment), alignment))
                .Set("_markerListStyle", Toggle("Points", markers.transform, settings, nameof(TextSettingsPanel.SelectNumberedTextStyle), markers))
                .Set("_numberListStyle", Toggle("Numbers", markers.transform, settings, nameof(TextSettingsPanel.SelectNumberedTextStyle), markers))
                .Set("_colorController", color);

            var editSlides = SceneKit.Add<EditSlidesPanel.EditSlidesPanel>("EditSlidesPanel", root);
            // Picking a transition in this dropdown calls EditSlidesPanel.SelectSlideAnimation.
            var transitions = Dropdown<Dropdown>("TransitionDropdown", editSlides.transform, editSlides, nameof(EditSlidesPanel.EditSlidesPanel.SelectSlideAnimation));
            editSlides.Set("_bulkActionToggle", SceneKit.Add<Toggle>("BulkToggle", editSlides.transform)).Set("_slideAnimations", transitions);

            var effects = SceneKit.Add<TextEffectViewController>("TextEffect", editSlides.transform);
            // Passing a null target and method makes the Dropdown helper skip wiring, so the
            // effects dropdown has no onValueChanged listener from here.
            effects.Set("_effectsDropdown", Dropdown<Dropdown>("EffectDropdown", effects.transform, null, null))
                .Set("_effectsView", SceneKit.Add<Button>("ViewButton", effects.transform));

            var undoRedo = SceneKit.Add<UndoRedoPanel>("UndoRedoPanel", editSlides.transform);
            // The buttons belong to UndoRedoPanel, whose field names have no underscore, but their
            // clicks run ElementsPanel.UndoHandler and ElementsPanel.RedoHandler.
            undoRedo.Set("undoButton", Button("UndoButton", undoRedo.transform, elements, nameof(ElementsPanel.UndoHandler)))
                .Set("redoButton", Button("RedoButton", undoRedo.transform, elements, nameof(ElementsPanel.RedoHandler)));

            // An existing Tools node is reused, so other parts can place their tool buttons in the
            // same container. A new one is made only when Find returns null.
            var tools = root.Find("Tools") ?? SceneKit.Node("Tools", root).transform;
            var addText = Button("AddTextButton", tools, elements, nameof(ElementsPanel.AddText));
            addText.gameObject.AddComponent<ToolButtonController>().Set("_toolButton", addText);

            // The text prefab: the InputField's label is the TextFx text; the field is scaled against the font scale.
            var prefabs = root.Find("Prefabs") ?? SceneKit.Node("Prefabs", root, false).transform;
            // The text prefab is 600 by 120 and sits under the Prefabs node, which is created
            // inactive.
            var text = SceneKit.Add<TextElementController>("TextPrefab", prefabs);
            ((RectTransform) text.transform).sizeDelta = new Vector2(600, 120);
            var input = SceneKit.Add<InputField>("InputField", text.transform);
            var rect = (RectTransform) input.transform;
            // With anchors from zero to one and a zero sizeDelta, the input field exactly fills
            // the prefab's 600 by 120 rect and follows any resize of it.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            var label = SceneKit.Add<TextFxUGUI>("Text", input.transform);
            // MultiLineNewline makes Enter insert a line break instead of ending the edit, so
            // onEndEdit fires only when focus leaves the field.
            input.lineType = InputField.LineType.MultiLineNewline;
            // InputField.textComponent is a Text, so this assignment only compiles because
            // TextFxUGUI is a Text. The field then renders its content through the TextFx label.
            input.textComponent = label;
            input.onValueChanged.Wire(text, nameof(TextElementController.OnTextValueChanged));
            input.onEndEdit.Wire(text, nameof(TextElementController.OnEndEditTextEvent));
            // _scaleHandler receives the input field's RectTransform, not the prefab's own
            // transform.
            text.Set("_inputField", input).Set("_textField", label).Set("_scaleHandler", rect);
            // SlidesManager receives the prefab's GameObject as _textPrefab.
            SceneKit.Find<SlidesManager>(root).Set("_textPrefab", text.gameObject);
        }

        /// <summary>
        /// Creates a node with the given name, then adds and wires the Button through the overload
        /// below.
        /// </summary>
        internal static Button Button(string name, Transform parent, Object target, string method) =>
            Button(SceneKit.Node(name, parent), target, method);

        /// <summary>
        /// Adds a Button to an object that already exists and wires its onClick to the named method
        /// on target.
        /// </summary>
        internal static Button Button(GameObject go, Object target, string method)
        {
            var button = go.AddComponent<Button>();
            button.onClick.Wire(target, method);
            return button;
        }

        /// <summary>
        /// The starting state is set with SetIsOnWithoutNotify, and the toggle is joined to the
        /// group before any listener is wired. If method is null, onValueChanged is left unwired.
        /// </summary>
        internal static Toggle Toggle(string name, Transform parent, Object target, string method, ToggleGroup group = null, bool isOn = false)
        {
            var toggle = SceneKit.Add<Toggle>(name, parent);
            toggle.SetIsOnWithoutNotify(isOn);
            toggle.group = group;
            if (method != null) toggle.onValueChanged.Wire(target, method);
            return toggle;
        }

        /// <summary>A dropdown with its caption and its (inactive) list template.</summary>
        internal static T Dropdown<T>(string name, Transform parent, Object target, string method) where T : Dropdown
        {
            // Sets captionText to a child Text. The template is an inactive child, cast to
            // RectTransform because Dropdown.template needs one. A null method leaves
            // onValueChanged unwired.
            var dropdown = SceneKit.Add<T>(name, parent);
            dropdown.captionText = SceneKit.Add<Text>("Label", dropdown.transform);
            dropdown.template = (RectTransform) SceneKit.Node("Template", dropdown.transform, false).transform;
            if (method != null) dropdown.onValueChanged.Wire(target, method);
            return dropdown;
        }
    }
}
