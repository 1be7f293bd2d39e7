// SKELETON
using System;
using UnityEngine;

namespace TelneMex.UI.ColorPicker
{
    public class ColorPickerHandler : MonoBehaviour
    {
        public static ColorPickerHandler Instance { get; private set; }

        public void Show(Color color, Action<Color> onChange, Action onExit) => throw new NotImplementedException();

        public void Close() => throw new NotImplementedException();
    }
}
