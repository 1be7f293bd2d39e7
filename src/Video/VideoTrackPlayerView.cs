/*
 * Supplies video-track audio to the editor's export. While enabled, the component sits in the
 * preview player's playable list. Play, Pause and Stop do nothing, and Prepare completes at once.
 * GetAudio pairs each video track whose video has an audio track with that audio file's path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Models.Track;
using TelneMex.Models.Video;
using TelneMex.Models.VideoTrack;
using TelneMex.Presentations;
using TelneMex.Settings;
using TelneMex.ViewModels;
using TelneMex.Views.Video;
using UniRx;
using UnityEngine;

namespace TelneMex.Video
{
	/// <summary>
	/// The editor's video layer: registered with the preview player while enabled, it gives the export the
	/// sound of the video tracks. No frames are decoded here, so playing and seeking have nothing to do.
	/// </summary>
	public class VideoTrackPlayerView : MonoBehaviour, IPlayable, IContainAudio, ICanPrepareForTime, IVisibleInEditTimelineMode
	{
		[SerializeField] private GameObject _videoManagerObject;

		[SerializeField] private GameObject _view;

		private IVideoManager _videoManager;

		private void Awake()
		{
			// Needs a component implementing IVideoManager on the referenced object; GetAudio uses
			// it to resolve paths.
			_videoManager = _videoManagerObject.GetComponent<IVideoManager>();
		}

		private void OnEnable()
		{
			// Together with OnDisable, this keeps the player's list limited to enabled instances.
			PreviewPlayerProxy.Mediator.PlayableComponents.Add(this);
		}

		private void OnDisable()
		{
			PreviewPlayerProxy.Mediator.PlayableComponents.Remove(this);
		}

		public void Play()
		{
		}

		public void Pause()
		{
		}

		public void Stop()
		{
		}

		public IObservable<Unit> Prepare(float seconds)
		{
			// Emits one Unit and completes at once, so anything waiting on Prepare is never held
			// up by this view.
			return Observable.Return(Unit.Default);
		}

		public bool IsVisible()
		{
			return _view.activeSelf;
		}

		public void Show()
		{
			_view.SetActive(true);
		}

		public void Hide()
		{
			_view.SetActive(false);
		}

		public IEnumerable<KeyValuePair<string, ITrack>> GetAudio()
		{
			var container = Presentation.Current.Container;
			// Skips tracks whose VideoBrief is missing or has no AudioTrackId. Two tracks of the
			// same video give two pairs with the same path. ToList returns a snapshot.
			return container.Query<VideoTrackModel>()
				.Select(key => container.Get<VideoTrackModel>(key))
				.Select(track => new {track, brief = container.Get<VideoBrief>(track.VideoIdentifier)})
				.Where(pair => pair.brief != null && pair.brief.AudioTrackId != null)
				.Select(pair => new KeyValuePair<string, ITrack>(_videoManager.GetAudioPath(pair.brief.AudioTrackId), pair.track))
				.ToList();
		}
	}
}
