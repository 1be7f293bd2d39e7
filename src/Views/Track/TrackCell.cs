/*
 * List cell that shows a track's shortened name and exposes its remove button as an observable.
 * Awake subscribes to ReactiveTrack, skipping the value present at subscription, and rewrites the
 * label only when a different track with a different name arrives.
 */
using System;
using TelneMex.Models;
using TelneMex.Models.Track;
using TelneMex.UI.Common.LoopScrollView;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TelneMex.Utils.Text;

namespace TelneMex.Views.Track
{
	public abstract class TrackCell : MonoBehaviour, ITrackCell, ILoopScrollViewCell, IRemoveControlledCell
	{
		#region fields

		[SerializeField]
		private Text _nameField;

		private ReactiveProperty<ITrack> _reactiveTrack;

		[SerializeField]
		private Button _removeButton;

		private IObservable<Unit> _removeButtonAsObservable;

		private ITrack _track;

		private string _trackName;

		#endregion

		#region properties

		public abstract string ReuseIdentifier { get; }

		/// <summary>
		/// Maximum length passed to the name-shortening helper; Awake sets it to 14, so a subclass
		/// changes it after calling base Awake.
		/// </summary>
		protected int LenghtOfThackName { get; set; }
		#region IRemoveControlledCell

		public IObservable<Unit> RemoveToObservable()
		{
			// The click observable is created once and cached, so every caller receives the same
			// stream.
			return _removeButtonAsObservable
				?? (_removeButtonAsObservable = _removeButton.onClick.AsObservable());
		}

		public ReactiveProperty<ITrack> ReactiveTrack
		{
			get
			{
				return _reactiveTrack ?? (_reactiveTrack = new ReactiveProperty<ITrack>());
			}

			set
			{
				_reactiveTrack = value;
			}
		}

		#endregion

		#region unity callbacks

		protected virtual void Awake()
		{
			LenghtOfThackName = 14;
			ReactiveTrack
				.TakeUntilDestroy(this)
				.Skip(1)
				.Subscribe(track =>
				{
					// The same track reference again changes nothing.
					if (_track == track)
					{
						return;
					}

					_track = track;

					var trackData = track as INamed;
					if (trackData != null)
					{
						// A new track whose name matches the last one keeps the current label,
						// though _track is already updated.
						if (string.Equals(_trackName, trackData.ObjectName))
						{
							return;
						}

						_trackName = trackData.ObjectName;

						_nameField.text = TextUtils.GetShortFormatText(trackData.ObjectName, LenghtOfThackName);
					}

				}, Debug.LogException);
		}
		#endregion

		public Transform View
		{
			get { return transform; }
		}

		public LoopScrollViewController Controller { get; set; }

		#endregion
	}
}
