/*
 * Collects the settings of one alert and shows it. The constructor fixes how many buttons there
 * are from the alert type and fills in their default labels. The chained setters change the title,
 * text, labels and callbacks. Display and Dismiss run their work on the main thread through
 * TaskUtil. Display creates an AlertWindow, and Dismiss destroys it. A button press runs its
 * stored callback and then dismisses the alert.
 */
using TelneMex.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelneMex.UI.Alerts
{
    /// <summary>
    /// The settings of one alert; Display makes a root object "Alert" with the title, the text and one
    /// button per answer (Simple: 1, YesNo: 2, YesNoCancel: 3) on the main thread.
    /// </summary>
    public class AlertView : IAlertView
    {
        private readonly AlertType _type;
        /// <summary>
        /// Its length is the button count: 1 for Simple, 2 for YesNo, and 3 for any other type.
        /// </summary>
        private readonly string[] _buttonTexts;
        /// <summary>
        /// Always three slots, so a callback can be set for a button the type does not show; it is
        /// then never called.
        /// </summary>
        private readonly UnityAction[] _callbacks = new UnityAction[3];
        private string _title = string.Empty;
        private string _text = string.Empty;
        /// <summary>
        /// Assigned on the main thread inside Display; it stays null until that has run.
        /// </summary>
        private AlertWindow _window;

        public AlertView(AlertType type)
        {
            _type = type;
            _buttonTexts = type == AlertType.Simple
                ? new[] { Constants.OK }
                : type == AlertType.YesNo
                    ? new[] { Constants.YES_BUTTON, Constants.NO_BUTTON }
                    : new[] { Constants.YES_BUTTON, Constants.NO_BUTTON, Constants.CANCEL_BUTTON };
        }

        public IAlertView SetBackground(Image image)
        {
            return this;
        }

        public IAlertView SetTitle(string value)
        {
            _title = value;
            return this;
        }

        public IAlertView SetText(string value)
        {
            _text = value;
            return this;
        }

        public IAlertView SetText(string format, params object[] args)
        {
            // string.Format throws on a malformed format string or a missing argument.
            _text = string.Format(format, args);
            return this;
        }

        public IAlertView SetFirstButtonText(string value) => SetButtonText(0, value);

        public IAlertView SetSecondButtonText(string value) => SetButtonText(1, value);

        public IAlertView SetThirdButtonText(string value) => SetButtonText(2, value);

        public IAlertView SetFirstButtonCallback(UnityAction callbackHandler) => SetCallback(0, callbackHandler);

        public IAlertView SetSecondButtonCallback(UnityAction callbackHandler) => SetCallback(1, callbackHandler);

        public IAlertView SetThirdButtonCallback(UnityAction callbackHandler) => SetCallback(2, callbackHandler);

        public void Display()
        {
            // The window is built from the field values at the moment this runs on the main
            // thread, not when Display is called.
            TaskUtil.RunInMainThread(() => _window = AlertWindow.Create(this, _title, _text, _buttonTexts));
        }

        public void Dismiss()
        {
            // Running on the main thread keeps the destroy after a pending Display, so Dismiss
            // right after Display still finds the window.
            TaskUtil.RunInMainThread(() =>
            {
                if (_window != null)
                {
                    Object.Destroy(_window.gameObject);
                }
            });
        }

        internal void ButtonClicked(int index)
        {
            // A slot with no callback is skipped, but the alert still closes.
            _callbacks[index]?.Invoke();
            Dismiss();
        }

        private IAlertView SetButtonText(int index, string value)
        {
            // Labels past the button count are ignored; for YesNo, SetThirdButtonText changes
            // nothing.
            if (index < _buttonTexts.Length)
            {
                _buttonTexts[index] = value;
            }
            return this;
        }

        private IAlertView SetCallback(int index, UnityAction callback)
        {
            _callbacks[index] = callback;
            return this;
        }
    }
}
