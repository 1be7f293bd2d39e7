using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelneMex.UI.TimelineBar
{
    public class TimelineZoomer : MonoBehaviour
    {
        [Serializable]
        public struct TimelineZoomData
        {
            public float Scale;
            public float BaseWidth;
        }

        [Serializable]
        private class ZoomEvent : UnityEvent<TimelineZoomData> { }

        [SerializeField]
        private Slider _zoomSlider;
        [SerializeField]
        private RectTransform _viewport;
        [SerializeField]
        private ZoomEvent _zoomEvent = new ZoomEvent();

        private void Start()
        {
            _zoomSlider.onValueChanged.AddListener(OnZoomChanged);
            OnZoomChanged(_zoomSlider.value);
        }

        private void OnZoomChanged(float scale)
        {
            _zoomEvent.Invoke(new TimelineZoomData { Scale = scale, BaseWidth = _viewport.rect.width });
        }
    }
}
