/*
 * Shows a color swatch that opens the shared color picker when clicked and passes every picked
 * color back into the swatch and out through an inspector event. OnOpenColorPickerClick fires the
 * open event first, then gives the picker the current swatch color, UpdateColor as the change
 * callback and the exit event as the close callback.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TelneMex.UI.Common
{
    public class ColorSelectionButton : MonoBehaviour
    {
        [SerializeField]
        private Image _previewImage;

        [SerializeField]
        [CanBeNull]
        private ChangedColorEvent _onColorChangedCallback;
        
        [SerializeField]
        [CanBeNull]
        private CloseWindowEvent _onExitCallback;
        
        [SerializeField]
        [CanBeNull]
        private OpenWindowEvent _onOpenColorPicker;

        public void SetColor(Color value)
        {
            // Skips the assignment when the swatch already has this color, so repeated picker
            // updates with the same value leave the Image untouched.
            if (_previewImage.color == value)
            {
                return;
            }
            _previewImage.color = value;
        }

        [UsedImplicitly]
        public void OnOpenColorPickerClick()
        {
            var controller = ColorPicker.ColorPickerHandler.Instance;
            _onOpenColorPicker?.Invoke();
            controller.Show(_previewImage.color, UpdateColor, _onExitCallback.Invoke);
        }

        private void UpdateColor(Color color)
        {
            SetColor(color);
            _onColorChangedCallback?.Invoke(color);
        }

        [Serializable]
        public class ChangedColorEvent : UnityEvent<Color>
        {
        }

        [Serializable]
        public class OpenWindowEvent : UnityEvent
        {
        }
        
        [Serializable]
        public class CloseWindowEvent : UnityEvent
        {
        }
    }
}
