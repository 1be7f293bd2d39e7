/*
 * Lists the font sizes from FontManager as "Npx" options in a dropdown and reports the chosen size
 * as an int through an inspector event. As in the font list, the options are built once on the
 * first enable, and the listener is attached only between enable and disable.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TelneMex.UI.Common
{
    public class FontSizeDropdown : MonoBehaviour
    {
        [SerializeField] 
        private Dropdown _dropdown;
        
        [SerializeField]
        [CanBeNull]
        private SizeSelectedEvent _onSizeWasSelectedEvent;

        private void OnEnable()
        {
            SetFontSizeList();
            _dropdown.onValueChanged.AddListener(OptionWasSelected);
        }
        
        private void OnDisable()
        {
            _dropdown.onValueChanged.RemoveListener(OptionWasSelected);
        }
        
        private void SetFontSizeList()
        {
            if (_dropdown.options.Count != 0)
            {
                return;
            }
            
            if (FontManager.Singleton == null)
            {
                return;
            }
            
            foreach (var value in FontManager.Singleton.FontSize)
            {
                _dropdown.options.Add(new Dropdown.OptionData(value + "px"));
            }
            // The starting selection is a fixed index into FontManager.FontSize, not a size value.
            _dropdown.value = FontManager.INDEX_OF_DEFAULT_FONT_SIZE;
            _dropdown.RefreshShownValue();
        }
        
        private void OptionWasSelected(int value)
        {
            if (_onSizeWasSelectedEvent == null)
            {
                return;
            }

            // The size is read back from the option text by removing "px", so "24px" becomes 24;
            // this depends on the labels built in SetFontSizeList.
            var size = Convert.ToInt32(_dropdown.options[_dropdown.value].text.Replace("px", string.Empty));
            _onSizeWasSelectedEvent.Invoke(size);
        }
        
        public void SetFontSize(int size)
        {
            var index = GetFontSizeIndex(size);
            if (index == -1)
            {
                throw new ArgumentException("Size " + size + " is not supported");
            }
            if (index == _dropdown.value)
            {
                return;
            }
            _dropdown.value = index;
        }
        
        private static int GetFontSizeIndex(int value)
        {
            // Returns -1 when the size is not in the list, and SetFontSize turns that into an
            // ArgumentException.
            return FontManager.Singleton.FontSize.FindIndex(x => x == value);
        }

        [Serializable]
        public class SizeSelectedEvent : UnityEvent<int>
        {
            
        }
    }
}
