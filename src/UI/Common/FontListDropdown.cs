/*
 * Fills a dropdown with the names of the fonts FontManager lists and reports the name of each
 * selection through an inspector event. The options are built once, on the first enable that finds
 * FontManager ready. The listener is added on enable and removed on disable, so it is attached
 * only while the object is active. SetFont looks a font up by its asset name, while
 * GetCurrentFontName returns the shown option text, which is the first entry of that font's
 * fontNames.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TelneMex.UI.Common
{
    public class FontListDropdown : MonoBehaviour
    {
        [SerializeField] 
        private Dropdown _dropdown;
        
        [SerializeField]
        [CanBeNull]
        private FontSelectedEvent _onFontSelectedEvent;

        private void OnEnable()
        {
            SetFontsList();
            _dropdown.onValueChanged.AddListener(OptionWasSelected);         
        }
        
        private void OnDisable()
        {
            _dropdown.onValueChanged.RemoveListener(OptionWasSelected);
        }

        private void SetFontsList()
        {
            // Existing options mean an earlier enable already built the list, so it is not filled
            // twice.
            if (_dropdown.options.Count != 0)
            {
                return;
            }
            
            if (FontManager.Singleton == null)
            {
                return;
            }

            foreach (var font in FontManager.Singleton.ListOfFonts)
            {
                _dropdown.options.Add(new Dropdown.OptionData(font.fontNames[0]));
            }

            var value = GetFontIndex("Arial");
            // When no font is named Arial (ignoring case), the selection falls back to the default
            // font.
            if (value == -1)
            {
                value = GetFontIndex(FontManager.NAME_OF_DEFAULT_FONT);
            }
            
            _dropdown.value = value;
            _dropdown.RefreshShownValue();
        }
        
        private static int GetFontIndex(string value)
        {
            return FontManager.Singleton.ListOfFonts.FindIndex(x => x.name.Equals(value, StringComparison.OrdinalIgnoreCase));
        }

        public void SetFont(string fontName)
        {
            var index = GetFontIndex(fontName);
            if (index == -1)
            {
                throw new ArgumentException("Font with name " + fontName + " not found");
            }
            // Setting the same index again does nothing; a new value assigned to the Dropdown
            // raises onValueChanged, which reaches OptionWasSelected and the selected event.
            if (index == _dropdown.value)
            {
                return;
            }
            _dropdown.value = index;
        }

        public string GetCurrentFontName()
        {
            return _dropdown.options[_dropdown.value].text;
        }
        
        private void OptionWasSelected(int value)
        {
            if (_onFontSelectedEvent == null)
            {
                return;
            }

            var fontName = GetCurrentFontName();
            _onFontSelectedEvent.Invoke(fontName);
        }
        
        [Serializable]
        public class FontSelectedEvent : UnityEvent<string>
        {
            
        }
    }
}
