/*
 * A slide cell for the edit view. It passes selection and remove requests to its Listener and
 * shows the slide's 1-based number and thumbnail. On hover it reveals the settings button, as each
 * subclass decides. Hovering that button opens the settings panel, which is hidden again each time
 * the cell is bound to new content.
 */
namespace TelneMex.UI.Slides
{
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Serialization;
    using UnityEngine.UI;

    public abstract class AbstractEditSlideListViewCell : SlideDataListViewCell, IPointerEnterHandler, IPointerExitHandler
    {

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field names.
        /// </summary>
        [SerializeField,FormerlySerializedAs("_cellThumbnail")]
        protected RawImage CellThumbnail;


        [SerializeField, FormerlySerializedAs("_deleteCellButton")]
        protected GameObject DeleteCellButton;


        [SerializeField, FormerlySerializedAs("_toggleOfSelection")]
        protected Toggle SelectionToggle;


        [SerializeField, FormerlySerializedAs("_settingsButton")]
        protected GameObject SettingsButton;


        [SerializeField, FormerlySerializedAs("_settingsPanel")]
        protected GameObject SettingsPanel;


        [SerializeField, FormerlySerializedAs("_slideNumberLabel")]
        protected Text SlideNumberLabel;

        /// <summary>
        /// Set by the controller; while it is null, the UI callbacks do nothing.
        /// </summary>
        public IAbstractEditSlideListViewCellListener Listener { protected get; set; }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ShowSettingsButton(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            ShowSettingsButton(false);
        }

        private void ShowActionList()
        {
            SettingsPanel.SetActive(true);
        }

        /// <summary>
        /// Subclasses also read this button's active state to decide whether the settings button
        /// shows.
        /// </summary>
        public void SetActiveRemoveButton(bool canBeRemoved)
        {
            DeleteCellButton.gameObject.SetActive(canBeRemoved);
        }

        [UsedImplicitly]
        public void OnSelectionChanged(bool value)
        {
            if (Listener == null)
                return;
            Listener.DoSelect(this);
        }

        [UsedImplicitly]
        public void OnCallRemoveSlide()
        {
            if (Listener == null)
                return;
            Listener.DoRemove(this);
        }

        [UsedImplicitly]
        public void OnPointerEnterSettingsButton(BaseEventData eventData)
        {
            ShowActionList();
        }

        public void SetSelected(bool selected)
        {
            // Detaches the listener while setting isOn, so a change made in code does not come
            // back through OnSelectionChanged as a user selection.
            var backupListener = Listener;
            Listener = null;
            SelectionToggle.isOn = selected;
            Listener = backupListener;
        }

        protected override void SetupContent()
        {
            base.SetupContent();
            // Base setup may leave Content null; the panel and the number are then left as they
            // were.
            if (Content == null)
                return;
            SettingsPanel.SetActive(false);
            // Order is 0-based, so the first slide shows "1".
            SlideNumberLabel.text = (Content.Order + 1).ToString();
        }

        protected override void SetThumbnail(Texture texture)
        {
            // Skips reassigning when the same texture is already shown.
            if (CellThumbnail.texture == texture)
                return;
            CellThumbnail.texture = texture;
        }

        protected abstract void ShowSettingsButton(bool isShow);
    }
}
