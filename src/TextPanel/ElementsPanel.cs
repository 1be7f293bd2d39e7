/*
 * Connects the editing toolbar to the slide editor and chooses which settings sub-panel is
 * visible. The add, undo and redo handlers pass straight through to singletons: SlidesManager,
 * MediaLibraryController and UndoController. AddWatermark is the exception: it opens a file
 * dialog, imports the chosen image into the current presentation's container, and then adds a
 * watermark sized to that image. The panel subscribes to the static selection event in Awake and
 * unsubscribes in OnDestroy. On each selection it hides both sub-panels and then shows the text or
 * watermark panel to match the selected element.
 */
using System;
using System.IO;
using TelneMex.Core.Data;
using TelneMex.EditingFrame;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.SlideElements.Datas;
using TelneMex.UI;
using TelneMex.UI.Alerts;
using TelneMex.UI.MediaLibrary;
using TelneMex.UI.Slides;
using TelneMex.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace TelneMex.TextPanel
{
    /// <summary>
    ///     Class defines operations for manipulating with text on slides.
    /// </summary>
    public class ElementsPanel : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps references that were saved under the older field names, so
        /// renaming these fields does not lose the scene wiring.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("textSettings")] private TextSettingsPanel _textSettings;
        [SerializeField] [FormerlySerializedAs("WatermarkSettings")] private WatermarkElementConfiguration _watermarkElementConfiguration;

        internal WatermarkElementConfiguration WatermarkElementConfiguration => _watermarkElementConfiguration;

        private void Awake()
        {
            // Subscribing in Awake keeps the handler attached even while this object is disabled;
            // the static event must be released in OnDestroy or it would keep calling into a
            // destroyed panel.
            SlidesManager.OnObjectSelectedEvent += OnSlideElementSelected;
        }

        private void OnDestroy()
        {
            SlidesManager.OnObjectSelectedEvent -= OnSlideElementSelected;
        }

        private void Start()
        {
            // Initialize fills the font dropdowns and sets the flag that the text panel's handlers
            // check, so it runs once here before the panel is hidden until a text element is
            // selected.
            _textSettings.Initialize();
            _textSettings.gameObject.SetActive(false);
        }

        /// <summary>
        ///     Function calls AddText of SlideManager.
        /// </summary>
        [UsedImplicitly]
        public void AddText()
        {
            SlidesManager.Instance.AddText();
        }

        /// <summary>
        ///    Function to open media library popup which can be used to add images.
        /// </summary>
        [UsedImplicitly]
        public void AddImage()
        {
           MediaLibraryController.Instance.ShowWindow();
        }

        [UsedImplicitly]
        public void AddWatermark()
        {
            // The last used folder is read from PlayerPrefs; when nothing is stored yet, the
            // user's Documents folder is used.
            var directory = PlayerPrefs.GetString("MediaLibraryLastLoadedImagePath", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            var files = SFB.StandaloneFileBrowser.OpenFilePanel("Select image", directory, Constants.MediaLibraryFileTypeFilter, false);
            // A cancelled dialog yields no path, so both an empty array and an empty first entry
            // are treated as "nothing chosen".
            if (files.Length > 0 && !String.IsNullOrEmpty(files[0]))
            {
                PlayerPrefs.SetString("MediaLibraryLastLoadedImagePath", Path.GetDirectoryName(files[0]));
                var current = Presentation.Current.Container;
                // The callback gets the stored object id, reads the texture back from the
                // container to get its pixel width and height, and passes these to AddWatermark;
                // import errors are shown through Alert.ShowErrorMessage.
                ImageTools.ImportImage(current, new Uri(files[0]), (oid, thumbnailId) =>
                {
                    var image = current.Get<Texture2D>(oid);
                    SlidesManager.Instance.AddWatermark(image.width, image.height, oid);
                }, Alert.ShowErrorMessage, false);
            }
        }

        /// <summary>
        ///     Function will be triggered from Undo Button.
        ///     Function will trigger SingleTon class function to get Undo operation.
        /// </summary>
        [UsedImplicitly]
        public void UndoHandler()
        {
            UndoController.Singleton.Undo();
        }

        /// <summary>
        ///     Function will be triggered from Redo Button.
        ///     Function will trigger SingleTon class function to get Redo operation.
        /// </summary>
        [UsedImplicitly]
        public void RedoHandler()
        {
            UndoController.Singleton.Redo();
        }

        private void OnSlideElementSelected(SelectableObject elementController)
        {
            // Both panels are hidden first, so a deselection (null), kinetic mode or an unknown
            // element type all end with neither panel shown.
            _textSettings.gameObject.SetActive(false);
            _watermarkElementConfiguration.gameObject.SetActive(false);
            
            if (Presentation.Current.IsKineticModeEnabled)
            {
                return;
            }

            if (elementController == null)
            {
                return;
            }

            // Text is checked first and returns; its data is handed over as TextElementData so the
            // panel shows that element's current font settings.
            if (elementController is TextElementController)
            {
                _textSettings.gameObject.SetActive(true);
                _textSettings.SetTextPropertiesInTextPanel(((elementController as BaseSlideElementController).Data) as TextElementData);
                return;
            }

            if (elementController is WatermarkElement)
            {
                _watermarkElementConfiguration.gameObject.SetActive(true);
                _watermarkElementConfiguration.Initialize(elementController as WatermarkElement);
            }
        }
    }
}
