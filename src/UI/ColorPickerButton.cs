/*
 * A colour swatch that opens the shared colour picker with its current colour. OnOpenColorPicker
 * runs first, and then the picker opens. Each colour chosen repaints the swatch before being
 * passed to OnColorChangedCallback. The exit callback goes straight to the picker.
 */
using System;
using JetBrains.Annotations;
using TelneMex.UI.ColorPicker;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI
{
    /// <summary>
    /// A colour swatch that opens the colour picker; the owner sets the callbacks in code.
    /// </summary>
    public class ColorPickerButton : MonoBehaviour
    {
        [SerializeField] private Image _previewImage;

        /// <summary>
        /// Write-only; the swatch colour is what the picker opens with.
        /// </summary>
        public Color SelectedColor
        {
            set { _previewImage.color = value; }
        }

        public Action OnOpenColorPicker;
        public Action<Color> OnColorChangedCallback;
        public Action OnExitCallback;

        [UsedImplicitly]
        public void OnOpenColorPickerClick()
        {
            OnOpenColorPicker?.Invoke();
            // Needs ColorPickerHandler.Instance, which is set in that handler's Awake.
            ColorPickerHandler.Instance.Show(_previewImage.color, color =>
            {
                _previewImage.color = color;
                // The callback is read on each change, so a handler assigned while the picker is
                // open is still used.
                OnColorChangedCallback?.Invoke(color);
            }, OnExitCallback);
        }
    }
}
