/*
 * Debug screen that lets the user pick a video file and a destination folder through native
 * dialogs, imports the file with VideoImporter into a ContainerVideoTestManager rooted at that
 * folder, and shows either the resulting video, mask and audio paths or the error message.
 * OnEnable wires three button streams that last only until the component is disabled, so each
 * re-enable subscribes again. The two picker handlers fill _path and _destFolder, and the import
 * button stays non-interactable until both are set.
 */
using System;
using TelneMex.Models.Video;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.Views.Video;
using SFB;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


namespace TelneMex.DebugDetail
{
    public class ImportVideoTestController : MonoBehaviour
    {
        [SerializeField]
        private Button _selectVideoButton;
        [SerializeField]
        private Text _videoPathLabel;
        [SerializeField]
        private Button _selectDestinationButton;
        [SerializeField]
        private Text _destinationPathLabel;
        [SerializeField]
        private Button _importButton;
        [SerializeField]
        private Text _importResultLabel;

        [SerializeField]
        private FullScreenProgressbarController _loader;

        /// <summary>
        /// Replaced with a new instance each time a destination folder is chosen, so an import
        /// writes through the manager for the latest folder, and BriefToText reads paths back from
        /// that same instance.
        /// </summary>
        private IContainerVideoManager _containerVideoManager;

        private string _path;
        private string _destFolder;

        private void OnEnable()
        {
            // Restores the button state on re-enable, because the chosen paths survive a disable
            // while the subscriptions do not.
            _importButton.interactable = CanImport();

            _selectVideoButton.onClick.AsObservable().TakeUntilDisable(this).Subscribe(_ =>
            {
                var paths = StandaloneFileBrowser.OpenFilePanel(
                    "Select video for import",
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Constants.VideoFileTypeFilter,
                    false);

                // A cancelled dialog gives no path or an empty one, and the earlier selection is
                // then kept.
                if (paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
                {
                    return;
                }

                _path = paths[0];

                _videoPathLabel.text = _path;
                _importButton.interactable = CanImport();
            });

            _selectDestinationButton.onClick.AsObservable().TakeUntilDisable(this).Subscribe(_ =>
            {
                var paths = StandaloneFileBrowser.OpenFolderPanel(
                    "Select destination folder",
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    false);

                if (paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
                {
                    return;
                }

                _destFolder = paths[0];
                _destinationPathLabel.text = _destFolder;

                _containerVideoManager = new ContainerVideoTestManager(_destFolder);
                _importButton.interactable = CanImport();
            });

            _importButton.onClick.AsObservable().TakeUntilDisable(this).Subscribe(_ =>
            {
                var importer = new VideoImporter();
                // The loader is shown before the import starts and hidden in both the success and
                // the error callback, so one of them has to run to uncover the screen.
                _loader.Show(true, null);
                _loader.SetTitle("Video importing");
                _loader.SetTranslucent(true);
                importer.ImportVideo(new Uri(_path), _containerVideoManager, brief =>
                {
                    _importResultLabel.text = BriefToText(brief);
                    _loader.Show(false, null);
                }, exception =>
                {
                    _importResultLabel.text = exception.Message;
                    _loader.Show(false, null);
                });
            });
        }

        /// <summary>
        /// Resolves the brief's video, mask and audio ids to file paths through the current
        /// container manager and joins them, separated by blank lines, into the result label text.
        /// </summary>
        private string BriefToText(IVideoBrief brief)
        {
            var videoPath = _containerVideoManager.GetVideoPath(brief.VideoId);
            var maskPath = _containerVideoManager.GetVideoPath(brief.MaskId);
            var audioTrackPath = _containerVideoManager.GetAudioPath(brief.AudioTrackId);

            return $"main video: {videoPath}\n\nmask video: {maskPath}\n\naudio track: {audioTrackPath}";
        }

        private bool CanImport()
        {
            return _path != null && _destFolder != null;
        }
    }
}
