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
            // The editor's base gives the SlidesManager what it needs, the progress bar and the save button.
            var root = WorkingRegionBase.Build();
            var loader = Find<FullScreenProgressbarController>(root);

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
        }
    }
}
