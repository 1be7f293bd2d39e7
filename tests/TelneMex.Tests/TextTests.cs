/*
 * Tests the slide editor's text features by driving the live UI under the scene's Canvas and then
 * checking the element data, the rendered text field and the undo history. Each test calls Open
 * for a fresh presentation before AddText, because AddText reads the new element back from the
 * manager's selection. Controls are reached by hierarchy path through At. Tests share the
 * SlidesManager, UndoController and Configuration singletons, so the tests that turn on bulk mode
 * or change the font scale put them back before finishing. Mark places a marker step on the undo
 * stack, and a later Undo that reaches it proves no other step was recorded after it.
 */
using System;
using System.Linq;
using TelneMex.Animations;
using TelneMex.Core.Data;
using TelneMex.MVVM.Views;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.SlideElements.Datas;
using TelneMex.TextPanel;
using TelneMex.UI;
using TelneMex.UI.ColorPicker;
using TelneMex.UI.Common;
using TelneMex.UI.Slides;
using TelneMex.Views;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace TelneMex.Tests
{
    public class TextTests
    {
        /// <summary>
        /// Prefix for paths under the text settings panel; TrimEnd('/') turns it into the panel's
        /// own path.
        /// </summary>
        private const string Settings = "ElementsPanel/TextSettings/";

        private static SlidesManager Manager => SlidesManager.Instance;

        /// <summary>
        /// Transform.Find takes a slash-separated path relative to the Canvas and returns null when
        /// nothing matches, so a wrong path fails here with a NullReferenceException.
        /// </summary>
        private static T At<T>(string path) => Object.FindObjectOfType<Canvas>().transform.Find(path).GetComponent<T>();

        /// <summary>
        /// Undoes through the elements panel's handler, the same path the panel's undo control
        /// uses, rather than calling the undo controller directly.
        /// </summary>
        private static void Undo() => At<ElementsPanel>("ElementsPanel").UndoHandler();

        /// <summary>A fresh project in the editor (bulk mode off: it is kept in the main storage).</summary>
        internal static Presentation Open()
        {
            // Removing the stored status makes the new editor start with bulk mode off, whatever
            // an earlier test left behind.
            Configuration.MainStorage.Remove<BulkStatus>();
            return SlideEditorTests.OpenNew();
        }

        private static TextElementController AddText()
        {
            // The cast relies on AddText selecting the element it creates, which the first test
            // checks.
            At<ElementsPanel>("ElementsPanel").AddText();
            return (TextElementController) Manager.SelectedObject;
        }

        private static TextElementData Data(TextElementController text) => (TextElementData) text.Data;

        private static void Pick(string path, string option)
        {
            var dropdown = At<Dropdown>(path);
            // If no option matches, FindIndex gives -1, and Dropdown clamps that to the first
            // option. Picking the option that is already current raises no change event.
            dropdown.value = dropdown.options.FindIndex(item => item.text == option);
        }

        internal static void Type(InputField field, string text)
        {
            field.ActivateInputField();
            field.text = text;
            field.DeactivateInputField();
        }

        /// <summary>An undo step that records whether it was undone: shows that nothing was recorded after it.</summary>
        private static Func<bool> Mark()
        {
            // The step's undo action only sets the flag and its redo does nothing. An Undo right
            // after Mark pops the newest step, so the flag is set only when nothing was pushed
            // after the marker.
            var undone = false;
            UndoController.Singleton.Add(() => undone = true, () => { });
            return () => undone;
        }

        [Fact]
        public void AddedTextIsSelectedAndUndoRemovesIt()
        {
            Open();
            var text = AddText();
            Assert.Equal("Text", text.name);
            Assert.Same(text, Manager.SelectedSlide.ElementList.Single());
            Assert.Contains(text, Manager.AllElements);
            Assert.Equal("Double click to edit", text.GetComponentInChildren<InputField>().text);
            // Selecting the new text must also show the text settings panel.
            Assert.True(At<Transform>(Settings.TrimEnd('/')).gameObject.activeSelf);

            Undo();
            Assert.Empty(Manager.SelectedSlide.ElementList);
            Assert.DoesNotContain(Manager.AllElements, element => element is TextElementController);

            // In bulk mode the add-text button is disabled, and turning bulk off enables it again.
            var add = At<Button>("Tools/AddTextButton");
            At<Toggle>("EditSlidesPanel/BulkToggle").isOn = true;
            Assert.False(add.interactable);
            At<Toggle>("EditSlidesPanel/BulkToggle").isOn = false;
            Assert.True(add.interactable);
        }

        [Fact]
        public void EditedTextIsOneStepAndDragsWaitTillTheEditEnds()
        {
            Open();
            var text = AddText();
            var input = text.GetComponentInChildren<InputField>();
            // A double click puts the element into edit mode and focuses its field. While it is in
            // edit mode, a drag of 50 units must leave the element where it was.
            text.OnDoubleClick(new PointerEventData(EventSystem.current));
            Assert.True(text.IsEditTextMode && input.isFocused);
            var position = text.transform.localPosition;
            text.OnBeginDrag(new PointerEventData(EventSystem.current));
            text.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(50, 0) });
            Assert.Equal(position, text.transform.localPosition);

            input.text = "Hello";
            // The height follows the line count while typing is still in progress, before the edit
            // ends.
            var height = text.TransformData.Height;
            input.text = "Hello\nWorld\nAgain";
            Assert.True(text.TransformData.Height > height);
            // Ending the edit commits the field text to the element data.
            input.DeactivateInputField();
            Assert.Equal("Hello\nWorld\nAgain", Data(text).Text);

            // One Undo restores both the data and the visible field, so the whole edit counts as a
            // single step.
            Undo();
            Assert.Equal("Double click to edit", Data(text).Text);
            Assert.Equal("Double click to edit", input.text);
        }

        [Fact]
        public void TextThatGrowsKeepsItsBottomEdge()
        {
            Open();
            var text = AddText();
            var before = text.TransformData;
            Type(text.GetComponentInChildren<InputField>(), "One\nTwo\nThree\nFour");
            var after = text.TransformData;
            Assert.True(after.Height > before.Height + 1);
            // The bottom edge is the centre y minus half the height, compared to three decimal
            // places. For example, a centre of 100 and a height of 30 put the bottom at 85. If the
            // height grows to 90, the centre must move to 130.
            Assert.Equal(before.RectPosition.y - before.Height / 2, after.RectPosition.y - after.Height / 2, 3);
        }

        [Fact]
        public void FormatsReachTheSelectedTextAndUndoOneByOne()
        {
            Open();
            var settings = At<TextSettingsPanel>(Settings.TrimEnd('/'));
            // With no text selected, the three selectors must record no undo step, so the first
            // Undo reaches the marker.
            var nothing = Mark();
            settings.SelectFontSize();
            settings.SelectFontStyle();
            settings.SelectNumberedTextStyle();
            Undo();
            Assert.True(nothing());

            var text = AddText();
            // The size reaches both the stored data and the rendered field.
            Pick(Settings + "SizeDropdown", "24px");
            Assert.Equal(24, Data(text).FontSize);
            Assert.Equal(24, text.TextField.fontSize);
            At<Toggle>(Settings + "Bold").isOn = true;
            Assert.Equal(FontStyle.Bold, text.TextField.fontStyle);
            At<Toggle>(Settings + "Alignment/Left").isOn = true;
            Assert.Equal(TextAnchor.UpperLeft, Data(text).Alignment);
            // Alignment toggles are grouped, so turning Left on turns Middle off.
            Assert.False(At<Toggle>(Settings + "Alignment/Middle").isOn);

            // The group switches Middle off first (its event applies Left), then Left's own event applies it again.
            Undo();
            Undo();
            Assert.Equal(TextAnchor.UpperCenter, text.TextField.alignment);
            Undo();
            Assert.Equal(FontStyle.Normal, Data(text).Style);
            Undo();
            // The remaining undos peel off bold and then the size, one step each.
            Assert.Equal(Constants.DEFAULT_FONT_SIZE, Data(text).FontSize);
        }

        [Fact]
        public void SizePickedWhileTheFontIsScaledIsStored()
        {
            Open();
            var text = AddText();
            Pick(Settings + "SizeDropdown", "24px");
            // At a scale of 0.5 the field shows half the stored size, so storing 12 renders 6. The
            // finally block puts the global scale back even if an assert fails.
            Configuration.FontScale.Value = 0.5f;
            try
            {
                Pick(Settings + "SizeDropdown", "12px");
                Assert.Equal(12, Data(text).FontSize);
                Assert.Equal(6, text.TextField.fontSize);
            }
            finally
            {
                Configuration.FontScale.Value = 1f;
            }
        }

        [Fact]
        public void ListMarkersPrefixEachLineAndAreOffInBulkMode()
        {
            Open();
            var text = AddText();
            // Sets the text by its identifier, as when an edit ends.
            Manager.OnEndEditText(text.Data.UniqueIdentifier, "one\ntwo");
            At<Toggle>(Settings + "Markers/Points").isOn = true;
            Assert.Equal("• one\n• two", Data(text).Text);
            // Points off and Numbers on are two separate steps, which is why two undos are needed
            // to get back to the bulleted text.
            At<Toggle>(Settings + "Markers/Points").isOn = false;
            At<Toggle>(Settings + "Markers/Numbers").isOn = true;
            Assert.Equal("1. one\n2. two", text.GetComponentInChildren<InputField>().text);
            Assert.Equal(ListMarkerType.Number, Data(text).MarkerType);
            Undo();
            Undo();
            Assert.Equal("• one\n• two", Data(text).Text);

            // Bulk mode disables both marker toggles. The flag is reset so later tests start with
            // it off.
            Manager.BulkAction = true;
            Assert.False(At<Toggle>(Settings + "Markers/Points").interactable);
            Assert.False(At<Toggle>(Settings + "Markers/Numbers").interactable);
            Manager.BulkAction = false;
        }

        [Fact]
        public void SelectingATextKeepsItsListMarkers()
        {
            Open();
            var text = AddText();
            // One line without its marker, two with it: taking the marker off changes the height.
            Manager.OnEndEditText(text.Data.UniqueIdentifier, "Alpha and Beta");
            At<Toggle>(Settings + "Markers/Points").isOn = true;
            // The second slide's text gets Numbers, so the panel shows Numbers when the user
            // returns to the first slide. Clicking the first text must load its own Points marker
            // rather than apply the panel's current state.
            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.Last().Id);
            AddText();
            At<Toggle>(Settings + "Markers/Numbers").isOn = true;
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.First().Id);
            text.OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal("• Alpha and Beta", Data(text).Text);
        }

        [Fact]
        public void BulkFormatReachesEverySlideInOneUndoGroup()
        {
            Open();
            var first = AddText();
            Object.FindObjectOfType<EditListViewController>().AddSlideWithTemplate();
            Manager.SetSelectedSlideIdentifier(Manager.Collection.OrderedData.Last().Id);
            var second = AddText();
            // With bulk on, one size pick reaches the texts on both slides, and one Undo reverts
            // both.
            At<Toggle>("EditSlidesPanel/BulkToggle").isOn = true;
            Pick(Settings + "SizeDropdown", "40px");
            Assert.Equal(40, Data(first).FontSize);
            Assert.Equal(40, Data(second).FontSize);

            Undo();
            Assert.Equal(Constants.DEFAULT_FONT_SIZE, Data(first).FontSize);
            Assert.Equal(Constants.DEFAULT_FONT_SIZE, Data(second).FontSize);
            At<Toggle>("EditSlidesPanel/BulkToggle").isOn = false;
        }

        [Fact]
        public void TextEffectComesFromResourcesAndPlays()
        {
            Open();
            var text = AddText();
            Pick("EditSlidesPanel/TextEffect/EffectDropdown", "Slide");
            // The dropdown stores an effect name per slide. The element loads that effect's JSON,
            // and each effect gives its own duration.
            Assert.Equal("effect_slide", Manager.SelectedSlideData.TextAnimationName);
            Assert.Contains("animation", text.EffectJson);
            var slide = text.TextAnimationDuration;
            Assert.True(slide > 0);
            Pick("EditSlidesPanel/TextEffect/EffectDropdown", "Scramble");
            Assert.True(text.TextAnimationDuration > 0 && text.TextAnimationDuration != slide);

            // The view button restarts a paused animation.
            text.TextField.AnimationManager.Paused = true;
            At<Button>("EditSlidesPanel/TextEffect/ViewButton").onClick.Invoke();
            Assert.False(text.TextField.AnimationManager.Paused);

            Undo();
            Assert.Equal("effect_slide", Manager.SelectedSlideData.TextAnimationName);
            // Undoing Scramble brings back Slide, and the dropdown index follows the data.
            Assert.Equal(1, At<Dropdown>("EditSlidesPanel/TextEffect/EffectDropdown").value);
        }

        [Fact]
        public void TransitionIsSavedAndSettingTheSameOneRecordsNothing()
        {
            var presentation = Open();
            var transitions = SnapshotController.Instance.AnimationSettingsList;
            // Index 0 is the empty transition, and index 1 has a real clip with a non-zero length.
            Assert.Equal("None", transitions[0].Name);
            Assert.True(transitions[1].Clip.length > 0);
            Pick("EditSlidesPanel/TransitionDropdown", transitions[1].Name);
            Assert.Equal(transitions[1].Name, Manager.SelectedSlideData.TransitionAnimationName);
            presentation.Save(false);

            // Loading a new Presentation by the saved Id shows that the transition name survived
            // the save and that the dropdown shows it when the editor opens.
            SlideEditorTests.Open(new Presentation(presentation.Id));
            Assert.Equal(transitions[1].Name, Manager.SelectedSlideData.TransitionAnimationName);
            Assert.Equal(1, At<Dropdown>("EditSlidesPanel/TransitionDropdown").value);
            var nothing = Mark();
            // Setting the name the slide already has must record no step.
            Manager.SetTransitionName(transitions[1].Name);
            Undo();
            Assert.True(nothing());
        }

        [Fact]
        public void PickedColourIsAppliedOnExitAndBadHexIsIgnored()
        {
            Open();
            var text = AddText();
            var start = Data(text).FontColor;
            var swatch = At<Image>(Settings + "ColorButton/Swatch");
            At<Button>(Settings + "ColorButton").onClick.Invoke();
            var picker = ColorPickerHandler.Instance;
            // While the picker is open, the element is blocked.
            Assert.True(At<Transform>("ColorPicker/Window").gameObject.activeSelf);
            Assert.True(text.IsBlocked);

            // A string that is not hex leaves the swatch unchanged. Valid hex updates the swatch
            // at once, but the element's colour is left alone until the picker closes.
            Type(At<InputField>("ColorPicker/Window/HexField"), "nothex");
            Assert.Equal(start, swatch.color);
            Type(At<InputField>("ColorPicker/Window/HexField"), "FF0000");
            Assert.Equal(Color.red, swatch.color);
            Assert.Equal(start, Data(text).FontColor);
            // Closing the picker unblocks the element and applies the colour to both the data and
            // the field.
            picker.Close();
            Assert.False(At<Transform>("ColorPicker/Window").gameObject.activeSelf);
            Assert.False(text.IsBlocked);
            Assert.Equal(Color.red, Data(text).FontColor);
            Assert.Equal(Color.red, text.TextField.color);

            Undo();
            Assert.Equal(start, Data(text).FontColor);
            // Clearing and then restoring the selection reloads the panel for the undone colour.
            // Opening and closing the picker with no pick must not bring the earlier red back.
            Manager.SelectedObject = null;
            Manager.SelectedObject = text;
            At<Button>(Settings + "ColorButton").onClick.Invoke();
            picker.Close();
            Assert.Equal(start, Data(text).FontColor);
        }

        private static (T widget, UnityEvent<TValue> raised) Widget<T, TValue>(string eventField, Action<TValue> listener) where T : Component
        {
            // Creates a bare GameObject for the widget, fetches the event stored under the given
            // field name, and forwards each raised value to the listener.
            var widget = new GameObject(typeof(T).Name).AddComponent<T>();
            var raised = (UnityEvent<TValue>) Player.SceneKit.Get(widget, eventField);
            raised.AddListener(value => listener(value));
            return (widget, raised);
        }

        [Fact]
        public void WidgetsRaiseTheirEventsAndRefuseUnlistedValues()
        {
            Open();
            object picked = null;
            var (size, _) = Widget<FontSizeDropdown, int>("_onSizeWasSelectedEvent", value => picked = value);
            size.SetFontSize(24);
            Assert.Equal(24, picked);
            // Only the sizes on the list are accepted. 13 throws an ArgumentException.
            Assert.Throws<ArgumentException>(() => size.SetFontSize(13));

            var (font, _) = Widget<FontListDropdown, string>("_onFontSelectedEvent", value => picked = value);
            font.SetFont("Georgia");
            Assert.Equal("Georgia", picked);
            Assert.Equal("Georgia", font.GetCurrentFontName());
            Assert.Throws<ArgumentException>(() => font.SetFont("No Such Font"));

            var (alignment, _) = Widget<TextAlignmentSelector, TextAnchor>("_onValueChanged", value => picked = value);
            ((Toggle) Player.SceneKit.Get(alignment, "_rightToggle")).onValueChanged.AddListener(alignment.RightTriggerWasChanged);
            alignment.SetValue(TextAnchor.UpperRight);
            Assert.Equal(TextAnchor.UpperRight, picked);

            var (style, _) = Widget<TextStyleSelector, FontStyle>("_onValueChanged", value => picked = value);
            ((Toggle) Player.SceneKit.Get(style, "_italicStyleToggle")).onValueChanged.AddListener(style.ItalicTriggerWasChanged);
            ((Toggle) Player.SceneKit.Get(style, "_boldStyleToggle")).isOn = true;
            style.SetValue(FontStyle.BoldAndItalic);
            Assert.Equal(FontStyle.BoldAndItalic, picked);
        }

        private static void Keys(params string[] keys)
        {
            foreach (var key in keys)
            {
                // Advances one frame after each key so the dropdown processes every press before
                // the next one.
                Input.PressKey(key);
                Headless.Frames(1);
            }
        }

        [Fact]
        public void FontSearchMarksTheFirstMatchAndReturnPicksIt()
        {
            Open();
            var text = AddText();
            var fonts = At<SearchDropDownBox>(Settings + "FontDropdown");
            var hotKeys = Object.FindObjectOfType<HotKeysManager>().gameObject;
            fonts.Show();
            // The hot keys are switched off while the search list is open, so typed letters only
            // go to the search.
            Assert.False(hotKeys.activeSelf);
            Keys("g", "e", "q");
            // The q leaves the mark at Ge: a key that would match no font does not extend the
            // search.
            Assert.Equal("<b>Ge</b>orgia", fonts.captionText.text);
            Assert.NotNull(fonts.transform.Find("Dropdown List"));
            Keys("Return");
            // Return picks the marked font and closes the list. The extra frame allows for Unity
            // deferring Destroy until the end of the frame, so the list is gone and the hot keys
            // are back before the checks.
            Headless.Frames(1);
            Assert.Equal("Georgia", Data(text).FontName);
            Assert.Null(fonts.transform.Find("Dropdown List"));
            Assert.True(hotKeys.activeSelf);

            fonts.Show();
            // Escape drops the search, returns the caption to the plain current name and leaves
            // the font unchanged.
            Keys("t", "Escape");
            Headless.Frames(1);
            Assert.Equal("Georgia", fonts.captionText.text);
            Assert.Null(fonts.transform.Find("Dropdown List"));
            Assert.Equal("Georgia", Data(text).FontName);
        }
    }
}
