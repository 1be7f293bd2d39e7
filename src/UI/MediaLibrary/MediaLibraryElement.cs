/*
 * One media library cell. SetName sets the caption and a lowercase search key, and the owner sets
 * the id, texture, loading indicator and delete handler. AddToSlide imports the stored texture
 * into the current presentation, adds an image element of that size to the selected slide and
 * closes the library window. When the import fails, it shows an error alert instead.
 */
using System;
using JetBrains.Annotations;
using TelneMex.Core.Data;
using TelneMex.Presentations;
using TelneMex.UI.Alerts;
using TelneMex.UI.Slides;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelneMex.UI.MediaLibrary
{
    /// <summary>
    /// A cell of the media library: a picture with its name; pressing it puts the picture on the selected slide.
    /// </summary>
    public class MediaLibraryElement : MonoBehaviour
    {
        [SerializeField] private Text _caption;
        [SerializeField] private RawImage _image;
        [SerializeField] private GameObject _activityIndicator;

        private string _searchName = string.Empty;

        public string ElementId { get; set; }

        public UnityAction OnDeleteEvent { get; set; }

        public bool ActivityIndicatorActive
        {
            set { _activityIndicator.SetActive(value); }
        }

        public Texture2D Texture
        {
            set { _image.texture = value; }
        }

        public string SearchName => _searchName;

        public void SetName(string caption)
        {
            _caption.text = caption;
            // SearchName exposes this lowercase copy, while the caption keeps the original casing.
            _searchName = caption.ToLower();
        }

        [UsedImplicitly]
        public void Delete()
        {
            OnDeleteEvent?.Invoke();
        }

        /// <summary>
        /// Copies the library's picture into the presentation and gives its size and id.
        /// </summary>
        protected virtual void Import(Action<bool, int, int, string> callback)
        {
            Texture2D texture;
            try
            {
                // Any failure reading the library texture or writing to the presentation container
                // is logged and ends in callback(false, 0, 0, null). The texture is put into the
                // container only once per id.
                texture = Configuration.MainStorage.Get<Texture2D>(ElementId);
                var container = Presentation.Current.Container;
                if (!container.Contains<Texture2D>(ElementId))
                {
                    container.Put(texture, ElementId);
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                callback(false, 0, 0, null);
                return;
            }

            // The callback runs outside the try block, so an exception thrown by the callback
            // itself is not reported as an import failure.
            callback(true, texture.width, texture.height, ElementId);
        }

        [UsedImplicitly]
        public void AddToSlide()
        {
            Import((success, width, height, id) =>
            {
                if (!success)
                {
                    Alert.ShowErrorMessage(Constants.OOPS);
                    return;
                }

                SlidesManager.Instance.AddImage(width, height, id);
                MediaLibraryController.Instance.HideWindow();
            });
        }
    }
}
