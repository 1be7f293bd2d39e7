/*
 * Draws the time ruler above the timeline: major ticks with time labels, nine minor ticks between
 * each pair, and an end tick at the presentation's end, each drawn only where it falls in the
 * visible width. Changes to scale, scroll and presentation length only set a refresh flag, and
 * LateUpdate rebuilds the ruler at most once per frame. Labels come from a pool built in Awake and
 * all go back to it before each rebuild. A click converts the pointer position to a presentation
 * time and raises the serialized float event.
 */
using System;
using System.Collections.Generic;
using TelneMex.Pool;
using TelneMex.Presentations;
using JetBrains.Annotations;
using UILineRenderer = UnityEngine.UI.Extensions.UILineRenderer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TelneMex.UI.TimelineBar
{
    public class TimelineScaleRenderer : UIBehaviour, ICreatorOfPoolObject, IPointerClickHandler
    {
        /// <summary>
        /// Major ticks aim to be _STEP_SIZE pixels apart; EvaluateScale doubles or halves the
        /// seconds per step to keep them near that spacing.
        /// </summary>
        private const int _STEP_SIZE = 200;
        private const float _STEP_MODIFIER = 2.0f;
        private const int _SEGMENT_HEIGHT = 15;
        private const int _MAIN_SEGMENT_HEIGHT = 23;
        private const int _FONT_SIZE = 16;
        private const int _SEGMENTS_NUMBER = 10;
        private const float _TIME_LABEL_WIDTH = 80.0f;

        [SerializeField]
        private UILineRenderer _lineRenderer;
        [SerializeField]
        private Transform _labelsRoot;
        [SerializeField]
        private GameObject _timeLabelPrefab;
        [SerializeField]
        private Transform _poolRoot;
        [SerializeField]
        private Canvas _rootCanvas;
        [SerializeField]
        private RuleClick _clickEvent = new RuleClick();

        [Serializable]
        private class RuleClick : UnityEvent<float> { }

        private PoolController _pool;
        /// <summary>
        /// Seconds per major tick. The value persists between calls, so EvaluateScale starts from
        /// whatever it was last set to.
        /// </summary>
        private float _coefficient = 1.0f;
        private TimelineZoomer.TimelineZoomData _scaleData;
        private bool _initialized;
        private bool _refreshRequired;

        private float _scrollPosition;

        private RectTransform _rectTransform;

        protected override void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();

            _pool = new PoolController(this, _poolRoot);
            
            Presentation.Current.OnPresentationLengthWasChanged += OnPresentationLenghtWasChanged;
            // UpdateTimeline does nothing until this flag is set, so a rebuild never runs before
            // the pool and rect exist.
            _initialized = true;
        }

        protected override void OnEnable()
        {
            _refreshRequired = true;
        }

        public GameObject CreateListViewCell()
        {
            return Instantiate(_timeLabelPrefab);
        }

        /// <summary>
        /// Returns pixels per major step, doubling or halving _coefficient until scale ×
        /// _coefficient lies within 100 of _STEP_SIZE, that is between 100 and 300. Example: scale
        /// 40 at coefficient 1 gives 40, then 80 at coefficient 2, then 160 at coefficient 4, which
        /// is returned. That means a major tick every 4 s, placed 160 px apart.
        /// </summary>
        private float EvaluateScale(float scale)
        {
            float augmentedScale = scale * _coefficient;

            float neighbourhood = 100;
            if (augmentedScale < _STEP_SIZE - neighbourhood)
            {
                _coefficient *= _STEP_MODIFIER;

                augmentedScale = EvaluateScale(scale);
            }
            else if (augmentedScale > _STEP_SIZE + neighbourhood)
            {
                _coefficient /= _STEP_MODIFIER;

                augmentedScale = EvaluateScale(scale);
            }

            return augmentedScale;
        }

        [UsedImplicitly]
        public void SetScale(TimelineZoomer.TimelineZoomData scaleData)
        {
            if (Mathf.Approximately(_scaleData.Scale, scaleData.Scale))
            {
                return;
            }

            _scaleData = scaleData;
            _refreshRequired = true;
        }

        private void UpdateTimeline()
        {
            if (!_initialized)
            {
                return;
            }

            float scale = EvaluateScale(_scaleData.Scale);
            float smallSegmentScale = scale / _SEGMENTS_NUMBER;
            ReturnLabelsToPool();

            // timelineWidth uses the raw scale, giving pixels for the whole presentation.
            // stepsCount rounds up so a final partial step is still drawn.
            float timelineWidth = Presentation.Current.PresentationLength * _scaleData.Scale;
            int stepsCount = Mathf.CeilToInt(timelineWidth / scale);
            var lineRendererPoints = new List<Vector2>();
            // Pixel offset of the scrolled content: the width beyond BaseWidth, times the
            // normalized scroll.
            float scrollPosition = (timelineWidth - _scaleData.BaseWidth) * _scrollPosition;
            float viewportWidth = _rectTransform.rect.width;
            for (int step = 0; step < stepsCount; step++)
            {
                float basePosition = step * scale - scrollPosition;

                // A label may start up to _TIME_LABEL_WIDTH left of the viewport, so a label
                // partly visible at the left edge is still shown.
                if (basePosition + _TIME_LABEL_WIDTH >= 0 && basePosition <= viewportWidth)
                {
                    AddLabel(step, basePosition);
                }

                if (basePosition >= 0 && basePosition <= viewportWidth)
                {
                    // Each tick is three points (baseline, top, baseline), so the single polyline
                    // draws a spike and returns to the baseline before the next tick.
                    lineRendererPoints.Add(new Vector2(basePosition, 0));
                    lineRendererPoints.Add(new Vector2(basePosition, _MAIN_SEGMENT_HEIGHT));
                    lineRendererPoints.Add(new Vector2(basePosition, 0));
                }

                for (int segment = 1; segment < _SEGMENTS_NUMBER; segment++)
                {
                    // Minor ticks sit at tenths of a step and are checked one by one, because a
                    // step can straddle either edge of the viewport.
                    float segmentPosition = basePosition + segment * smallSegmentScale;
                    if (segmentPosition < 0 || segmentPosition > viewportWidth)
                    {
                        continue;
                    }

                    lineRendererPoints.Add(new Vector2(segmentPosition, 0));
                    lineRendererPoints.Add(new Vector2(segmentPosition, _SEGMENT_HEIGHT));
                    lineRendererPoints.Add(new Vector2(segmentPosition, 0));
                }
            }

            // The end tick has only two points because nothing follows it.
            float endPosition = timelineWidth - scrollPosition;
            if (endPosition >= 0 && endPosition <= viewportWidth)
            {
                lineRendererPoints.Add(new Vector2(endPosition, 0));
                lineRendererPoints.Add(new Vector2(endPosition, _MAIN_SEGMENT_HEIGHT));
            }

            _lineRenderer.Points = lineRendererPoints.ToArray();
            // Dividing by the canvas scale factor keeps the line about one screen pixel thick at
            // any canvas scale.
            _lineRenderer.LineThickness = 1.0f / _rootCanvas.scaleFactor;
        }

        private void ReturnLabelsToPool()
        {
            int count = _labelsRoot.childCount;
            // Walks from last to first, so the remaining indices stay valid if returning a label
            // detaches it from _labelsRoot.
            for (int i = count - 1; i >= 0; i--)
            {
                _pool.ReturnObject(_labelsRoot.GetChild(i));
            }
        }

        private void AddLabel(int index, float xPosition)
        {
            var child = _pool.GetObject(index);
            child.transform.SetParent(_labelsRoot, false);

            var timelineTimeLabel = child.GetComponent<TimelineTimeLabel>();
            timelineTimeLabel.transform.localPosition = new Vector3(xPosition, 0, 0);
            timelineTimeLabel.SetFontSize(_FONT_SIZE);
            // The label time is the step index times the seconds per step, so step 3 at
            // coefficient 4 reads 12 s.
            timelineTimeLabel.SetTime(index * _coefficient);
        }

        private void OnPresentationLenghtWasChanged(float time)
        {
            _refreshRequired = true;
        }

        private void LateUpdate()
        {
            if (_refreshRequired)
            {
                _refreshRequired = false;
                UpdateTimeline();
            }
        }

        [UsedImplicitly]
        public void OnHorizontalScrollValueChanged(float normalizedPosition)
        {
            if (Mathf.Approximately(_scrollPosition, normalizedPosition))
            {
                return;
            }

            _scrollPosition = normalizedPosition;
            _refreshRequired = true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, 
                                                    eventData.position, 
                                                    eventData.pressEventCamera, 
                                                    out Vector2 localCursorPosition);

            // Same mapping as the playhead drag: pixels from the left edge divided by the raw
            // scale, plus the seconds scrolled off, clamped to the presentation. Example: width
            // 500, scale 10, length 100 and scroll 0.5, with a click 200 px from the left edge,
            // give 25 + 20 = 45 s.
            float distanceToTime = (localCursorPosition.x + _rectTransform.rect.width * _rectTransform.pivot.x) / _scaleData.Scale;
            float barOffset = (Presentation.Current.PresentationLength - _rectTransform.rect.width / _scaleData.Scale) * _scrollPosition;

            _clickEvent.Invoke(Mathf.Clamp(barOffset + distanceToTime, 0.0f, Presentation.Current.PresentationLength));
        }
    }
}
