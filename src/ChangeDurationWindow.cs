/*
 * Dialog for editing the current presentation's length as hours, minutes and seconds. ShowWindow
 * fills the fields from the current length rounded up to whole seconds and shows the minimum
 * length the presentation allows. Apply parses the fields and shows an alert for bad input or a
 * length under that minimum. A valid change is registered as an undo/redo pair and then applied.
 * Listeners on OnDurationChanged hear only when the stored length actually changes.
 */
using System;
using TelneMex.Internationalization;
using TelneMex.UI.Alerts;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TelneMex
{
    public class ChangeDurationWindow : UiWindow
    {
        private const int _SECONDS_PER_MINUTE = 60;
        private const int _MINUTES_PER_HOUR = 60;
        /// <summary>
        /// Receives the new length in seconds.
        /// </summary>
        public UnityAction<int> OnDurationChanged;
        private const string _MIN_DURATION_FORMATED_TEXT = "Minimum duration is: {0}";
        /// <summary>
        /// Length in whole seconds when the window was opened. If the entered total equals it,
        /// Apply only closes the window.
        /// </summary>
        private int _currentPresentationDuration;

        [FormerlySerializedAs("blockingMask")] [SerializeField] private GameObject _blockingMask;

        [FormerlySerializedAs("hourField")] [SerializeField]
        private InputField _hourField;

        [FormerlySerializedAs("minDurationLabel")] [SerializeField]
        private Text _minDurationLabel;

        [FormerlySerializedAs("minuteField")] [SerializeField]
        private InputField _minuteField;

        [FormerlySerializedAs("secondField")] [SerializeField]
        private InputField _secondField;

        /// <summary>
        /// 99 h 59 min 59 s expressed in seconds (99*3600 + 59*60 + 59 = 359999).
        /// </summary>
        private readonly int maxTime = 359999;
        /// <summary>
        /// ShowWindow replaces this with the presentation's own minimum, rounded up.
        /// </summary>
        private int _minimalPresentationDuration = Constants.MINIMAL_PRESENTATION_DURATION;

        [UsedImplicitly]
        public void Open()
        {
            ShowWindow();
        }

        [UsedImplicitly]
        public void Apply()
        {
            // Empty fields count as zero, so entering only 5 minutes gives 300 seconds.
            if (string.IsNullOrEmpty(_hourField.text))
            {
                _hourField.text = "0";
            }

            if (string.IsNullOrEmpty(_minuteField.text))
            {
                _minuteField.text = "0";
            }

            if (string.IsNullOrEmpty(_secondField.text))
            {
                _secondField.text = "0";
            }

            int hours;
            int minutes;
            int seconds;
            try
            {
                hours = Convert.ToInt32(_hourField.text);
                minutes = Convert.ToInt32(_minuteField.text);
                seconds = Convert.ToInt32(_secondField.text);
            }
            catch (ArgumentOutOfRangeException)
            {
                Alert.ShowErrorMessage(Localization.Localize("One or more fields is empty"));
                return;
            }
            catch (FormatException)
            {
                Alert.ShowErrorMessage(Localization.Localize("One or more fields contains unsupported symbols"));
                return;
            }
            catch (OverflowException)
            {
                Alert.ShowErrorMessage(Localization.Localize("One or more fields contains too large a number"));
                return;
            }

            // For example, 1 h, 2 min and 3 s give (1*60+2)*60+3 = 3723 seconds. Fields are not
            // range-checked one by one, so 90 minutes is taken as 5400 seconds.
            var duration = (hours * _MINUTES_PER_HOUR + minutes) * _SECONDS_PER_MINUTE + seconds;
            // Only the upper cap of maxTime has an effect here, because the lower bound is the
            // value itself.
            duration = Mathf.Clamp(duration, duration, maxTime);
            if (duration != _currentPresentationDuration)
            {
                // A length below the minimum shows an informational alert and keeps the window
                // open without changing anything.
                if (duration < _minimalPresentationDuration)
                {
                    var message =
                        Localization.Localize(
                            "Sorry, the length of the presentation can't be less than the length of your audio files or start time of last slide. The minimal acceptable length is {0}",
                            TimeUtils.UnixTimeStampToDateTimeString(_minimalPresentationDuration));
                    Alert.Build(AlertType.Simple)
                        .SetTitle("Information")
                        .SetText(message)
                        .Display();
                    return;
                }

                // Captures the old length so that undo can restore it. Both actions turn the undo
                // controller off around the change and turn it back on in finally, even if the
                // change throws.
                var previousDuration = _currentPresentationDuration;
                UnityAction redo = () =>
                {
                    UndoController.Singleton.SetEnabled(false);
                    try
                    {
                        ChangeDurationOn(duration);
                    }
                    finally
                    {
                        UndoController.Singleton.SetEnabled(true);
                    }
                };
                UnityAction undo = () =>
                {
                    UndoController.Singleton.SetEnabled(false);
                    try
                    {
                        ChangeDurationOn(previousDuration);
                    }
                    finally
                    {
                        UndoController.Singleton.SetEnabled(true);
                    }
                };
                // The pair is registered first; calling redo then applies the change for the first
                // time.
                UndoController.Singleton.Add(undo, redo);

                redo();
            }

            Close();
        }

        private void ChangeDurationOn(int duration)
        {
            var presentation = Presentations.Presentation.Current;
            // Compares the length rounded up before the change with the stored value after it. A
            // length of 120.4 gives 121, so setting 121 counts as no change and raises no event.
            var previousDuration = Mathf.CeilToInt(presentation.PresentationLength);
            presentation.PresentationLength = duration;
            if (Mathf.Approximately(presentation.PresentationLength, previousDuration))
            {
                return;
            }

            OnDurationChanged?.Invoke(duration);
        }

        [UsedImplicitly]
        public void Close()
        {
            HideWindow();
        }

        public override void ShowWindow()
        {
            base.ShowWindow();
            _blockingMask.SetActive(true);
            _hourField.Select();
            var presentation = Presentations.Presentation.Current;
            // The minimum is rounded up to whole seconds (61.2 becomes 62) and shown formatted by
            // TimeUtils.
            _minimalPresentationDuration = Mathf.CeilToInt(presentation.MinimalPresentationLength());
            _minDurationLabel.text =
                string.Format(_MIN_DURATION_FORMATED_TEXT,
                    TimeUtils.UnixTimeStampToDateTimeString(_minimalPresentationDuration));

            _currentPresentationDuration = Mathf.CeilToInt(Presentations.Presentation.Current.PresentationLength);
            // Splits the length by integer division: 3723 gives 3 seconds, 2 minutes and 1 hour.
            _secondField.text = (_currentPresentationDuration % _SECONDS_PER_MINUTE).ToString();
            _minuteField.text = ((_currentPresentationDuration / _SECONDS_PER_MINUTE) % _MINUTES_PER_HOUR).ToString();
            _hourField.text = (_currentPresentationDuration / _SECONDS_PER_MINUTE / _MINUTES_PER_HOUR).ToString();
        }

        public override void HideWindow()
        {
            _blockingMask.SetActive(false);
            base.HideWindow();
        }
    }
}
