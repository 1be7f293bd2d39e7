// The WorkingRegion scene's part for video: VideoManager, tracks, AddVideoPanel, track list.
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.Video;
using TelneMex.Views.Video;
using TelneMex.Views.VideoTrack;
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>
    /// Builds the video parts under a Video node, and the AddVideoPanel buttons. The VideoManager's
    /// GameObject, not the component, is passed to every part that needs it as _videoManagerObject.
    /// </summary>
    public static class WorkingRegionVideo
    {
        public static void Build(Transform root)
        {
            var video = Node("Video", root).transform;
            var prefabs = Node("Prefabs", video, false).transform;

            // A FullScreenProgressbarController must already exist under root to serve as the
            // manager's _loader.
            var manager = Add<VideoManager>("VideoManager", video).Set("_loader", Find<FullScreenProgressbarController>(root)).gameObject;
            Add<VideoTrackManager>("VideoTrackManager", video).Set("_videoManagerObject", manager);
            var view = Add<VideoTrackPlayerView>("VideoTrackPlayerView", video);
            view.Set("_videoManagerObject", manager).Set("_view", Node("View", view.transform));

            // The panel starts inactive. ShowWindow and HideWindow open and close it, and its
            // buttons import a local video or open the Pixabay search.
            var panel = Add<AddVideoPanel>("AddVideoPanel", video, false).Set("_videoManagerObject", manager);
            Add<Button>("AddVideo", video).onClick.Wire(panel, nameof(AddVideoPanel.ShowWindow));
            Add<Button>("Local", panel.transform).onClick.Wire(panel, nameof(AddVideoPanel.ImportLocalVideo));
            Add<Button>("Pixabay", panel.transform).onClick.Wire(panel, nameof(AddVideoPanel.OpenPixabaySearchVideo));
            Add<Button>("Close", panel.transform).onClick.Wire(panel, nameof(AddVideoPanel.HideWindow));

            // The video cell reuses the audio cell builder and adds a Behind toggle as its
            // _layerSwitcher.
            var videoCell = WorkingRegionAudio.AudioCellTemplate<VideoTrackViewCell>("VideoCell", prefabs);
            videoCell.Set("_layerSwitcher", Add<Toggle>("Behind", videoCell.transform));
            // The track list is built with an audio cell template, and the video cell is set
            // afterwards as _videoCellPrefabSource.
            WorkingRegionAudio.TrackList<PresentationVideoAudioTrackListViewController>("VideoTracks", video,
                    WorkingRegionAudio.AudioCellTemplate<Audio.AudioViewCell>("AudioCell", prefabs))
                .Set("_videoCellPrefabSource", videoCell.gameObject);
        }
    }
}
