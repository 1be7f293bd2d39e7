/*
 * Text label that shows a time in seconds as hours, minutes and seconds, adding two decimals only
 * when the seconds have a fraction.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.TimelineBar
{
    public class TimelineTimeLabel : MonoBehaviour
    {
        private const string _TIME_FORMAT = "{0:D2}:{1:D2}:{2,2:00}";
        private const string _TIME_FORMAT_WITH_FLOAT_SECONDS = "{0:D2}:{1:D2}:{2,5:00.00}";

        /// <summary>
        /// Starting at -1 means the first SetTime call always formats, even for 0.
        /// </summary>
        private float _seconds = -1;
        private Text _text;

        private void Awake()
        {
            _text = GetComponent<Text>();
        }

        public void SetTime(float seconds)
        {
            if (Mathf.Approximately(_seconds, seconds))
            {
                return;
            }

            _seconds = seconds;
            var timeSpan = TimeSpan.FromSeconds(seconds);
            // Subtracts whole hours and minutes from the total, which leaves the seconds within
            // the minute along with their fraction. When that value equals TimeSpan's whole
            // Seconds, the integer format is used; otherwise the format with two decimals is used.
            float secondsInMinute = seconds - timeSpan.Hours * Constants.SECONDS_PER_HOUR - timeSpan.Minutes * Constants.SECONDS_PER_MINUTE;

            string timeFormat = Mathf.Approximately(secondsInMinute, timeSpan.Seconds) ? _TIME_FORMAT : _TIME_FORMAT_WITH_FLOAT_SECONDS;
            _text.text = string.Format(timeFormat,
                                        timeSpan.Hours,
                                        timeSpan.Minutes,
                                        secondsInMinute);
        }

        public void SetFontSize(int size)
        {
            if (_text.fontSize == size)
            {
                return;
            }

            _text.fontSize = size;
        }
    }
}
