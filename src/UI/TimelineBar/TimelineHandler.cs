/*
 * Moves a playhead marker along the timeline and lets the user scrub it. LateUpdate polls the
 * preview player's time and repositions the marker only when the time moved; scroll and scale
 * changes from the public handlers reposition it too. Dragging pauses a playing player and maps
 * each pointer position to a clamped time written back to the player. Drag end resumes playback
 * only if the player was playing when the drag began.
 */
using TelneMex.Presentations;
using TelneMex.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelneMex.UI.TimelineBar
{
    public class TimelineHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private PreviewPlayer _player;

        private RectTransform _parentTransform;

        private float _currentTime;
        private float _horizontalScrollValue;
        private float _scale;
        private bool _isPlayedBkp;

        private float _lastDragPosition;

        private RectTransform ParentTransform
        {
            get
            {
                if (_parentTransform == null)
                {
                    _parentTransform = transform.parent.GetComponent<RectTransform>();
                }
                return _parentTransform;
            }
        }

        private void OnValidate()
        {
        }

        private void OnEnable()
        {
            // Scroll restarts at the left edge. The current time is cached so LateUpdate reacts
            // only to later changes, and the first placement is handed to TaskUtil to run on the
            // main thread.
            _horizontalScrollValue = 0.0f;

            _currentTime = _player.CurrentTime;
            TaskUtil.RunSafeInMainThread(SetPosition);
        }

        private void LateUpdate()
        {
            if (Mathf.Approximately(_currentTime, _player.CurrentTime))
            {
                return;
            }

            _currentTime = _player.CurrentTime;
            
            SetPosition();
        }
        
        private void SetPosition()
        {
            // A zero scale is skipped because width / _scale below would divide by zero, so until
            // SetScale runs the marker stays where it is.
            if (Mathf.Approximately(_scale, 0.0f))
            {
                return;
            }

            // barOffset is the number of seconds scrolled off the left: content length minus
            // visible seconds, times the normalized scroll. Example: length 100 s, parent width
            // 500 and scale 10 give 50 visible seconds, and scroll 0.5 gives an offset of 25 s. A
            // current time of 30 s then puts the marker at (30 − 25) × 10 = 50.
            float barOffset = (Presentation.Current.PresentationLength - ParentTransform.rect.width / _scale) * _horizontalScrollValue;
            float timeInBar = _currentTime - barOffset;
            float distance = timeInBar * _scale;

            var position = transform.localPosition;
            position.x = distance;
            transform.localPosition = position;
        }

        [UsedImplicitly]
        public void OnHorizontalScrollValueChanged(float normalizedPosition)
        {
            if (Mathf.Approximately(_horizontalScrollValue, normalizedPosition))
            {
                return;
            }

            _horizontalScrollValue = normalizedPosition;

            SetPosition();
        }

        [UsedImplicitly]
        public void SetScale(TimelineZoomer.TimelineZoomData scaleData)
        {
            SetScale(scaleData.Scale);
        }

        private void SetScale(float scale)
        {
            if (Mathf.Approximately(_scale, scale))
            {
                return;
            }

            _scale = scale;

            SetPosition();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // The playing state is saved here so OnEndDrag resumes only a player that this drag
            // paused.
            _lastDragPosition = eventData.position.x;
            _isPlayedBkp = _player.IsPlayedAndNotPaused;

            if (_isPlayedBkp)
            {
                _player.Pause();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            float currentDragPosition = eventData.position.x;
            // Skips events whose x has not changed since the last applied one.
            if (Mathf.Approximately(_lastDragPosition, currentDragPosition))
            {
                return;
            }

            RectTransformUtility.ScreenPointToLocalPointInRectangle(ParentTransform,
                                                                            eventData.position,
                                                                            eventData.pressEventCamera,
                                                                            out Vector2 localCursorPosition);

            // Local x is measured from the pivot, so adding width × pivot.x measures it from the
            // left edge, and dividing by scale turns pixels into seconds. Adding the same
            // barOffset as SetPosition gives the absolute time, which is clamped to the
            // presentation length.
            float distanceToTime = (localCursorPosition.x + ParentTransform.rect.width * ParentTransform.pivot.x) / _scale;
            float barOffset = (Presentation.Current.PresentationLength - ParentTransform.rect.width / _scale) * _horizontalScrollValue;

            _player.CurrentTime = Mathf.Clamp(barOffset + distanceToTime, 0.0f, Presentation.Current.PresentationLength);

            _lastDragPosition = currentDragPosition;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_isPlayedBkp)
            {
                _player.Play();
            }
        }
    }
}
