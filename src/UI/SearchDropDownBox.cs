/*
 * Adds type-to-search to a Unity Dropdown. Opening the list resets the search state, enables the
 * attached pattern input, and deactivates the hot-keys manager object and the dropdown's own
 * navigation. Closing the list reverses these. Each pattern change finds the first option whose
 * text starts with the pattern, bolds the match in the caption and the list, and scrolls to it; if
 * nothing matches, the pattern is reverted instead. While the list is open, Update polls Return to
 * commit the match and Escape to restore the caption and close.
 */
namespace TelneMex.UI
{
    using Extensions;
    using JetBrains.Annotations;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Utils;

    [RequireComponent(typeof(PatternInput))]
    public class SearchDropDownBox : Dropdown
    {

        private const int _ITEM_NOT_FOUND_INDEX = -1;
        private UnityEngine.UI.Navigation.Mode _backupNavigationMode;
        /// <summary>
        /// Index of the option last matched by a pattern, or -1; Submit commits it.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Last pattern that found a match, written back into the input when a newer pattern
        /// matches nothing.
        /// </summary>
        private string _currentPatternValue;
        private GameObject _dropdown;
        private GameObject _hotKeysManagerObject;
        private bool _isListOpened;
        private IPatternInput _patternInput;
        /// <summary>
        /// Subclasses may replace this to change how a pattern matches an option text.
        /// </summary>
        protected IComparer<string> ComparerImplementation = new StartWithPatternComparator();

        private class StartWithPatternComparator : IComparer<string>
        {
            /// <summary>
            /// Returns 0 only for a case-insensitive prefix match and -1 otherwise, including when
            /// either string is null, so it tests for a match rather than ordering.
            /// </summary>
            public int Compare(string pattern, string item)
            {
                return item != null && pattern != null && item.StartsWith(pattern, StringComparison.OrdinalIgnoreCase) 
                    ? 0 
                    : -1;
            }
        }

        public void Close()
        {
            // Hides the list through the base cancel handler; the event data is not used.
            OnCancel(null);
        }

        [UsedImplicitly]
        public void OnPatternChanged(string pattern)
        {
            // Looks for the first option text, from position 0, that the comparer matches against
            // the pattern; a negative result counts as no match.
            var index = options.Select(item => item.text).FindIndex(0, pattern, ComparerImplementation);
            if (index < 0)
            {
                // Undoes the keystroke: with options "Apple" and "Banana", typing "Apx" after "Ap"
                // finds nothing, so the input goes back to "Ap" and the current match stays.
                _patternInput.Pattern = _currentPatternValue;
                return;
            }
            _currentPatternValue = pattern;
            _currentIndex = index;
            captionText.text = MarkText(options[index].text, pattern);
            MarkOptions(pattern);
            ShiftToItem(index);
        }

        private void Update()
        {
            if (!_isListOpened)
                return;
            // Return is checked first, so it wins if both keys go down in the same frame.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Submit();
                return;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
                Escape();
        }

        private void Escape()
        {
            // Rebuilds the caption from the unchanged value, dropping the bold search markup.
            RefreshShownValue();
            Close();
        }

        private void Submit()
        {
            // A match was found since opening; assigning value makes the base Dropdown select that
            // option and redraw the caption. With no match, Return acts like Escape.
            if (_currentIndex > _ITEM_NOT_FOUND_INDEX)
            {
                value = _currentIndex;
                Close();
                return;
            }
            Escape();
        }

        private void ShiftToItem(int index)
        {
            if (_dropdown == null)
                return;
            var scrollRect = _dropdown.GetComponent<ScrollRect>();
            var items = _dropdown.GetComponentsInChildren<DropdownItem>();
            var item = items[index];
            // How far the content can scroll; zero or less means the whole list fits, so the view
            // snaps to the top.
            var scrollableHeight = scrollRect.content.rect.height - scrollRect.viewport.rect.height;
            if (scrollableHeight > 0.0)
            {
                var rectTransform = item.rectTransform;
                // Distance from the content top to the item's top edge, with items lying below the
                // content origin. Example: content 500 and viewport 200 give 300 scrollable; an
                // item at y -150 with height 20 and pivot 0.5 has its top at 140, so the position
                // is 1 - 140/300 ≈ 0.53, where 1 is the top.
                var itemTop = Mathf.Abs(rectTransform.localPosition.y) - rectTransform.sizeDelta.y * (1f - rectTransform.pivot.y);
                scrollRect.verticalNormalizedPosition = 1f - itemTop / scrollableHeight;
                return;
            }
            scrollRect.verticalNormalizedPosition = 1f;
        }

        private void MarkOptions(string part)
        {
            // Pairs each DropdownItem under the open list with the option of the same index, so
            // item order must follow option order.
            var items = _dropdown.GetComponentsInChildren<DropdownItem>().ToArray();
            for (var index = 0; index < items.Length; ++index)
            {
                var dropdownItem = items[index];
                dropdownItem.text.text = MarkText(options[index].text, part);
            }
        }

        protected virtual string MarkText(string text, string part)
        {
            var result = text;
            var indexOfStartSubText = text.IndexOf(part, StringComparison.OrdinalIgnoreCase);
            if (indexOfStartSubText >= 0)
            {
                // The closing tag goes in first so the start index stays valid: "Banana" with "an"
                // becomes "Ban</b>ana", then "B<b>an</b>ana".
                result = result.Insert(part.Length + indexOfStartSubText, "</b>");
                result = result.Insert(indexOfStartSubText, "<b>");
            }
            return result;
        }

        protected override void Awake()
        {
            if (_patternInput == null)
                _patternInput = GetComponent<IPatternInput>();
            // Kept off until the list opens, so typing does not search while it is closed.
            _patternInput.SetEnable(false);
            // Cached so its object can be deactivated while the list takes keyboard input.
            var hotKeysManager = FindObjectOfType(typeof(HotKeysManager)) as HotKeysManager;
            if (hotKeysManager != null)
                _hotKeysManagerObject = hotKeysManager.gameObject;
            base.Awake();
        }

        protected override GameObject CreateBlocker(Canvas rootCanvas)
        {
            // The base Dropdown builds the blocker after the list and its items, so _dropdown is
            // already set here. Turning off each toggle's navigation stops keys from moving the
            // highlight while the user types.
            var items = _dropdown.GetComponentsInChildren<DropdownItem>();
            foreach (var dropdownItem in items)
            {
                var toggle = dropdownItem.toggle;
                var navigation = dropdownItem.toggle.navigation;
                navigation.mode = UnityEngine.UI.Navigation.Mode.None;
                toggle.navigation = navigation;
            }
            return base.CreateBlocker(rootCanvas);
        }

        protected override GameObject CreateDropdownList(GameObject templateObject)
        {
            _isListOpened = true;
            _patternInput.Pattern = string.Empty;
            _patternInput.SetEnable(true);
            _currentPatternValue = string.Empty;
            // Starting at -1 makes Return before any match close the list without changing the
            // value.
            _currentIndex = _ITEM_NOT_FOUND_INDEX;
            if (_hotKeysManagerObject != null)
                _hotKeysManagerObject.SetActive(false);
            _dropdown = base.CreateDropdownList(templateObject);
            // Saved so DestroyDropdownList can restore the mode that is turned off here.
            _backupNavigationMode = this.navigation.mode;
            var navigation = this.navigation;
            navigation.mode = UnityEngine.UI.Navigation.Mode.None;
            this.navigation = navigation;
            return _dropdown;
        }

        protected override void DestroyDropdownList(GameObject dropdownList)
        {
            _isListOpened = false;
            _patternInput.SetEnable(false);
            if (_hotKeysManagerObject != null)
                _hotKeysManagerObject.SetActive(true);
            if (!Application.isPlaying)
                return;
            var navigation = this.navigation;
            navigation.mode = _backupNavigationMode;
            this.navigation = navigation;
            base.DestroyDropdownList(dropdownList);
        }
    }
}
