/*
 * Slide cell for classic mode. It adds a duplicate request and shows its settings button on hover
 * only while the remove or duplicate button is active.
 */
namespace TelneMex.UI.Slides
{
    using JetBrains.Annotations;
    using UnityEngine;

    public sealed class ClassicSlideListViewCell : AbstractEditSlideListViewCell
    {
        [SerializeField]
        private GameObject _duplicateButton;

        [UsedImplicitly]
        public void OnCallDuplication()
        {
            if (Listener == null)
                return;
            Listener.DoDublicate(this);
        }

        protected override void ShowSettingsButton(bool isShow)
        {
            SettingsButton.SetActive(isShow && (DeleteCellButton.activeSelf || _duplicateButton.activeSelf));
        }
    }
}
