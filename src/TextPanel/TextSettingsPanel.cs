/*
 * Mirrors the selected text element's properties in the UI controls and turns control changes into
 * undoable edits. SetTextPropertiesInTextPanel stores the element data and writes every control,
 * swapping in empty events during each write so that filling the controls does not fire the edit
 * handlers. Each Select handler builds three delegates: one changes a single TextElementController
 * and returns a closure that restores it, one writes the slide's BackupData, and one clears that
 * backup. Perform then sends them to UndoController, either as one grouped BulkTextAction per
 * slide in bulk mode or as one TextElementAction on the selected element. A BulkStatus
 * subscription turns the list-marker toggles on and off, and slide update events refresh the
 * controls. Initialize must run first, because Perform and the Select handlers do nothing until it
 * has.
 */
using System;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.SlideElements.Datas;
using TelneMex.UI;
using TelneMex.UI.Slides;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WebSocketSharp;

namespace TelneMex.TextPanel
{
    /// <summary>
    ///     Class handles the text properties which can be changed on slides.
    /// </summary>
    public class TextSettingsPanel : MonoBehaviour
    {
        [SerializeField] private Toggle _boldStyle;
        [SerializeField] private ColorPickerButton _colorController;
        [SerializeField] private Dropdown _fontsDropdown;
        [SerializeField] private Dropdown _fontsSizeDropdown;
        /// <summary>
        /// Set only by Initialize; until then Perform and the Select handlers return without doing
        /// anything.
        /// </summary>
        private bool _isInitialized;
        [SerializeField] private Toggle _italicStyle;
        [SerializeField] private Toggle _leftAlignment;
        [SerializeField] private Toggle _markerListStyle;
        [SerializeField] private Toggle _middleAlignment;
        [SerializeField] private Toggle _numberListStyle;
        
        [SerializeField] private Toggle _rightAlignment;
        /// <summary>
        /// The colour picked so far. UpdateTextColor overwrites it on every picker change, and it
        /// is applied as a single edit only when the picker closes.
        /// </summary>
        private Color _selectedColor;

        /// <summary>
        /// These empty events are swapped into the controls while values are written
        /// programmatically, so those writes do not trigger SelectFont, SelectFontStyle and the
        /// other handlers.
        /// </summary>
        private readonly Toggle.ToggleEvent _emptyToggleEvent = new Toggle.ToggleEvent();
        private readonly Dropdown.DropdownEvent _emptyDropdownEvent = new Dropdown.DropdownEvent();
        /// <summary>
        /// The text element whose properties are shown; null means none is shown, and every handler
        /// then returns early.
        /// </summary>
        private TextElementData _textData;
        protected IContainerListener BulkListener;

        /// <summary>
        /// Initialize points this at SlidesManager.ChangeListMarker, so list-marker changes bypass
        /// Perform and are not recorded here as an undo action.
        /// </summary>
        public UnityAction<ListMarkerType> OnSelectListMarker;

        protected virtual void Awake()
        {
            BulkListener = new BulkActionListener(this);
        }

        protected virtual void OnEnable()
        {
            // The current bulk flag is read on enable because the listener only sees changes made
            // while it is subscribed; list controls are disabled during bulk edits.
            var bulkFlag = SlidesManager.Instance.BulkAction;
            EnableMarkerListControl(!bulkFlag);
            EnableNumberListControl(!bulkFlag);

            Configuration.MainStorage.SubscriberManager.Subscribe<BulkStatus>(BulkListener);
            SlidesManager.OnSlideEvent += OnSlideEvent;
        }

        protected virtual void OnDisable()
        {
            // This mirrors OnEnable, so a hidden panel receives neither BulkStatus changes nor
            // slide events.
            Configuration.MainStorage.SubscriberManager.Unsubcribe<BulkStatus>(BulkListener);
            SlidesManager.OnSlideEvent -= OnSlideEvent;
        }

        private void OnSlideEvent(SlideEvent slideEvent)
        {
            if (!slideEvent.IsSlideUpdated)
            {
                return;
            }

            if (_textData == null)
            {
                return;
            }

            // The refresh runs only if the updated slides include the currently selected slide,
            // compared by Id; null entries are skipped.
            if (!slideEvent.ListOfUpdatedSlides.Any(item => item != null && String.Equals(item.Id, SlidesManager.Instance.SelectedSlide.Data.Id)))
            {
                return;
            }

            // The element is looked up again by UniqueIdentifier, so the panel reads the slide's
            // current data rather than the stored reference. If the element is gone or is no
            // longer text, the controls keep their old values.
            var element = SlidesManager.Instance.SelectedSlide.ElementList.FirstOrDefault(item =>
                item != null && string.Equals(item.Data.UniqueIdentifier, _textData.UniqueIdentifier));
            if (element == null || element.Data.Type != SlideElementType.Text)
            {
                return;
            }

            SetTextPropertiesInTextPanel(element.Data as TextElementData);
        }

        public void Initialize()
        {
            SetFontsList();
            SetFontSizeList();

            OnSelectListMarker = SlidesManager.Instance.ChangeListMarker;

            _isInitialized = true;
        }

        /// <summary>
        ///     Function to set the fonts avialable in the method to dropdown.
        /// </summary>
        private void SetFontsList()
        {
            // Existing options mean the list was already filled, so a repeated call adds no
            // duplicates. If FontManager is missing, the list stays empty and a later call can
            // fill it.
            if (_fontsDropdown.options.Count > 0)
            {
                return;
            }

            if (FontManager.Singleton == null)
            {
                return;
            }

            foreach (var font in FontManager.Singleton.ListOfFonts)
            {
                // Options are added in ListOfFonts order, so an option's index equals its font's
                // index. GetFontIndex relies on this to pick the initial dropdown value.
                _fontsDropdown.options.Add(new Dropdown.OptionData(font.fontNames[0]));
            }

            // Arial is preferred as the initial font; if it is not in the list, the FontManager
            // default font name is searched instead.
            var fontIndex = GetFontIndex("Arial");
            if (fontIndex == -1)
            {
                fontIndex = GetFontIndex(FontManager.NAME_OF_DEFAULT_FONT);
            }

            _fontsDropdown.value = fontIndex;
            _fontsDropdown.RefreshShownValue();
        }

        /// <summary>
        ///     Function to get the font index value from font name
        /// </summary>
        /// <param name="value">Font name</param>
        /// <returns>Index of the font, if not found will return -1</returns>
        private static int GetFontIndex(string value)
        {
            // The match uses each font's name, ignoring case, not the dropdown's display text; the
            // result is -1 when no font matches.
            return
                FontManager.Singleton.ListOfFonts.FindIndex(
                    x => x.name.Equals(value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        ///     Function to set the font size in the dropdown.
        /// </summary>
        private void SetFontSizeList()
        {
            if (_fontsSizeDropdown.options.Count > 0)
            {
                return;
            }

            if (FontManager.Singleton == null)
            {
                return;
            }

            foreach (var size in FontManager.Singleton.FontSize)
            {
                // Each label is the size plus "px", for example 24 becomes "24px". SelectFontSize
                // strips "px" and SetTextPropertiesInTextPanel rebuilds the same string, so all
                // three must use the same format.
                _fontsSizeDropdown.options.Add(new Dropdown.OptionData(size + "px"));
            }

            // The default is a dropdown index, not a size, so the order of FontManager.FontSize
            // decides which size is shown first.
            _fontsSizeDropdown.value = FontManager.INDEX_OF_DEFAULT_FONT_SIZE;
            _fontsSizeDropdown.RefreshShownValue();
        }

        /// <summary>
        ///     Function to triggered when Text button is clicked or text object is clicked, function sets the properties of the
        ///     text object to the corresponding UI control.
        /// </summary>
        public void SetTextPropertiesInTextPanel(TextElementData properties)
        {
            // The data is stored before the null check, so passing null clears the shown element
            // and turns the edit handlers into no-ops.
            _textData = properties;

            if (properties == null)
            {
                return;
            }

            // Each control uses the same pattern: save its listener, swap in the empty event, set
            // the value, restore the listener, and refresh the shown label.
            var cachedCallback = _fontsDropdown.onValueChanged;
            _fontsDropdown.onValueChanged = _emptyDropdownEvent;
            // Option texts have the " (UnityEngine.Font)" suffix removed and are compared to
            // FontName ignoring case; an unknown name gives FindIndex -1.
            _fontsDropdown.value = _fontsDropdown.options.FindIndex(option => option.text.Replace(" (UnityEngine.Font)", string.Empty).Equals(properties.FontName, StringComparison.OrdinalIgnoreCase));
            _fontsDropdown.onValueChanged = cachedCallback;
            _fontsDropdown.RefreshShownValue();

            cachedCallback = _fontsSizeDropdown.onValueChanged;
            _fontsSizeDropdown.onValueChanged = _emptyDropdownEvent;
            // The size must match exactly; a FontSize of 24 looks for the option "24px".
            _fontsSizeDropdown.value = _fontsSizeDropdown.options.FindIndex(option => option.text.Equals(properties.FontSize + "px"));
            _fontsSizeDropdown.onValueChanged = cachedCallback;
            _fontsSizeDropdown.RefreshShownValue();

            var cachedToggleCallback = _boldStyle.onValueChanged;
            _boldStyle.onValueChanged = _emptyToggleEvent;
            // Bold is on for Bold and BoldAndItalic, and italic below is on for Italic and
            // BoldAndItalic, so BoldAndItalic turns both toggles on.
            _boldStyle.isOn = properties.Style == FontStyle.Bold || properties.Style == FontStyle.BoldAndItalic;
            _boldStyle.onValueChanged = cachedToggleCallback;

            cachedToggleCallback = _italicStyle.onValueChanged;
            _italicStyle.onValueChanged = _emptyToggleEvent;
            _italicStyle.isOn = properties.Style == FontStyle.Italic ||
                                properties.Style == FontStyle.BoldAndItalic;
            _italicStyle.onValueChanged = cachedToggleCallback;

            cachedToggleCallback = _leftAlignment.onValueChanged;
            _leftAlignment.onValueChanged = _emptyToggleEvent;
            // Only UpperLeft, UpperCenter and UpperRight map to a toggle; any other anchor leaves
            // all three alignment toggles off.
            _leftAlignment.isOn = properties.Alignment == TextAnchor.UpperLeft;
            _leftAlignment.onValueChanged = cachedToggleCallback;

            cachedToggleCallback = _middleAlignment.onValueChanged;
            _middleAlignment.onValueChanged = _emptyToggleEvent;
            _middleAlignment.isOn = properties.Alignment == TextAnchor.UpperCenter;
            _middleAlignment.onValueChanged = cachedToggleCallback;

            cachedToggleCallback = _rightAlignment.onValueChanged;
            _rightAlignment.onValueChanged = _emptyToggleEvent;
            _rightAlignment.isOn = properties.Alignment == TextAnchor.UpperRight;
            _rightAlignment.onValueChanged = cachedToggleCallback;

            cachedToggleCallback = _markerListStyle.onValueChanged;
            _markerListStyle.onValueChanged = _emptyToggleEvent;
            // Point turns on the marker toggle and Number turns on the number toggle; None leaves
            // both off.
            _markerListStyle.isOn = properties.MarkerType == ListMarkerType.Point;
            _markerListStyle.onValueChanged = cachedToggleCallback;

            cachedToggleCallback = _numberListStyle.onValueChanged;
            _numberListStyle.onValueChanged = _emptyToggleEvent;
            _numberListStyle.isOn = properties.MarkerType == ListMarkerType.Number;
            _numberListStyle.onValueChanged = cachedToggleCallback;

            _colorController.SelectedColor = properties.FontColor;
            // _selectedColor is reset to the element's own colour, so closing the picker without
            // choosing a colour applies the same colour again. The picker callbacks are reassigned
            // each time an element is shown.
            _selectedColor = properties.FontColor;
            _colorController.OnOpenColorPicker = SelectTextColor;
            _colorController.OnColorChangedCallback = UpdateTextColor;
            _colorController.OnExitCallback = OnExitFromColorPicker;
        }

        /// <summary>
        /// The first delegate edits one element and returns its undo closure. The second is given
        /// to BulkTextAction, which uses it on a slide's BackupData when Schedule returns false.
        /// The third clears that backup field after a scheduled slide action has run.
        /// </summary>
        private void Perform([NotNull] Func<TextElementController, Action> function, Func<SlideData, Action> backupFunction, Action<SlideData> resetAction)
        {
            if (!_isInitialized || _textData == null)
            {
                return;
            }

            var undoController = UndoController.Singleton;
            // In bulk mode every slide in OrderedData gets its own BulkTextAction inside one undo
            // group, so a single undo reverts the change across all slides.
            if (SlidesManager.Instance.BulkAction)
            {
                undoController.BeginGroup();
                foreach (var slideData in SlidesManager.Instance.Collection.OrderedData)
                {
                    undoController.Execute(new BulkTextAction(slideData.Id, function, backupFunction, resetAction));
                }

                undoController.FinishGroup();
            }
            else if (SlidesManager.Instance.SelectedObject is TextElementController)
            {
                undoController.Execute(new TextElementAction((TextElementController)SlidesManager.Instance.SelectedObject, function));
            }
        }

        /// <summary>
        ///     Function to change the font name for Text objects / Slides.
        /// </summary>
        [UsedImplicitly]
        public void SelectFont()
        {
            if (!_isInitialized || _textData == null)
            {
                return;
            }

            // The chosen option text, with its suffix removed, is captured once and used by both
            // the element closure and the backup closure.
            var valueText = _fontsDropdown.options[_fontsDropdown.value].text.Replace(" (UnityEngine.Font)", string.Empty);
            Perform(textElement =>
            {
                // The old name is read before ChangeFont, so the returned closure restores the
                // font the element had before this edit.
                var oldName = ((TextElementData)textElement.Data).FontName;
                textElement.ChangeFont(valueText);

                return () => textElement.ChangeFont(oldName);
            }, data =>
            {
                // The backup path changes the slide's BackupData field directly and returns a
                // closure that puts the earlier value back; the reset delegate sets this field to
                // null.
                var oldFontName = data.BackupData.FontName;
                data.BackupData.FontName = valueText;
                return () => data.BackupData.FontName = oldFontName;
            }, data => data.BackupData.FontName = null);
        }

        /// <summary>
        ///     Function to change the font size for Text objects / Slides.
        /// </summary>
        [UsedImplicitly]
        public void SelectFontSize()
        {
            if (!_isInitialized || _textData == null)
            {
                return;
            }

            // The "px" suffix is removed and the rest is parsed, for example "24px" becomes 24;
            // Convert.ToInt32 throws FormatException if the remaining text is not a number.
            var fontSize = Convert.ToInt32(_fontsSizeDropdown.options[_fontsSizeDropdown.value].text.Replace("px", string.Empty));
            Perform(textElement =>
            {
                var oldSize = ((TextElementData)textElement.Data).FontSize;
                textElement.ChangeFontSize(fontSize);

                return () => textElement.ChangeFontSize(oldSize);
            }, data =>
            {
                var oldValue = data.BackupData.FontSize;
                data.BackupData.FontSize = fontSize;
                return () => data.BackupData.FontSize = oldValue;
            }, data => data.BackupData.FontSize = null);
        }

        /// <summary>
        /// Blocks the selected element while the colour picker is open; OnExitFromColorPicker
        /// unblocks it before the colour edit is applied.
        /// </summary>
        private static void SelectTextColor()
        {
            ((BaseSlideElementController)SlidesManager.Instance.SelectedObject).IsBlocked = true;
        }

        private void UpdateTextColor(Color color)
        {
            _selectedColor = color;
        }

        private void OnExitFromColorPicker()
        {
            ((BaseSlideElementController)SlidesManager.Instance.SelectedObject).IsBlocked = false;

            // The field is copied into a local so the closures keep the colour as it was when the
            // picker closed, not later changes to the field.
            var color = _selectedColor;
            Perform(textElement =>
            {
                var oldColor = ((TextElementData)textElement.Data).FontColor;
                textElement.ChangeFontColor(color);

                return () => textElement.ChangeFontColor(oldColor);
            }, data =>
            {
                var oldValue = data.BackupData.FontColor;
                data.BackupData.FontColor = color;

                return () => data.BackupData.FontColor = oldValue;
            }, data => data.BackupData.FontColor = null);
        }

        /// <summary>
        ///     Function to change font Styles, on Toggle value change.
        /// </summary>
        [UsedImplicitly]
        public void SelectFontStyle()
        {
            if (!_isInitialized || _textData == null)
            {
                return;
            }

            FontStyle selectedFontStyle;

            // Both toggles on gives BoldAndItalic; otherwise whichever single toggle is on decides
            // the style, and neither gives Normal.
            if (_boldStyle.isOn && _italicStyle.isOn)
            {
                selectedFontStyle = FontStyle.BoldAndItalic;
            }
            else if (_boldStyle.isOn)
            {
                selectedFontStyle = FontStyle.Bold;
            }
            else if (_italicStyle.isOn)
            {
                selectedFontStyle = FontStyle.Italic;
            }
            else
            {
                selectedFontStyle = FontStyle.Normal;
            }

            Perform(textElement =>
            {
                var oldFontStyle = ((TextElementData)textElement.Data).Style;
                textElement.ChangeFontStyle(selectedFontStyle);

                return () => textElement.ChangeFontStyle(oldFontStyle);
            }, data =>
            {
                var oldValue = data.BackupData.FontStyle;
                data.BackupData.FontStyle = selectedFontStyle;

                return () => data.BackupData.FontStyle = oldValue;
            }, data => data.BackupData.FontStyle = null);
        }

        /// <summary>
        ///     Function to change text alignment, on Toggle value change.
        /// </summary>
        [UsedImplicitly]
        public void SelectTextAlignment()
        {
            if (!_isInitialized || _textData == null)
            {
                return;
            }

            TextAnchor selectedAlignment;
            // The toggles are checked in left, middle, right order and the first one on wins; if
            // none is on, the method throws before Perform, so no edit is recorded.
            if (_leftAlignment.isOn)
            {
                selectedAlignment = TextAnchor.UpperLeft;
            }
            else if (_middleAlignment.isOn)
            {
                selectedAlignment = TextAnchor.UpperCenter;
            }
            else if (_rightAlignment.isOn)
            {
                selectedAlignment = TextAnchor.UpperRight;
            }
            else
            {
                throw new InvalidOperationException("None TextAlignment option is not activated.");
            }

            Perform(textElement =>
            {
                var oldAlignment = ((TextElementData)textElement.Data).Alignment;
                textElement.ChangeTextAlignment(selectedAlignment);

                return () => textElement.ChangeTextAlignment(oldAlignment);
            }, data =>
            {
                var oldValue = data.BackupData.TextAnchor;
                data.BackupData.TextAnchor = selectedAlignment;

                return () => data.BackupData.TextAnchor = oldValue;
            }, data => data.BackupData.TextAnchor = null);
        }

        /// <summary>
        ///     Function to add list marker style on Toggle value change.
        /// </summary>
        [UsedImplicitly]
        public void SelectNumberedTextStyle()
        {
            if (!_isInitialized || _textData == null)
            {
                return;
            }

            ListMarkerType markerType;
            // If both list toggles are on, Point wins over Number; if neither is on, the marker
            // type is None.
            if (_markerListStyle.isOn)
            {
                markerType = ListMarkerType.Point;
            }
            else if (_numberListStyle.isOn)
            {
                markerType = ListMarkerType.Number;
            }
            else
            {
                markerType = ListMarkerType.None;
            }

            OnSelectListMarker.Invoke(markerType);
        }

        protected virtual void EnableMarkerListControl(bool isEnabled)
        {
            _markerListStyle.interactable = isEnabled;
        }

        protected virtual void EnableNumberListControl(bool isEnabled)
        {
            _numberListStyle.interactable = isEnabled;
        }

        /// <summary>
        /// Undoable edit of one text element. Running it applies the change at once and stores the
        /// closures that undo it.
        /// </summary>
        private class TextElementAction : TwoWayAction
        {
            private readonly Func<TextElementController, Action> _func;
            private readonly TextElementController _textElement;

            public TextElementAction([NotNull] TextElementController textElement, [NotNull] Func<TextElementController, Action> function)
            {
                _textElement = textElement;
                _func = function;
            }

            public override void UpDo()
            {
                // Invoking the function changes the element right away; the closure it returns,
                // which restores the old value, is stored in CommitedActions.
                CommitedActions.Add(_func.Invoke(_textElement));
                SlidesManager.Instance.SelectedSlide.RequestThumbnailRender();

                // This second stored closure finds whichever slide now holds the element, by its
                // UniqueIdentifier. It re-renders that slide's thumbnail and records the update on
                // LastSlideEvent; if the element has been destroyed or is on no slide, it does
                // nothing.
                CommitedActions.Add(() =>
                {
                    if (_textElement == null)
                    {
                        // Element has been removed
                        return;
                    }

                    var id = _textElement.Data.UniqueIdentifier;
                    var slideView = SlidesManager.Instance.Collection.AllSlideControllers.FirstOrDefault(controller => controller.ElementList.Any(element => string.Equals(element.Data.UniqueIdentifier, id)));
                    if (slideView == null)
                    {
                        return;
                    }

                    slideView.RequestThumbnailRender();
                    SlidesManager.Instance.LastSlideEvent.DidUpdate(slideView.Data);
                });
            }
        }

        /// <summary>
        /// Per-slide part of a bulk edit, identified by the slide Id, that applies the text change
        /// to every text element on that slide.
        /// </summary>
        private class BulkTextAction : TwoWayAction
        {
            private readonly Action<SlideController> _action;
            private readonly Func<SlideData, Action> _backupFunction;
            private readonly string _uniqueIdentifier;

            public BulkTextAction([NotNull] string uniqueIdentifier, [NotNull] Func<TextElementController, Action> function, Func<SlideData, Action> backupFunction, Action<SlideData> resetAction)
            {
                _uniqueIdentifier = uniqueIdentifier;
                _backupFunction = backupFunction;

                // For each text element the change is applied and its undo closure is stored. The
                // thumbnail is re-rendered once, and stored for undo, only if at least one text
                // element was found. The reset delegate then clears the matching backup field on
                // the slide data.
                _action = view =>
                {
                    var needToUpdate = false;
                    foreach (var element in view.ElementList)
                    {
                        var textElement = element as TextElementController;
                        if (textElement == null)
                        {
                            continue;
                        }

                        CommitedActions.Add(function.Invoke(textElement));
                        needToUpdate = true;
                    }

                    if (needToUpdate)
                    {
                        view.RequestThumbnailRender();
                        CommitedActions.Add(view.RequestThumbnailRender);
                    }

                    resetAction.Invoke(view.Data);
                };
            }

            public override void UpDo()
            {
                var slidesManager = SlidesManager.Instance;
                // If Collection.Schedule accepts the action for this slide id, a slide update is
                // forced. Otherwise the change is written to the slide's BackupData through the
                // backup delegate, and its restore closure is stored.
                if (slidesManager.Collection.Schedule(_action, _uniqueIdentifier))
                {
                    slidesManager.ForceUpdateSlide(null);
                }
                else
                {
                    CommitedActions.Add(_backupFunction.Invoke(slidesManager.Collection.GetSlideData(_uniqueIdentifier)));
                }
            }

            public override void UnDo()
            {
                // The action is cancelled for this slide id before the base undo runs the stored
                // closures.
                SlidesManager.Instance.Collection.Cancel(_action, _uniqueIdentifier);
                base.UnDo();
            }
        }

        /// <summary>
        /// Reacts to the BulkStatus container: any addition disables both list-marker toggles and
        /// any removal enables them again; keys and values are ignored.
        /// </summary>
        private class BulkActionListener : BasicContainerListener
        {
            private readonly TextSettingsPanel _parent;

            public BulkActionListener([NotNull] TextSettingsPanel parent)
            {
                _parent = parent;
            }

            public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
            {
                _parent.EnableMarkerListControl(false);
                _parent.EnableNumberListControl(false);
            }

            public override void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
            {
                _parent.EnableMarkerListControl(true);
                _parent.EnableNumberListControl(true);
            }
        }
    }
}
