/*
 * Timeline cell that draws a track as a bar inside a horizontally scrolling strip and lets the
 * user drag it to change the track's start offset. Awake subscribes to ReactiveTrack: each new
 * track updates the name label and, for reactive tracks, keeps the bar's position in step with the
 * track's offset until another track arrives or the cell is destroyed. SetScale converts time to
 * pixels for the content width and for the bar's position and width, storing the CurrentScale that
 * the drag math relies on. A drag runs OnMouseDown, OnMove and OnMouseUp in that order, computing
 * a clamped and optionally snapped start time, and the final move goes through UndoController.
 */
using TelneMex.Models.AudioTrack;
using UnityEngine;
using JetBrains.Annotations;
using TelneMex.UI.TimelineBar;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TelneMex.Presentations;
using TelneMex.Utils;
using TelneMex.Models.Track;
using TelneMex.UI.Common.LoopScrollView;
using TelneMex.UI;
using UnityEngine.Events;
using TelneMex.Utils.Text;
using TelneMex.Models;
using System;
using UniRx;
using TelneMex.UI.Slides;

namespace TelneMex.Views.Track
{
	public abstract class TrackBarCell : MonoBehaviour, ILoopScrollViewCell, ITrackCell, IScalable, IScrollable
	{
		#region constants

		/// <summary>
		/// Snap distance in pixels; divided by CurrentScale it becomes a time distance, so at scale
		/// 20 it is 0.5.
		/// </summary>
		private const float _TIME_ALLIGMENT_STEP = 10;

		#endregion

		#region fields

		[SerializeField]
		private Text _nameLabel;

		[SerializeField]
		private Texture2D _cursor;

		[SerializeField]
		private ScrollRect _scrollRect;

		[SerializeField]
		private RectTransform _trackRect;

		/// <summary>
		/// Pixels per unit of time, used to convert offsets, durations and mouse deltas.
		/// </summary>
		protected float CurrentScale;

		private string _trackName;

		private RectTransform _barRect;

		private Vector2 _cursorOffset;

		private bool _isMouseDown;

		private Vector2 _localMouseDownPosition;

		/// <summary>
		/// Track offset captured at mouse down; both the drag math and the undo step start from it.
		/// </summary>
		private float _prevTime;

		private ReactiveProperty<ITrack> _reactiveTrack;

		#endregion

		#region properties

		public abstract string ReuseIdentifier { get; }
		#region ITrackCell implementation

		public Transform View
		{
			get { return transform; }
		}

		public LoopScrollViewController Controller { get; set; }

		#endregion

		public ReactiveProperty<ITrack> ReactiveTrack
		{
			get
			{
				// Created lazily so Awake can subscribe before any property is assigned; a
				// property assigned after Awake replaces the one Awake observes.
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
			// Cursor hotspot at the centre of the texture.
			_cursorOffset = new Vector2(_cursor.width * 0.5f, _cursor.height * 0.5f);
			_barRect = GetComponent<RectTransform>();

			// DistinctUntilChanged then Skip(1) drops the value current at subscription, so only
			// later changes to a different track are handled.
			var observableTrack = ReactiveTrack
				.DistinctUntilChanged()
				.Skip(1)
				.TakeUntilDestroy(this);

			observableTrack
				.Subscribe(track =>
				{
					var trackData = track as INamed;
					// The label is rewritten only when the name differs from the last one shown.
					if (trackData != null && !string.Equals(_trackName, trackData.ObjectName))
					{
						_trackName = trackData.ObjectName;
						_nameLabel.text = trackData.ObjectName;
					}

					var reactiveTrack = track as IReactiveTrack;
					if (reactiveTrack != null)
					{
						// TakeUntil(observableTrack) ends this offset subscription when the next
						// track is published, so only the current track moves the bar.
						reactiveTrack.ReactiveOffset
							.TakeUntilDestroy(this)
							.TakeUntil(observableTrack)
							.Subscribe(offset =>
							{
								_trackRect.anchoredPosition = new Vector2(offset * CurrentScale, 0);
							}, Debug.LogException);
					}
				}, Debug.LogException);
		}

		public virtual void SetScale(float scale)
		{
			var track = ReactiveTrack.Value;
			CurrentScale = scale;

			// A zero or negative scale is stored, but the layout is left unchanged.
			if(Mathf.Approximately(CurrentScale, 0.0f) || CurrentScale < 0.0f)
            {
				return;
            }

			// The normalized scroll is saved and restored so resizing the content keeps the same
			// relative view.
			var position = _scrollRect.horizontalNormalizedPosition;
			_scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Presentation.Current.PresentationLength * scale);

			_scrollRect.horizontalNormalizedPosition = position;

			_trackRect.anchoredPosition = new Vector2(track.Offset * scale, 0);
			// For example, duration 12 at scale 20 gives a 240 pixel bar, and offset 5 places it
			// at x = 100.
			var cellWidth = (track.Duration) * scale;
			_trackRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cellWidth);
		}

		protected bool IsCellVisible()
		{
			// Content moves left as it scrolls, so its negated x is the left edge of the visible
			// range.
			var cellMin = _scrollRect.content.anchoredPosition.x * -1;
			var cellMax = cellMin + _scrollRect.viewport.rect.width;

			var trackRect = new Rect(_trackRect.anchoredPosition.x, _trackRect.anchoredPosition.y, _trackRect.rect.width, _trackRect.rect.height);
			// Visible if either bar edge lies in the view or the bar spans it; for example, view
			// 300..800 and bar 200..900 pass only the third test.
			if (trackRect.xMin >= cellMin && trackRect.xMin < cellMax)
			{
				return true;
			}
			if (trackRect.xMax >= cellMin && trackRect.xMax < cellMax)
			{
				return true;
			}
			if (trackRect.xMin < cellMin && trackRect.xMax > cellMax)
			{
				return true;
			}
			return false;
		}

		public virtual void SetNormalizedScroll(float normalizedPosition)
		{
			_scrollRect.horizontalNormalizedPosition = normalizedPosition;
		}

		#endregion

		#region callbacks

		[UsedImplicitly]
		public void OnMove()
		{
			if (!_isMouseDown)
			{
				return;
			}

			var value = CalculateStartTimeFromMousePosition();
			// The offset is set on every move so the bar follows the mouse; the undo entry is made
			// only on release.
			var movableTrackData = ReactiveTrack.Value as ITrackMovable;

			movableTrackData.Offset = value;
		}

		[UsedImplicitly]
		public void OnMouseDown()
		{
			var track = ReactiveTrack.Value;
			_isMouseDown = true;

			Cursor.SetCursor(_cursor, _cursorOffset, CursorMode.Auto);
			// The press point is kept in the bar's local space; a null camera is the form used for
			// Screen Space Overlay canvases.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_barRect, Input.mousePosition, null, out _localMouseDownPosition);

			_prevTime = track.Offset;
		}

		[UsedImplicitly]
		public void OnMouseUp()
		{
			if (!_isMouseDown)
			{
				return;
			}

			_isMouseDown = false;

			Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			
			var track = ReactiveTrack.Value as ITrackMovable;

			// Copied to locals so the undo closures keep these values after a later drag
			// overwrites _prevTime.
			var prevTime = _prevTime;
			var time = CalculateStartTimeFromMousePosition();

			// An unchanged time just restores the start offset with no undo entry; otherwise the
			// move runs through the undo controller, which sets the new offset and can restore the
			// old one.
			if (Mathf.Approximately(time, prevTime))
			{
				track.Offset = prevTime;
			}
			else
			{
				UndoController.Singleton.ExecuteAction(
					() => track.Offset = time,
					() => track.Offset = prevTime,
					null
				);
			}
		}
		#endregion

		#region methods

		private float CalculateStartTimeFromMousePosition()
		{
			Vector2 newMousePosition;

			RectTransformUtility.ScreenPointToLocalPointInRectangle(_barRect, Input.mousePosition, null, out newMousePosition);

			// For example, a 60 pixel drag at scale 20 is 3 units; from _prevTime 5 this gives 8,
			// clamped to 0 through length minus duration.
			var delta = (newMousePosition.x - _localMouseDownPosition.x) / CurrentScale;
			var track = ReactiveTrack.Value;
			var time = Mathf.Min(
				Mathf.Max(_prevTime + delta, 0),
				Presentation.Current.PresentationLength - track.Duration
				);

			var timelineScaleFactor = _TIME_ALLIGMENT_STEP / CurrentScale;

			// With snapping disabled the clamped time is returned as is; otherwise tracks are
			// tried, then slides, and the time is rounded to the grid only if both fail, for
			// example 8.3 with step 0.5 becomes 8.5.
			if (!Configuration.Snapping.IsAudioSnappingEnabled || AttachToNearestTrack(ref time, timelineScaleFactor) || AttachToNearestSlide(ref time, timelineScaleFactor))
			{
				return time;
			}

			time = Mathf.Round(time / timelineScaleFactor) * timelineScaleFactor;

			return time;
		}

		private bool AttachToNearestTrack(ref float time, float step)
		{
			var track = ReactiveTrack.Value;
			var end = time + track.Duration;
			// The first other track within reach wins, in collection order; the dragged track is
			// skipped by reference.
			foreach (var otherTrack in Presentation.Current.AudioTracks.Items)
			{
				if (otherTrack == track)
				{
					continue;
				}

				if (Snap(ref time, end, otherTrack.Offset, otherTrack.Offset + otherTrack.Duration, step))
				{
					return true;
				}
			}

			return false;
		}

		private bool AttachToNearestSlide(ref float time, float step)
		{
			var track = ReactiveTrack.Value;
			var end = time + track.Duration;
			// Slides are tried in collection order, and the first that snaps ends the search.
			foreach (var slide in SlidesManager.Instance.Collection.InstalledData)
			{
				if (Snap(ref time, end, slide.StartTime, slide.EndTime, step))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Tests in order: start to the other's start, start to its end, end to its end, end to its
		/// start. For example, with step 0.5, duration 4, time 9.8 and span 2..14, the end 13.8 is
		/// 0.2 from 14, so time becomes 10.
		/// </summary>
		private bool Snap(ref float time, float end, float left, float right, float step)
		{
			var track = ReactiveTrack.Value;
			if (Math.Abs(left - time) <= step)
			{
				time = left;
			}
			else if (Math.Abs(right - time) <= step)
			{
				time = right;
			}
			else if (Math.Abs(right - end) <= step)
			{
				time = right - track.Duration;
			}
			else if (Math.Abs(left - end) <= step)
			{
				time = left - track.Duration;
			}
			else
			{
				return false;
			}

			return true;
		}

		#endregion
	}
}
