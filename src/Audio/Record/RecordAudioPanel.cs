/*
 * Shows a recording in progress: the elapsed time, a pause/resume toggle, and a level meter fed by
 * MicrophoneData change notifications from the main storage. ShowWindow selects the stored
 * microphone, starts a once-per-second label refresh and subscribes to the storage; HideWindow
 * undoes all three and stops recording. The stop button hides this window and opens
 * PlayerOfRecordedAudio with the recorded clip. StartRecordAnimation opens this panel after its
 * countdown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TelneMex.Core.Data;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TelneMex.Audio.Record
{
    public class RecordAudioPanel : UiWindow, IContainerListener
    {
        public static RecordAudioPanel Instance;
        private readonly MicrophoneStorage _microphoneStorage = new MicrophoneStorage();
        [SerializeField] private Slider _microphoneIndicator;

        [FormerlySerializedAs("panel")] [SerializeField] private GameObject _panel;

        [FormerlySerializedAs("pauseRecordLabel")] [SerializeField] private Text _pauseRecordLabel;

        [FormerlySerializedAs("recordingLabel")] [SerializeField] private Text _recordingLabel;

        private void Awake()
        {
            Instance = this;
        }

        private void UpdateRecordData()
        {
            // The label advances only while Unity reports the default device (null name) as
            // recording. RecordTime is read as seconds.
            if (Microphone.IsRecording(null))
            {
                var time = TimeSpan.FromSeconds(MicrophoneInput.Instance.RecordTime);
                _recordingLabel.text = $"{time.Hours:D2}h:{time.Minutes:D2}m:{time.Seconds:D2}s";
            }
        }

        [UsedImplicitly]
        public void PauseRecordHandler()
        {
            // PauseRecord(true) is called on every press, and the label and timer then follow the
            // resulting IsPaused state. The button therefore reads "Record" while paused and
            // "Pause" while recording.
            MicrophoneInput.Instance.PauseRecord(true);
            if (MicrophoneInput.Instance.IsPaused)
            {
                _pauseRecordLabel.text = "Record";
                CancelInvoke(nameof(UpdateRecordData));
            }
            else
            {
                _pauseRecordLabel.text = "Pause";
                InvokeRepeating(nameof(UpdateRecordData), 0, 1f);
            }
        }

        [UsedImplicitly]
        public void StopRecord()
        {
            // Recording is stopped before HideWindow, which stops it again. The player is shown
            // last so that it reads the finished clip's length.
            MicrophoneInput.Instance.StopRecord();
            CancelInvoke(nameof(UpdateRecordData));
            HideWindow();

            PlayerOfRecordedAudio.Instance.ShowWindow();
        }

        [SuppressMessage("ReSharper", "PossibleLossOfFraction")]
        public override void ShowWindow()
        {
            base.ShowWindow();
            _panel.SetActive(true);
            // Uses the name that MicrophonePanel saved before the countdown.
            MicrophoneInput.Instance.UpdateMicrophone(_microphoneStorage.CurrentMicrophoneName);

            _pauseRecordLabel.text = "Pause";
            InvokeRepeating(nameof(UpdateRecordData), 0, 1f);
            // Paired with the Unsubcribe in HideWindow; without that call the panel would keep
            // receiving level updates while hidden.
            Configuration.MainStorage.SubscriberManager.Subscribe<MicrophoneData>(this);
        }

        public override void HideWindow()
        {
            _panel.SetActive(false);
            MicrophoneInput.Instance.StopRecord();
            CancelInvoke(nameof(UpdateRecordData));
            base.HideWindow();
            Configuration.MainStorage.SubscriberManager.Unsubcribe<MicrophoneData>(this);
        }

        public override void OnSpaceKeyCode()
        {
            PauseRecordHandler();
        }

        /// <summary>
        /// Additions, removals and errors from the storage are ignored; only modifications drive
        /// the meter.
        /// </summary>
        public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
        {
        }

        public void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value)
        {
            // Only MicrophoneData values are used. LevelMax is applied as a position within the
            // slider range, where 0 is its minimum and 1 its maximum.
            if (!(value is MicrophoneData md))
            {
                return;
            }

            _microphoneIndicator.normalizedValue = md.LevelMax;
        }

        public void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
        {
        }

        public void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type)
        {
        }
    }
}
