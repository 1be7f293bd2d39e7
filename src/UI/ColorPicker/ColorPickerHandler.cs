using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.ColorPicker
{
    /// <summary>
    /// The colour picker window: a colour typed in its hex field goes to the caller at once; closing it ends the pick.
    /// </summary>
    public class ColorPickerHandler : MonoBehaviour
    {
        public static ColorPickerHandler Instance { get; private set; }

        [SerializeField] private GameObject _window;
        [SerializeField] private InputField _hexField;
        [SerializeField] private Image _preview;

        private Action<Color> _onChange;
        private Action _onExit;

        private void Awake()
        {
            Instance = this;
        }

        public void Show(Color color, Action<Color> onChange, Action onExit)
        {
            _onChange = onChange;
            _onExit = onExit;
            _preview.color = color;
            _hexField.text = "#" + ColorUtility.ToHtmlStringRGB(color);
            _window.SetActive(true);
        }

        /// <summary>
        ///     The hex field's end of edit: a colour that parses goes to the caller, any other text is put back.
        /// </summary>
        [UsedImplicitly]
        public void OnHexEntered(string value)
        {
            Color color;
            if (!ColorUtility.TryParseHtmlString(value.StartsWith("#") ? value : "#" + value, out color))
            {
                _hexField.text = "#" + ColorUtility.ToHtmlStringRGB(_preview.color);
                return;
            }

            _preview.color = color;
            _onChange?.Invoke(color);
        }

        public void Close()
        {
            _window.SetActive(false);
            var onExit = _onExit;
            _onChange = null;
            _onExit = null;
            onExit?.Invoke();
        }
    }
}
