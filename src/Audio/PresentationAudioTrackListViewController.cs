/*
 * Keeps the audio track list in sync with track loudness and wires each cell's loudness editor and
 * remove control into the undo controller. Loudness changes on existing and newly added tracks
 * refresh the cells until the component is disabled.
 */
using System;
using TelneMex.UI.Common.LoopScrollView;
using TelneMex.Views.Track;
using UniRx;
using UnityEngine;

namespace TelneMex.Audio
{

	public class PresentationAudioTrackListViewController : UI.TimelineBar.AudioTrackListViewController
	{

		protected override void OnEnable()
		{
			base.OnEnable();
			foreach (var track in AudioTracks.Items)
			{
				track.ReactiveLoudness.DistinctUntilChanged()
					.TakeUntilDisable(this).Subscribe(_ => RefreshCells(), Debug.LogException);
			}
		}

		protected override void DidAddAudioTrack(Models.AudioTrack.AudioTrack track)
		{
			base.DidAddAudioTrack(track);
			track.ReactiveLoudness.DistinctUntilChanged()
				.TakeUntilDisable(this).Subscribe(_ => RefreshCells(), Debug.LogException);
		}

		protected override void InitializeCell(ILoopScrollViewCell viewCell)
		{
			var loudnessEditor = viewCell as ILoudnessEditor;
			var trackCell = viewCell as ITrackCell;

			if (loudnessEditor == null || trackCell == null)
			{
				return;
			}

			// While dragging, each distinct value is written straight to the track, with no undo
			// entry of its own.
			loudnessEditor.Loudness.DistinctUntilChanged().Subscribe(loudness =>
			{
				var track = trackCell.ReactiveTrack.Value as Models.AudioTrack.ILoudnessMutable;
				if (track == null)
				{
					return;
				}

				track.Loudness = loudness;
			}, Debug.LogException);

			loudnessEditor.OnLoudnessEndEditEvent.AsObservable().Subscribe(prevValue =>
			{
				var loudnessTrack = trackCell.ReactiveTrack.Value as Models.AudioTrack.ILoudnessMutable;
				if (loudnessTrack == null)
				{
					return;
				}

				// The final loudness is captured here, when editing ends, and paired with
				// prevValue from the event, so the undo step spans the whole edit.
				var loudness = loudnessTrack.Loudness;
				UndoController.Singleton.ExecuteAction(
					() => { loudnessTrack.Loudness = loudness; },
					() => { loudnessTrack.Loudness = prevValue; });
			}, Debug.LogException);

			var removeCell = trackCell as IRemoveControlledCell;
			if (removeCell == null)
			{
				return;
			}

			// The collection and the track are captured at click time, so undo re-adds the same
			// track to the same collection.
			removeCell.RemoveToObservable().Subscribe(_ =>
			{
				var tracksCollection = AudioTracks;
				var track = trackCell.ReactiveTrack.Value as Models.AudioTrack.AudioTrack;
				UndoController.Singleton.ExecuteAction(
					() => tracksCollection.Remove(track),
					() => tracksCollection.Add(track));
			}, Debug.LogException);
		}
	}

}
