/*
 * Plays a slide transition by putting the From and To textures on two images and running a clip on
 * the Animation. GoToTime then samples that clip at any time for scrubbing. The transition list is
 * loaded from Resources the first time AnimationSettingsList is read, and the property returns
 * null if the asset cannot be loaded. Awake makes the most recently woken instance the static
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Animations
{
    /// <summary>
    /// Shows a slide transition: two snapshots of slides, one over the other, moved by the transition's clip.
    /// </summary>
    public class SnapshotController : MonoBehaviour
    {
        public static SnapshotController Instance { get; private set; }

        [SerializeField] private GameObject _view;
        [SerializeField] private RawImage _fromImage;
        [SerializeField] private RawImage _toImage;
        [SerializeField] private Animation _animation;

        private AnimationSettings _settings;

        public IList<OptionItem> AnimationSettingsList
        {
            get
            {
                if (_settings == null)
                {
                    // While loading fails, _settings stays null, so every later read tries the
                    // load again.
                    _settings = Resources.Load<AnimationSettings>(Constants.PATH_TO_ANIMATION_SETTINGS_ASSET);
                }

                return _settings == null ? null : _settings.AnimationSettingsList;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        public void SetVisible(bool value)
        {
            _view.SetActive(value);
        }

        public void PlayAnimation(AnimationClip clip, Texture2D from, Texture2D to)
        {
            _fromImage.texture = from;
            _toImage.texture = to;
            // The running transition is stopped before the clip is swapped. A null clip, as for no
            // transition, leaves the new textures in place with nothing playing.
            _animation.Stop();
            _animation.clip = clip;
            if (clip != null)
            {
                _animation.Play(clip.name);
            }
        }

        /// <summary>
        /// Samples the clip at a time in seconds; paused keeps it on that frame.
        /// </summary>
        public void GoToTime(float time, bool paused)
        {
            var clip = _animation.clip;
            if (clip == null)
            {
                return;
            }

            var state = _animation[clip.name];
            // The time is clamped to the clip, so 5 seconds on a 2 second clip samples its end,
            // and -1 samples its start.
            state.time = Mathf.Clamp(time, 0f, clip.length);
            // The state must be enabled for Sample to evaluate it. Disabling it again when paused
            // keeps the sampled frame without the clip advancing.
            state.enabled = true;
            _animation.Sample();
            state.enabled = !paused;
        }
    }
}
