// SKELETON
using System;
using UnityEngine;

namespace TelneMex.UI
{
    public class ColorPickerButton : MonoBehaviour
    {
        public Color SelectedColor
        {
            set => throw new NotImplementedException();
        }

        public Action OnOpenColorPicker;
        public Action<Color> OnColorChangedCallback;
        public Action OnExitCallback;

        public void OnOpenColorPickerClick() => throw new NotImplementedException();
    }
}
