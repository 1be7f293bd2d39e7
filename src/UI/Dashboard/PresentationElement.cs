/*
 * Fills a dashboard tile from the presentation store when its identifier is assigned, and forwards
 * clicks, extra-button presses and scroll input to its delegate. Setting
 * PresentationUniqueIdentifier renames the game object, reads the brief for the name and tag
 * texts, and takes the thumbnail from the presentation's container when one is stored under the
 * thumbnail key. The identifier therefore has to be set before the tile shows anything, and the
 * delegate before any input reaches the tile.
 */
using TelneMex.Core.Data;
using TelneMex.Models.Presentations;
using TelneMex.Presentations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TelneMex.UI.Dashboard
{
    /// <summary>
    /// A dashboard tile: the project's name, tags and thumbnail. The object is named by the project id.
    /// </summary>
    public class PresentationElement : MonoBehaviour, IPresentationElement, IScrollHandler
    {
        [SerializeField]
        private Text nameText;

        [SerializeField]
        private Text tagText;

        [SerializeField]
        private RawImage thumbImage;

        [SerializeField]
        private RectTransform extraButton;

        private string _presentationUniqueIdentifier;

        public IPresenrationElementDelegate Delegate { get; set; }

        public string PresentationUniqueIdentifier
        {
            get => _presentationUniqueIdentifier;
            set
            {
                _presentationUniqueIdentifier = value;
                gameObject.name = value;
                var brief = CurrentPresentationBrief;
                UpdatePresentationName(brief.Name);
                UpdatePresentationTag(brief.TagString);
                // The thumbnail is replaced only when the container holds one. Otherwise the
                // RawImage keeps whatever texture it already had.
                var container = PresentationManager.GetPresentationContainer(value);
                if (container.Contains<Texture2D>(Constants.THUMBNAIL_KEY))
                    thumbImage.texture = container.Get<Texture2D>(Constants.THUMBNAIL_KEY);
            }
        }

        /// <summary>
        /// Null until an identifier has been set. After that, the brief is looked up from
        /// PresentationManager on each read rather than cached.
        /// </summary>
        public PresentationBrief CurrentPresentationBrief =>
            _presentationUniqueIdentifier == null ? null : PresentationManager.GetBrief(_presentationUniqueIdentifier);

        public void UpdatePresentationName(string presentationName)
        {
            nameText.text = presentationName;
        }

        public void UpdatePresentationTag(string presentationTag)
        {
            tagText.text = presentationTag;
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }

        public void RemoveView()
        {
            Destroy(gameObject);
        }

        [UsedImplicitly]
        public void OnClick()
        {
            Delegate.ElementClicked(this);
        }

        [UsedImplicitly]
        public void OnExtraButtonClick()
        {
            // Passes the extra button's world position along with the tile itself.
            Delegate.ExtraButtonClicked(this, extraButton.position);
        }

        /// <summary>
        /// A tile that implements IScrollHandler takes the scroll event itself, so the event is
        /// handed on to the delegate here.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            Delegate.ScrollEventReceived(eventData);
        }
    }
}
