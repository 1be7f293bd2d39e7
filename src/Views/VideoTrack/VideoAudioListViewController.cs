/*
 * Extends the audio track list so one loop scroll view shows both audio and video rows. Rows below
 * AudioTracks.Count + 1 go to the base class; later rows show video tracks in the order the
 * container query yields their keys. While enabled, a listener on the presentation container
 * recounts rows when a video track with a string key is added and drops one row when one is
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelneMex.Core.Data;
using TelneMex.Models.Video;
using TelneMex.Models.VideoTrack;
using TelneMex.Pixabay;
using TelneMex.Presentations;
using UnityEngine;

using UnityEngine.UI;

namespace TelneMex.Views.VideoTrack
{
    public abstract class VideoAudioListViewController : TelneMex.UI.TimelineBar.AudioTrackListViewController  {	
	    
	    protected IEnumerable<string> VideoTrackKeys => Presentation.Current.Container.Query<VideoTrackModel>();

        protected override void OnEnable()
        {
            base.OnEnable();
            
            var container = Presentation.Current.Container;

            UpdateCellCount();

            // The listener is created once and reused, so OnDisable unsubscribes the same instance
            // that OnEnable subscribed.
            _videoTrackListener = _videoTrackListener ?? new VideoTrackContainerListener(this);

            container.SubscriberManager.Subscribe<VideoTrackModel>(_videoTrackListener);
        }

        protected override void OnDisable()
        {
            var container = Presentation.Current.Container;

            container.SubscriberManager.Unsubcribe<VideoTrackModel>(_videoTrackListener);

            base.OnDisable();
        }

        protected override void UpdateCellCount()
        {
            // For example, 2 video and 3 audio tracks give 6 rows: rows 0 to 3 belong to the base
            // class and rows 4 and 5 are video.
            var count = VideoTrackKeys.Count() + AudioTracks.Count + 1;

            var loop = ScrollRect;

            // A negative total count is left as is, with no refill.
            if (loop.totalCount < 0)
            {
                return;
            }
            
            // An unchanged count skips the refill and the scroll update.
            if (loop.totalCount == count)
            {
                return;
            }

            loop.totalCount = count;
            loop.RefillCells();
            
            UpdateScroll();
        }

        /// <summary>
        /// Removes one row without recounting the container, and is used for both audio and video
        /// removals. The count never goes below zero.
        /// </summary>
        private  void RemoveTrack()
        {
            var loop = ScrollRect;
            if (loop.totalCount > 0)
            {
                loop.totalCount--;
            }
            
            loop.RefillCells();
            
            UpdateScroll();
        }

        protected override void DidRemoveAudioTrack(TelneMex.Models.AudioTrack.AudioTrack track, int index)
        {
            RemoveTrack();
        }

        public override TelneMex.UI.Common.LoopScrollView.ILoopScrollViewCell ProvideCell(TelneMex.UI.Common.LoopScrollView.LoopScrollViewController loopScroll, int index)
        {
            // With 3 audio tracks countAudio is 4, so index 4 is the first video row.
            var countAudio = AudioTracks.Count + 1;

            // if it's audio
            if (index < countAudio)
            {
                return base.ProvideCell(loopScroll, index);
            }

            // Reuses a pooled video cell when one is free; otherwise it instantiates the prefab
            // and initializes it once.
            var cell = loopScroll.DequeueReusableCell(_videoCellReuseIdentifier);

            if (cell == null)
            {
                cell = Instantiate(_videoCellPrefabSource).GetComponent<TelneMex.UI.Common.LoopScrollView.ILoopScrollViewCell>();

                InitializeCell(cell);
            }

            return cell;
        }

        public override void ProvideData(TelneMex.UI.Common.LoopScrollView.ILoopScrollViewCell sender, int index)
        {
            var countAudio = AudioTracks.Count + 1;

            // if it's audio
            if (index < countAudio)
            {
                base.ProvideData(sender, index);

                return;
            }

            var viewCell = sender as TelneMex.Views.Track.ITrackCell;
            // Keys are queried again on every call. Row 5 with countAudio 4 reads keys[1].
            var keys = VideoTrackKeys.ToArray();
            var videoTrack = Presentation.Current.Container.Get<VideoTrackModel>(keys[index - countAudio]);

            viewCell.ReactiveTrack.Value = videoTrack;
        }
        
    
	    [SerializeField]
	    private GameObject _videoCellPrefabSource;
	    
	    [SerializeField]
	    private string _videoCellReuseIdentifier = "VideoTrack";
	    
	    private IContainerListener _videoTrackListener;
 
	    private class VideoTrackContainerListener : BasicContainerListener
	    {
		    public VideoTrackContainerListener(VideoAudioListViewController manager)
		    {
			    _manager = manager;
		    }
		    
		    public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
		    {
			    // Additions of other value types or non-string keys do not change the row count.
			    if (value as VideoTrackModel == null)
			    {
				    return;
			    }

			    if (key as string == null)
			    {
				    return;
			    }
			    
			    _manager.UpdateCellCount();
		    }

		    public override void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
		    {
			    // The type must match exactly, so subclasses of VideoTrackModel are ignored.
			    if (!type.Equals(typeof(VideoTrackModel)))
			    {
				    return;
			    }
			    
			    if (key as string == null)
			    {
				    return;
			    }
			    
			    _manager.RemoveTrack();
		    }
		    
		    private readonly VideoAudioListViewController _manager;
	    }
	}
}
