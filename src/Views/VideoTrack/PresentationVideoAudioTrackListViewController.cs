/*
 * List view of a presentation's audio and video tracks that refreshes its cells when a track's
 * loudness, or a video track's behind flag, changes, and pushes edits made in cells back onto the
 * tracks. OnEnable subscribes to existing tracks and registers a container listener for video
 * tracks added later; DidAddAudioTrack covers audio tracks added later. Track subscriptions end
 * through TakeUntilDisable, and the listener is removed in OnDisable. InitializeCell wires each
 * cell's loudness editor, behind-flag editor and remove control, recording loudness edits and
 * removals with the UndoController.
 */
using TelneMex.UI.Common.LoopScrollView;
using TelneMex.Audio;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.Models.AudioTrack;
using TelneMex.Models.VideoTrack;
using TelneMex.Presentations;
using TelneMex.Views.Track;

namespace TelneMex.Views.VideoTrack
{
    public class PresentationVideoAudioTrackListViewController : VideoAudioListViewController
    {
        private class VideoTrackContainerListener : BasicContainerListener
        {
            private readonly PresentationVideoAudioTrackListViewController _manager;

            public VideoTrackContainerListener(PresentationVideoAudioTrackListViewController manager)
            {
                _manager = manager;
            }

            /// <summary>
            /// Ignores values that are not VideoTrackModel and keys that are not strings.
            /// </summary>
            public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
            {
                var track = value as VideoTrackModel;
                if (track == null)
                {
                    return;
                }

                var trackKey = key as string;
                if (trackKey == null)
                {
                    return;
                }

                // TakeUntilDisable(_manager) ties the subscription to the list component, so it
                // ends when the list is disabled rather than living as long as the listener.
                track.ReactiveLoudness.DistinctUntilChanged().TakeUntilDisable(_manager)
                    .Subscribe(_ => { _manager.ProtectedRefreshCells(); }, Debug.LogException);
            }
        }

        private IContainerListener _videoTrackListener;

        protected override void OnEnable()
        {
            base.OnEnable();

            foreach (var audioTrack in AudioTracks.Items)
            {
                audioTrack.ReactiveLoudness.DistinctUntilChanged().TakeUntilDisable(this)
                    .Subscribe(_ => { RefreshCells(); }, Debug.LogException);
            }


            var container = Presentation.Current.Container;
            foreach (var trackKey in VideoTrackKeys)
            {
                var track = container.Get<VideoTrackModel>(trackKey);
                track.ReactiveLoudness.DistinctUntilChanged().TakeUntilDisable(this)
                    .Subscribe(_ => { RefreshCells(); }, Debug.LogException);
                track.ReactiveBehindFlag.DistinctUntilChanged().TakeUntilDisable(this)
                     .Subscribe(_ => { RefreshCells(); }, Debug.LogException);
            }

            // The listener is created once and reused, so OnDisable unsubscribes the same instance
            // that OnEnable subscribed.
            _videoTrackListener = _videoTrackListener ?? new VideoTrackContainerListener(this);
            container.SubscriberManager.Subscribe<VideoTrackModel>(_videoTrackListener);
        }

        protected override void OnDisable()
        {
            // Only the container listener needs explicit removal; the per-track subscriptions end
            // on their own through TakeUntilDisable.
            Presentation.Current.Container.SubscriberManager.Unsubcribe<VideoTrackModel>(_videoTrackListener);

            base.OnDisable();
        }

        protected override void DidAddAudioTrack(AudioTrack track)
        {
            base.DidAddAudioTrack(track);

            track.ReactiveLoudness.DistinctUntilChanged().TakeUntilDisable(this)
                    .Subscribe(_ => { RefreshCells(); }, Debug.LogException);
        }

        protected void ProtectedRefreshCells()
        {
            RefreshCells();
        }

        protected override void InitializeCell(ILoopScrollViewCell viewCell)
        {
            var loudnessEditor = viewCell as ILoudnessEditor;
            var trackCell = viewCell as ITrackCell;
            if (loudnessEditor == null || trackCell == null)
            {
                return;
            }

            // Each distinct editor value goes straight to whichever track the cell shows at that
            // moment, so the change applies live while dragging; undo is recorded separately once
            // editing ends.
            loudnessEditor.Loudness.DistinctUntilChanged().Subscribe(
                loudness =>
                {
                    var loudnessTrack = trackCell.ReactiveTrack.Value as ILoudnessMutable;
                    if (loudnessTrack == null)
                    {
                        return;
                    }

                    loudnessTrack.Loudness = loudness;
                }, Debug.LogException);

            loudnessEditor.OnLoudnessEndEditEvent.AsObservable().Subscribe(prevValue =>
            {
                var loudnessTrack = trackCell.ReactiveTrack.Value as ILoudnessMutable;
                if (loudnessTrack == null)
                {
                    return;
                }

                // The end-edit event carries the value from before editing, and the current value
                // is captured here. With 0.2 before and 0.8 now, the first action sets 0.8 and the
                // second restores 0.2.
                var currentValue = loudnessTrack.Loudness;
                UndoController.Singleton.ExecuteAction(() => { loudnessTrack.Loudness = currentValue; },
                    () => { loudnessTrack.Loudness = prevValue; });
            }, Debug.LogException);

            var behindEditor = viewCell as IBehindFlagEditor;
            if (behindEditor != null)
            {
                behindEditor.BehindFlag.DistinctUntilChanged().Subscribe(value =>
                {
	                var behinfFlagTrack = trackCell.ReactiveTrack.Value as IBehindMutable;
	                if (behinfFlagTrack == null)
	                {
		                return;
	                }

	                behinfFlagTrack.IsBehind = value;
                }, Debug.LogException);
            }

			// Cells without a remove control stop here, after their loudness and behind-flag
			// wiring.
			var removeControlView = trackCell as IRemoveControlledCell;
			if (removeControlView == null)
			{
				return;
			}

			removeControlView.RemoveToObservable().Subscribe(_ =>
			{
				// Audio tracks are removed from the AudioTracks collection, while video tracks are
				// removed from the presentation container by UniqueIdentifier; undo puts each back
				// where it came from, a video track under the same key.
				var audioTrack = trackCell.ReactiveTrack.Value as AudioTrack;
				if (audioTrack != null)
				{
					var tracksCollection = AudioTracks;
					UndoController.Singleton.ExecuteAction(() => { tracksCollection.Remove(audioTrack); },
						() => { tracksCollection.Add(audioTrack); });
					
					return;
				}

				var videoTrack = trackCell.ReactiveTrack.Value as VideoTrackModel;
				if (videoTrack != null)
				{
					var container = Presentation.Current.Container;
					UndoController.Singleton.ExecuteAction(
						() => { container.Remove<VideoTrackModel>(videoTrack.UniqueIdentifier); },
						() => { container.Put(videoTrack, videoTrack.UniqueIdentifier); });
				}
			}, Debug.LogException);
        }
    }
}
