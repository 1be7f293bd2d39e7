/*
 * Plays back the clip held by MicrophoneInput's audio source, shows the elapsed time in a label
 * and slider, and lets the user re-record or import the clip. While playback runs, PlayAudio is
 * invoked every second to advance a whole-second counter and to detect the end of playback, which
 * calls Stop to reset the UI. Importing writes the clip to a WAV file in the temporary cache and
 * passes its URI to the current presentation's AudioManager. RecordAudioPanel.StopRecord opens
 * this window.
 */
using System;
using System.IO;
using TelneMex.Models.Audio;
using TelneMex.Plugins;
using TelneMex.Utils;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TelneMex.Audio.Record
{
    public class PlayerOfRecordedAudio : UiWindow
    {
        public static PlayerOfRecordedAudio Instance;

        [FormerlySerializedAs("panel")] [SerializeField] private GameObject _panel;

        /// <summary>
        /// Seconds elapsed since Play, counted by PlayAudio ticks rather than read from the audio
        /// source; Stop resets it to zero.
        /// </summary>
        private int _playedSeconds;

        [FormerlySerializedAs("playStopLabel")] [SerializeField] private Text _playStopLabel;

        [FormerlySerializedAs("progressBar")] [SerializeField] private Slider _progressBar;

        [FormerlySerializedAs("progressLabel")] [SerializeField] private Text _progressLabel;

        private void Awake()
        {
            Instance = this;
        }

        public void PlayStopAudio()
        {
            if (MicrophoneInput.Instance.MicrophoneSource.isPlaying)
            {
                Stop();
            }
            else
            {
                _playStopLabel.text = "Stop";
                // The first tick runs immediately (delay 0) and shows 00h:00m:00s, then one tick
                // follows each second.
                InvokeRepeating(nameof(PlayAudio), 0, 1f);
                MicrophoneInput.Instance.MicrophoneSource.Play();
            }
        }

        private void Stop()
        {
            _playStopLabel.text = "Play";
            MicrophoneInput.Instance.MicrophoneSource.Stop();
            CancelInvoke(nameof(PlayAudio));
            _playedSeconds = 0;
            // Shows 00h:00m:00s because the counter was just reset.
            var time = TimeSpan.FromSeconds(_playedSeconds);
            _progressLabel.text = $"{time.Hours:D2}h:{time.Minutes:D2}m:{time.Seconds:D2}s";
            _progressBar.value = _playedSeconds;
        }

        public void RerecordAudio()
        {
            Stop();
            _panel.SetActive(false);
            MicrophonePanel.Instance.ShowWindow();
        }

        private void PlayAudio()
        {
            // When the source stops by itself at the end of the clip, the next tick resets the UI.
            // Otherwise the label shows the count before it is incremented, so the third tick
            // reads "Playing: 00h:00m:02s".
            if (!MicrophoneInput.Instance.MicrophoneSource.isPlaying)
            {
                Stop();
                Debug.Log("Stop");
                return;
            }

            var time = TimeSpan.FromSeconds(_playedSeconds);
            _progressLabel.text = "Playing: " + $"{time.Hours:D2}h:{time.Minutes:D2}m:{time.Seconds:D2}s";
            _progressBar.value = _playedSeconds;
            _playedSeconds++;
        }

        [UsedImplicitly]
        public void ImportAudio()
        {
            Stop();
            AudioActivityIndicator.Instance.ShowHide(true);
            // The file name comes from the clip name: a clip named "rec" is saved to
            // <temporaryCachePath>/Audio/rec.wav. If the save fails, the indicator is hidden and
            // the window stays open.
            var wavFile = $"Audio/{MicrophoneInput.Instance.MicrophoneSource.clip.name}.wav";
            var path = Path.Combine(Application.temporaryCachePath, wavFile);
            var success = SaveAudioClip.Save(path, MicrophoneInput.Instance.MicrophoneSource.clip);
            if (!success)
            {
                AudioActivityIndicator.Instance.ShowHide(false);
                return;
            }

            HideWindow();
            var audioManager = Presentations.Presentation.Current.AudioManager;
            audioManager.Import(new Uri(path), AudioTrackHelper.DidImportAudio, null);
            AudioActivityIndicator.Instance.ShowHide(false);
        }

        public override void ShowWindow()
        {
            base.ShowWindow();
            _panel.SetActive(true);
            // The slider range is the clip length in seconds, the same unit as _playedSeconds.
            _progressBar.maxValue = MicrophoneInput.Instance.MicrophoneSource.clip.length;
        }

        public override void HideWindow()
        {
            Stop();
            _panel.SetActive(false);
            base.HideWindow();
        }

        /// <summary>
        /// The Space key toggles playback.
        /// </summary>
        public override void OnSpaceKeyCode()
        {
            PlayStopAudio();
        }
    }
}
