/*
 * Track cell with a loudness slider that follows the bound track's loudness and publishes user
 * changes through Loudness. When the track changes, the slider is set from the track, and a track
 * that has a reactive loudness keeps it updated after that. Moving the slider writes Loudness, and
 * the end of a drag fires OnLoudnessEndEditEvent with the value from before the drag. While the
 * slider is pressed, a popup spawned from a template shows the current loudness and is destroyed
 * on release.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using TelneMex.Views.Track;
using TelneMex.UI.FullScreenProgressbar;
using System;

namespace TelneMex.Audio
{
    public class AudioViewCell : TrackCell, ILoudnessEditor
    {
        private const string _REUSE_IDENTIFIER = "AudioTrack";

        [SerializeField]
        private VolumePopup _loudnessPopupTemplate;

        [SerializeField]
        private Slider _loudnessSlider;

        [SerializeField]
        private ReleaseSliderEvent _onLoudnessEndEditEvent = new ReleaseSliderEvent();

        /// <summary>
        /// Slider value captured at drag start, reported when the drag ends.
        /// </summary>
        private float _backupLoudnessValue;

        private ReactiveProperty<float> _loudness;

        private VolumePopup _loudnessPopupInstance;

        /// <summary>
        /// Subscription to the current track's reactive loudness, disposed when another track is
        /// bound so that only one track drives the slider.
        /// </summary>
        private IDisposable _loudnessSubscription;

        public override string ReuseIdentifier
        {
            get { return _REUSE_IDENTIFIER; }
        }

        public ReactiveProperty<float> Loudness
        {
            // Created lazily on first access, so it exists even if Awake has not run.
            get { return _loudness ?? (_loudness = new ReactiveProperty<float>()); }
        }

        public ReleaseSliderEvent OnLoudnessEndEditEvent
        {
            get { return _onLoudnessEndEditEvent ?? (_onLoudnessEndEditEvent = new ReleaseSliderEvent()); }
        }

        protected override void Awake()
        {
            base.Awake();

            // Setting the slider value also raises its value-changed stream, so track loudness
            // reaches Loudness through the subscription below.
            ReactiveTrack.Subscribe(track =>
                                    {
                                        if (_loudnessSubscription != null)
                                        {
                                            _loudnessSubscription.Dispose();
                                        }

                                        // if not  reactive changed, set value manually
                                        var audioTrack = track as Models.AudioTrack.ILoudness;
                                        // Mathf.Approximately skips setting a value the slider
                                        // already has, which avoids a redundant value-changed
                                        // notification.
                                        if (audioTrack != null &&
                                            !Mathf.Approximately(_loudnessSlider.value, audioTrack.Loudness))
                                        {
                                            _loudnessSlider.value = audioTrack.Loudness;
                                        }

                                        var loudness = track as Models.AudioTrack.IReactiveLoudness;
                                        if (loudness != null)
                                        {
                                            _loudnessSubscription =
                                                loudness.ReactiveLoudness.Subscribe(value =>
                                                                                    {
                                                                                        _loudnessSlider.value = value;
                                                                                    });
                                        }
                                    }, Debug.LogException);

            // Every slider movement, from the user or from the track subscriptions above, is
            // pushed into Loudness.
            _loudnessSlider.OnValueChangedAsObservable().Subscribe(value =>
                                                                   {
                                                                       Loudness.Value = value;
                                                                   }, Debug.LogException);

            _loudnessSlider.OnBeginDragAsObservable().Subscribe(value =>
                                                                {
                                                                    _backupLoudnessValue = _loudnessSlider.value;
                                                                }, Debug.LogException);

            _loudnessSlider.OnEndDragAsObservable()
                           .Subscribe(value =>
                                      {
                                          // The event carries the pre-drag value, not the final
                                          // one; the new value is already in Loudness.
                                          OnLoudnessEndEditEvent.Invoke(_backupLoudnessValue);
                                      }, Debug.LogException);

            _loudnessSlider.OnPointerDownAsObservable()
                           .Subscribe(value =>
                                      {
                                          // Without a template, pressing the slider shows no
                                          // popup.
                                          if (_loudnessPopupTemplate == null)
                                          {
                                              return;
                                          }

                                          _loudnessPopupInstance =
                                              Instantiate(_loudnessPopupTemplate, transform);

                                          // TakeUntilDestroy ends this subscription when the popup
                                          // is destroyed on pointer up; because a ReactiveProperty
                                          // sends its current value on subscribe, the popup shows
                                          // the level at once.
                                          Loudness.TakeUntilDestroy(_loudnessPopupInstance)
                                                  .Subscribe(loudness =>
                                                             {
                                                                 // The loudness is shown as progress within the range
                                                                 // 0..1.
                                                                 _loudnessPopupInstance.SetVolume(
                                                                                                  new
                                                                                                      PercentProgress(0, 1,
                                                                                                                      loudness));
                                                             }, Debug.LogException);
                                      }, Debug.LogException);

            _loudnessSlider.OnPointerUpAsObservable()
                           .Subscribe(value =>
                                      {
                                          // Unity's null check also treats an already destroyed
                                          // popup as null, so repeated releases do nothing.
                                          if (_loudnessPopupInstance == null)
                                          {
                                              return;
                                          }

                                          Destroy(_loudnessPopupInstance.gameObject);
                                      }, Debug.LogException);
        }
    }
}
