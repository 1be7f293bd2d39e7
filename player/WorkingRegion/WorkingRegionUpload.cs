// The WorkingRegion scene's part for uploads: UploadController, Vidello window; then the Pixabay video search window.
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.UI.Publish;
using TelneMex.Vidello;
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>
    /// Adds the upload controller and the Vidello window with an API key panel and an upload panel,
    /// then builds the Pixabay search window.
    /// </summary>
    public static class WorkingRegionUpload
    {
        public static void Build(Transform root)
        {
            // The progress bar controller must already exist under root for Find to hand it over
            // as _loader.
            Add<UploadController>("UploadController", root).Set("_loader", Find<FullScreenProgressbarController>(root));

            var vidello = Add<VidelloController>("Vidello", root);
            var keyPanel = Node("KeyPanel", vidello.transform, false).transform;
            // Both panels start inactive. Each panel has its own Close button, and both buttons
            // call OnClose.
            var uploadPanel = Node("UploadPanel", vidello.transform, false).transform;
            vidello.Set("_keyPanel", keyPanel.gameObject).Set("_apiKey", Add<InputField>("ApiKey", keyPanel))
                .Set("_uploadPanel", uploadPanel.gameObject).Set("_projects", Add<Dropdown>("Projects", uploadPanel))
                .Set("_videoName", Add<InputField>("VideoName", uploadPanel));
            Add<Button>("Connect", keyPanel).onClick.Wire(vidello, nameof(VidelloController.OnConnect));
            Add<Button>("Close", keyPanel).onClick.Wire(vidello, nameof(VidelloController.OnClose));
            Add<Button>("Upload", uploadPanel).onClick.Wire(vidello, nameof(VidelloController.OnUpload));
            Add<Button>("Close", uploadPanel).onClick.Wire(vidello, nameof(VidelloController.OnClose));

            // The Pixabay window is built last, after the Vidello window.
            WorkingRegionPixabay.Build(root);
        }
    }
}
