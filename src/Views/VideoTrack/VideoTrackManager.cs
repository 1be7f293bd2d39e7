/*
 * Creates a video track, as an undoable action, for each video brief added to the presentation
 * container while enabled. The listener accepts additions with a string key and an IVideoBrief
 * value. It builds a VideoTrackModel from the key and the duration, then runs a TrackAction
 * through the undo controller.
 */
using System;
using TelneMex.Core.Data;
using TelneMex.Models.Video;
using TelneMex.Models.VideoTrack;
using TelneMex.Presentations;
using TelneMex.Utils;
using TelneMex.Views.Video;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Views.VideoTrack
{
	public class VideoTrackManager : MonoBehaviour
	{				
		private void Awake()
		{
			_videoManager = _videoManagerObject.GetComponent<IVideoManager>();
		}

		private void OnEnable()
		{
			// Each enable subscribes a new listener, and OnDisable unsubscribes and drops it.
			_containerListener = new ContainerListener();
			Presentation.Current.Container.SubscriberManager.Subscribe<VideoBrief>(_containerListener);
		}

		private void OnDisable()
		{
			Presentation.Current.Container.SubscriberManager.Unsubcribe<VideoBrief>(_containerListener);
			_containerListener = null;
		}

		private class ContainerListener : BasicContainerListener
		{
			public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
			{
				if (key as string == null)
				{
					return;
				}

				if (value as IVideoBrief == null)
				{
					return;
				}

				var videoKey = (string) (object) key;
				var duration = ((IVideoBrief) (object) value).Duration;

				var model = new VideoTrackModel(videoKey, duration);

				// The undo action executes on the main thread whichever thread raised the
				// notification.
				TaskUtil.RunSafeInMainThread(() =>
				{
					UndoController.Singleton
							.Execute(new TrackAction(model.UniqueIdentifier, model, Presentation.Current));
				});
			}
		}

		private class TrackAction : TwoWayAction
		{
			[NotNull] private readonly string _trackGuid;
			[NotNull] private readonly VideoTrackModel _trackModel;
			[NotNull] private readonly Presentation _presentation;

			public TrackAction([NotNull] string guid, [NotNull] VideoTrackModel trackModel,
					[NotNull] Presentation presentation)
			{
				_trackGuid = guid;
				_trackModel = trackModel;
				_presentation = presentation;
			}

			/// <summary>
			/// Stores the track under its GUID and lengthens the presentation if the track ends
			/// past it. Each change registers a reversing action in CommitedActions. For example,
			/// offset 2 plus duration 10 against a length of 8 sets the length to 12, and the
			/// reversal restores 8.
			/// </summary>
			public override void UpDo()
			{
				_presentation.Container.Put(_trackModel, _trackGuid);

				var trackEnd = _trackModel.Offset + _trackModel.Duration;
				var presentationLength = _presentation.PresentationLength;

				if (trackEnd > presentationLength)
				{
					_presentation.PresentationLength = trackEnd;
					CommitedActions.Add(() =>
					{
						_presentation.PresentationLength = presentationLength;
					});
				}

				CommitedActions.Add(() =>
				{
					_presentation.Container.Remove<VideoTrackModel>(_trackGuid);
				});
			}
		}

		[SerializeField] private GameObject _videoManagerObject;

		private IContainerListener _containerListener;
		private IVideoManager _videoManager;

	}
}
