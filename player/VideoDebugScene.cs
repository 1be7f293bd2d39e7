// The VideoDebug scene: the video manager with its progress bar, the track manager, a SlidesManager (a
// video longer than the presentation changes its length) and the debug controllers of video import.
using TelneMex.DebugDetail;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.Views.Video;
using TelneMex.Views.VideoTrack;
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    public static class VideoDebugScene
    {
        public static void Build()
        {
            var root = Add<Canvas>("VideoDebug").transform;
            var loader = Add<FullScreenProgressbarController>("Progressbar", root);
            var overlay = Node("Overlay", loader.transform, false).transform;
            loader.Set("_overlay", overlay.gameObject).Set("_background", Add<Image>("Background", overlay))
                .Set("_title", Add<Text>("Title", overlay)).Set("_status", Add<Text>("Status", overlay)).Set("_progress", Add<Text>("Progress", overlay));

            var manager = Add<VideoManager>("VideoManager", root).Set("_loader", loader).gameObject;
            Add<VideoTrackManager>("VideoTrackManager", root).Set("_videoManagerObject", manager);

            var storage = Add<VideoStorageTestController>("VideoStorageTest", root);
            storage.Set("_importButton", Add<Button>("Import", storage.transform)).Set("_videoManagerObject", manager);

            var import = Add<ImportVideoTestController>("ImportVideoTest", root).Set("_loader", loader);
            var t = import.transform;
            import.Set("_selectVideoButton", Add<Button>("SelectVideo", t)).Set("_selectDestinationButton", Add<Button>("SelectDestination", t))
                .Set("_importButton", Add<Button>("Import", t));
            import.Set("_videoPathLabel", Add<Text>("VideoPath", t)).Set("_destinationPathLabel", Add<Text>("DestinationPath", t))
                .Set("_importResultLabel", Add<Text>("Result", t));

            Add<VideoTrackCreationTestController>("VideoTrackCreationTest", root);
            Add<Button>("Save", root).onClick.Wire(Add<VideoTrackSavingTestController>("VideoTrackSavingTest", root), nameof(VideoTrackSavingTestController.OnClick));
        }
    }
}
