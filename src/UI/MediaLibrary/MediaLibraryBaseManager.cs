/*
 * Keeps a list of cloned cells under the content transform and toggles the placeholder label as
 * the list goes from empty to non-empty and back. Subclasses create cells through CreateCell.
 * RemoveImage takes a cell off the list and, when its id names image metadata in the main storage,
 * deletes that metadata, the full texture and the thumbnail texture.
 */
using System.Collections.Generic;
using TelneMex.Core.Data;
using UnityEngine;
using UnityEngine.UI;
using ImageMetadata = TelneMex.UI.MediaLibrary.MediaLibraryLocalImagesManager.ImageMetadata;

namespace TelneMex.UI.MediaLibrary
{
    /// <summary>
    /// A list of image cells made from a template, with an "empty" label while it has none.
    /// </summary>
    public class MediaLibraryBaseManager : MonoBehaviour
    {
        protected List<MediaLibraryElement> MediaLibraryElementsList = new List<MediaLibraryElement>();

        [SerializeField] protected Text Placeholder;

        [SerializeField] private MediaLibraryElement _cellTemplate;

        [SerializeField] private Transform _content;

        protected virtual MediaLibraryElement CreateCell(string caption)
        {
            var element = Instantiate(_cellTemplate, _content, false);
            element.gameObject.name = caption;
            element.SetName(caption);
            element.gameObject.SetActive(true);
            MediaLibraryElementsList.Add(element);
            // The placeholder is hidden on every add. RemoveImage shows it again only when the
            // last cell goes.
            Placeholder.gameObject.SetActive(false);
            return element;
        }

        /// <summary>
        /// Removes the cell and, for a stored library image, its data and both its textures.
        /// </summary>
        public void RemoveImage(MediaLibraryElement element)
        {
            MediaLibraryElementsList.Remove(element);
            Destroy(element.gameObject);
            if (MediaLibraryElementsList.Count == 0)
            {
                Placeholder.gameObject.SetActive(true);
            }

            var storage = Configuration.MainStorage;
            var id = element.ElementId;
            // A cell without an id, or whose id has no metadata in the main storage, is only
            // removed from the view.
            if (id == null || !storage.Contains<ImageMetadata>(id))
            {
                return;
            }

            // The metadata must be read before it is removed, because it holds the thumbnail's
            // separate id.
            var metadata = storage.Get<ImageMetadata>(id);
            storage.Remove<ImageMetadata>(id);
            storage.Remove<Texture2D>(id);
            storage.Remove<Texture2D>(metadata.ThumbnailId);
        }
    }
}
