/*
 * Drives a full-screen progress overlay. Callers show it with an optional cancel action, update
 * the title, status and progress text while work runs, and then hide it. The cancel action is kept
 * only until the next Show call. SetTranslucent switches the background between half and full
 * opacity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.FullScreenProgressbar
{
    /// <summary>
    /// A full-screen overlay with a title, a status, a progress text and a cancel action.
    /// </summary>
    public class FullScreenProgressbarController : MonoBehaviour, IFullScreenProgressbar, ITranslucent
    {
        [SerializeField] private GameObject _overlay;
        [SerializeField] private Image _background;
        [SerializeField] private Text _title;
        [SerializeField] private Text _status;
        [SerializeField] private Text _progress;

        private Action _onCancelAction;

        public void Show(bool value, Action onCancelAction = null)
        {
            // Each Show call replaces the stored action, so calling Show(false) without an action
            // also clears it.
            _onCancelAction = onCancelAction;
            _overlay.SetActive(value);
        }

        public void SetTitle(string value)
        {
            _title.text = value;
        }

        public void SetProgress(IProgressValueModel value)
        {
            _progress.text = value.StringValue;
        }

        public void SetStatus(string value)
        {
            _status.text = value;
        }

        public void SetTranslucent(bool value)
        {
            var color = _background.color;
            color.a = value ? 0.5f : 1f;
            _background.color = color;
        }

        public void OnCancel()
        {
            _onCancelAction?.Invoke();
        }
    }
}
