/*
 * Adds a toggle to an audio track cell for showing and editing a track's behind flag. The toggle
 * follows the current track's ReactiveBehindFlag, every toggle change is copied into BehindFlag,
 * and each press records one undo entry.
 */
using System;
using TelneMex.Audio;
using TelneMex.Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.VideoTrack
{
	public class VideoTrackViewCell : AudioViewCell, IBehindFlagEditor
	{
		public override string ReuseIdentifier => _REUSE_IDENTIFIER;
		
		public ReactiveProperty<bool> BehindFlag => _behindFlag ?? (_behindFlag = new ReactiveProperty<bool>());
		
		protected override void Awake()
		{
			base.Awake();
			
			ReactiveTrack.Subscribe(track =>
			{
				// Disposing the previous subscription means only the current track drives the
				// toggle. Setting isOn also raises the toggle's change event, which updates
				// BehindFlag.
				if (_behindFlagSubscription != null)
				{
					_behindFlagSubscription.Dispose();
				}

				if (track is IBehindReactive behindReactive)
				{
					_behindFlagSubscription = behindReactive.ReactiveBehindFlag.TakeUntilDestroy(this).Subscribe(value =>
					{
						_layerSwitcher.isOn = value;
					});
				}
			});

			_layerSwitcher.OnValueChangedAsObservable().Subscribe(value =>
			{
				BehindFlag.Value = value;
			});

			// For each press, it takes isOn at the first frame after pointer down, unless the
			// pointer is released before then. It registers an undo pair that sets IsBehind to
			// that value and back to its negation, and repeats until the toggle is destroyed.
			_layerSwitcher.OnPointerDownAsObservable()
					.SelectMany(_ => _layerSwitcher.UpdateAsObservable())		
					.TakeUntil(_layerSwitcher.OnPointerUpAsObservable())		
					.Select(_ => _layerSwitcher.isOn)							
					.Take(1)													
					.RepeatUntilDestroy(_layerSwitcher)							
					.Subscribe(set =>											
					{
						var track = ReactiveTrack.Value as IBehindMutable;
				
						UndoController.Singleton.Add(() => track.IsBehind = set, () => track.IsBehind = !set);
					});
		}
		
		[SerializeField] private Toggle _layerSwitcher;
		
		private const string _REUSE_IDENTIFIER = "VideoTrack";

		private ReactiveProperty<bool> _behindFlag;

		private IDisposable _behindFlagSubscription;
	}
}
