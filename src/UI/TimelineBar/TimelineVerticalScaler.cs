/*
 * Sizes the timeline's track area to show up to three track rows. Enabling subscribes to audio
 * track additions and removals, and to the presentation container for VideoTrackModel changes;
 * each event only sets a flag. LateUpdate then sets the preferred height once per flagged frame:
 * min height plus one row height per audio or video track, capped at _MAX_AUDIO_ROW_COUNT rows.
 */
using System.Linq;
using TelneMex.Audio;
using TelneMex.Core.Data;
using TelneMex.Models.AudioTrack;
using TelneMex.Models.VideoTrack;
using TelneMex.Presentations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.TimelineBar
{
    public class TimelineVerticalScaler : MonoBehaviour
    {
        private const int _MAX_AUDIO_ROW_COUNT = 3;
        private const float _CELL_HEIGHT = 52.0f;

        private bool _isRequireRefresh;
        
        private LayoutElement _layout;
        
        private IContainerListener _videoTrackContainerListener;

        private LayoutElement Layout
        {
            get
            {
                if (_layout == null)
                {
                    _layout = GetComponent<LayoutElement>();
                }
                return _layout;
            }
        }

        private void OnEnable()
        {
            _isRequireRefresh = true;

            AudioTracksData tracks = Presentation.Current.AudioTracks;
            tracks.TrackWasAddedAction += DidAddTrack;
            tracks.TrackWasRemovedAction += DidRemoveTrack;

            // The listener is created once and kept, so OnDisable unsubscribes the same instance
            // that was subscribed.
            _videoTrackContainerListener = _videoTrackContainerListener ?? new VideoTrackContainerListener(this);

            Presentation.Current.Container.SubscriberManager.Subscribe<VideoTrackModel>(_videoTrackContainerListener);
        }

        private void OnDisable()
        {
            AudioTracksData tracks = Presentation.Current.AudioTracks;
            tracks.TrackWasAddedAction -= DidAddTrack;
            tracks.TrackWasRemovedAction -= DidRemoveTrack;

            Presentation.Current.Container.SubscriberManager.Unsubcribe<VideoTrackModel>(_videoTrackContainerListener);
        }

        private void LateUpdate()
        {
            if (!_isRequireRefresh)
            {
                return;
            }
            _isRequireRefresh = false;
            
            int videoTrackCount = Presentation.Current.Container.Query<VideoTrackModel>().Count();
            // Example: a min height of 20 with two audio and two video tracks gives min(4, 3) = 3
            // rows, so the height is 20 + 3 × 52 = 176.
            Layout.preferredHeight = Layout.minHeight + _CELL_HEIGHT * Mathf.Min(Presentation.Current.AudioTracks.Count + videoTrackCount, _MAX_AUDIO_ROW_COUNT);
        }

        private void DidAddTrack(AudioTrack track)
        {
            _isRequireRefresh = true;
        }

        private void DidRemoveTrack(AudioTrack track, int index)
        {
            _isRequireRefresh = true;
        }

        /// <summary>
        /// Container listener that ignores everything but VideoTrackModel. Additions are filtered
        /// by the value's type and removals by the passed type, because no value comes with a
        /// removal. It sets the owner's refresh flag directly.
        /// </summary>
        private class VideoTrackContainerListener : BasicContainerListener
        {
            private readonly TimelineVerticalScaler _manager;

            public VideoTrackContainerListener(TimelineVerticalScaler manager)
            {
                _manager = manager;
            }
            
            public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
            {
                if (!(value is VideoTrackModel))
                {
                    return;
                }

                _manager._isRequireRefresh = true;
            }

            public override void ObjectWasRemoved<TKey>(object sender, TKey key, System.Type type)
            {
                if (type != typeof(VideoTrackModel))
                {
                    return;
                }

                _manager._isRequireRefresh = true;
            }
        }
    }
}
