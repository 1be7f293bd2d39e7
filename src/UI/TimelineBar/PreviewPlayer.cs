using System.Linq;
using TelneMex.Presentations;
using TelneMex.UI.Slides;
using TelneMex.ViewModels;
using UnityEngine;

namespace TelneMex.UI.TimelineBar
{
    public class PreviewPlayer : MonoBehaviour, IPreviewPlayer
    {
        private float _currentTime;
        private bool _isPlaying;
        private SlideData _slide;

        public float CurrentTime
        {
            get { return _currentTime; }
            set
            {
                _currentTime = Mathf.Clamp(value, 0.0f, Presentation.Current.PresentationLength);

                var slidesManager = SlidesManager.Instance;
                var slide = slidesManager.Collection.InstalledData
                    .FirstOrDefault(data => _currentTime >= data.StartTime && _currentTime < data.EndTime);
                if (slide == null)
                {
                    return;
                }

                var previous = CurrentSlide;
                _slide = slide;
                slidesManager.SetSelectedSlideIdentifier(slide.Id);
                var controller = slidesManager.Collection.GetSlideController(slide.Id);
                if (_isPlaying && previous != controller)
                {
                    previous?.StopAudio();
                    controller.PlayAudioFrom(_currentTime - slide.StartTime);
                }
                controller.SetAnimationOn(_currentTime - slide.StartTime);
            }
        }

        public bool IsPlayedAndNotPaused => _isPlaying;

        private SlideController CurrentSlide =>
            _slide != null && SlidesManager.Instance.Collection.Contains(_slide.Id)
                ? SlidesManager.Instance.Collection.GetSlideController(_slide.Id)
                : null;

        private void OnEnable()
        {
            PreviewPlayerProxy.Mediator.Player = this;
        }

        private void OnDisable()
        {
            if (ReferenceEquals(PreviewPlayerProxy.Mediator.Player, this))
            {
                PreviewPlayerProxy.Mediator.Player = null;
            }
        }

        private void Update()
        {
            if (!_isPlaying)
            {
                return;
            }

            CurrentTime = _currentTime + Time.deltaTime;
            if (_currentTime >= Presentation.Current.PresentationLength)
            {
                Pause();
            }
        }

        public void Play()
        {
            _isPlaying = true;
            CurrentSlide?.PlayAudioFrom(_currentTime - _slide.StartTime);
            foreach (var component in PreviewPlayerProxy.Mediator.PlayableComponents.ToList())
            {
                component.Play();
            }
        }

        public void Pause()
        {
            _isPlaying = false;
            CurrentSlide?.PauseAudio();
            foreach (var component in PreviewPlayerProxy.Mediator.PlayableComponents.ToList())
            {
                component.Pause();
            }
        }

        public void Stop()
        {
            _isPlaying = false;
            CurrentSlide?.StopAudio();
            foreach (var component in PreviewPlayerProxy.Mediator.PlayableComponents.ToList())
            {
                component.Stop();
            }
            CurrentTime = 0.0f;
        }
    }
}
