/*
 * Collects each audio source of the current presentation as a pair of file path and timing track,
 * then hands the list to AudioMixer to render one file of the given total length. Sources are
 * taken in order from the presentation's audio tracks, then slide transition sounds, then playable
 * components that expose audio through IContainAudio. Entries whose description or file path
 * cannot be resolved are dropped. GenerateAsync is a coroutine, so the mixer starts only after
 * each component has been queried in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelneMex.Models.AudioTrack;
using TelneMex.Models.Track;
using TelneMex.UI.Slides;
using TelneMex.ViewModels;
using UniRx;
using UnityEngine;

namespace TelneMex.Audio
{
    public class TimelineAudioGenerator : MonoBehaviour
    {
        private AudioMixer _mixer;

        private void Awake()
        {
            _mixer = new AudioMixer();
        }

        public IEnumerator GenerateAsync(string finalFilename, float wholeTime)
        {
            var audioManager = Presentations.Presentation.Current.AudioManager;
            // Tracks whose audio description or path lookup returns null are skipped without
            // notice.
            var fileList = Presentations.Presentation.Current.AudioTracks.Items.Select(track => new
                {track, desc = audioManager.GetAudioDescription(track.AudioIdentifier)})
                .Where(a => a.desc != null)
                .Select(a => new
                {
                    a.track,
                    a.desc,
                    audioFilePath = audioManager.GetPath(a.desc)
                }).Where(a => a.audioFilePath != null).Select(a => new KeyValuePair<string, ITrack>(a.audioFilePath, a.track)).ToList();
            // Slides with a non-empty transition sound get a synthetic track that starts at the
            // slide's start time, lasts for the slide's duration and uses the presentation's sound
            // volume.
            fileList.AddRange(SlidesManager.Instance.Collection.InstalledData
                .Where(data => !string.IsNullOrEmpty(data.TransitionAudioId))
                .Select(data => new {data, desc = audioManager.GetAudioDescription(data.TransitionAudioId)})
                .Where(a => a.desc != null)
                .Select(a => new
                {
                    a.data,
                    a.desc,
                    audioFilePath = audioManager.GetPath(a.desc)
                }).Where(a => a.audioFilePath != null)
                .Select(a => new KeyValuePair<string, ITrack>(a.audioFilePath, SlideTrack.FromSlideData(a.data))));
            foreach (var component in PreviewPlayerProxy.Mediator.PlayableComponents)
            {
                if (!(component is IContainAudio audioContainer))
                {
                    continue;
                }

                // Wrapping the synchronous GetAudio call in a micro-coroutine observable lets the
                // loop yield until that component's list has been appended, one component at a
                // time.
                var audioListObservable = Observable.FromMicroCoroutine<IEnumerable<KeyValuePair<string, ITrack>>>(
                    observer => GetAudioAsync(audioContainer, observer));
                audioListObservable.Subscribe(list => { fileList.AddRange(list); });
                yield return audioListObservable.ToYieldInstruction();
            }

            // Waits for the mixer to finish before the coroutine completes.
            yield return _mixer.StartProcessAsync(wholeTime, fileList, finalFilename);
        }

        private static IEnumerator GetAudioAsync(IContainAudio audioContainer,
            IObserver<IEnumerable<KeyValuePair<string, ITrack>>> observer)
        {
            observer.OnNext(audioContainer.GetAudio());
            observer.OnCompleted();
            yield return null;
        }

        /// <summary>
        /// Timing-only track for slide transition audio that also carries a Loudness value through
        /// ILoudness.
        /// </summary>
        private class SlideTrack : ITrack, ILoudness
        {
            public static ITrack FromSlideData(SlideData slideData)
            {
                var result = new SlideTrack();
                result.Offset = slideData.StartTime;
                result.Duration = slideData.Duration;
                result.Loudness = Presentations.Presentation.Current.SoundsVolume;
                return result;
            }

            public float Offset { get; private set; }
            public float Duration { get; private set; }
            public float Loudness { get; private set; }
        }
    }
}
