/*
 * Window wrapper that shows and hides the media library together with the base window. It wires
 * the library's close callback to HideWindow, so closing from inside the library goes through the
 * same path.
 */
using TelneMex.Utils.WindowManager;
using UnityEngine;

namespace TelneMex.UI.MediaLibrary
{
    /// <summary>
    /// Opens and closes the media library window.
    /// </summary>
    public class MediaLibraryController : UiWindow
    {
        public static MediaLibraryController Instance { get; private set; }

        [SerializeField] private MediaLibraryWindow _mediaLibraryWindow;

        private void Awake()
        {
            Instance = this;
            _mediaLibraryWindow.CloseCallback = HideWindow;
        }

        public override void ShowWindow()
        {
            base.ShowWindow();
            _mediaLibraryWindow.ShowMediaLibrary();
        }

        public override void HideWindow()
        {
            base.HideWindow();
            _mediaLibraryWindow.HideMediaLibrary();
        }
    }
}
