/*
 * Unity component that imports videos for the current presentation and stores each resulting brief
 * in the presentation container under a GUID key. ImportVideo shows a full-screen loader, hands
 * the URI to a VideoImporter together with a local path resolver, and returns the key at once. The
 * brief is stored under that key only on success; a failure logs the exception, shows an alert and
 * notifies container subscribers. Files live in a VideoContainer folder under the presentation
 * root. RemoveVideo deletes the video, mask and audio files before removing the brief. Awake must
 * run before any import.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;
using TelneMex.UI.FullScreenProgressbar;
using EPOOutline;
using TelneMex.Core.Data;
using TelneMex.Models.Video;
using TelneMex.Presentations;
using TelneMex.UI.Alerts;
using TelneMex.Utils;
using Object = UnityEngine.Object;

namespace TelneMex.Views.Video
{
    public class VideoManager : MonoBehaviour, IVideoManager
    {
        /// <summary>
        /// Resolves file paths inside the current presentation's folder. Reading ContainerPath
        /// creates the folder when it is missing, so each path it hands out points into an existing
        /// directory before ffmpeg writes there.
        /// </summary>
        private class LocalContainerVideoManager : IContainerVideoManager
        {
            public string ContainerPath
            {
                get
                {
                    // Presentation.Current is read on every access, so paths follow whichever
                    // presentation is current at call time.
                    string result = Path.Combine(PresentationManager.GetPresentationRootPath(Presentation.Current.Id),
                        _VIDEO_CONTAINER);
                    if (!Directory.Exists(result))
                    {
                        Directory.CreateDirectory(result);
                    }
                    return result;
                }
            }

            public string GetVideoPath(string videoName)
            {
                var fileName = videoName + _VIDEO_EXTENTION;
                return Path.Combine(ContainerPath, fileName);
            }

            public string GetAudioPath(string audioName)
            {
                var fileName = audioName + _AUDIO_EXTENTION;
                return Path.Combine(ContainerPath, fileName);
            }
        }

        [SerializeField] private FullScreenProgressbarController _loader;
        
        private const string _VIDEO_EXTENTION = ".mp4";
        private const string _AUDIO_EXTENTION = ".ogg";
        private const string _VIDEO_CONTAINER = "VideoContainer";

        private IContainer _container;
        private IContainerVideoManager _containerVideo;
        private IVideoImporter _importer;
        
        private void Awake()
        {
            _container = Presentation.Current.Container;
            _importer = new VideoImporter();
            _containerVideo = new LocalContainerVideoManager();
        }

        public string ImportVideo(Uri uri, Action finalAction = null)
        {
            _loader.Show(true);
            _loader.SetTitle("Video importing");
            _loader.SetTranslucent(true);

            // The key is returned before the import finishes, so a caller can hold it while no
            // brief exists yet; on failure nothing is ever stored under it.
            var guid = Guid.NewGuid().ToString();
            _importer.ImportVideo(uri, _containerVideo, brief =>
                {
                    try
                    {
                        var videoBrief = (VideoBrief)brief;

                        _container.Put<string, VideoBrief>(videoBrief, guid);
                    }
                    finally
                    {
                        // Through the finally block, finalAction runs and the loader hides even
                        // when the cast or Put throws.
                        if (finalAction != null)
                        {
                            finalAction();
                        }

                        _loader.Show(false);
                    }
                },
                (exception) =>
                {
                    Debug.LogException(exception);
                    Alert.Build(AlertType.Simple)
                        .SetTitle("Attention")
                        .SetText("Failed to import file as video")
                        .Display();

                    // Reports the failure to container subscribers with a null key, since no brief
                    // was stored.
                    _container.SubscriberManager.ObjectDidError<string, Exception>(this, null, exception,
                        typeof(VideoBrief));

                    if (finalAction != null)
                    {
                        finalAction();
                    }

                    _loader.Show(false);
                });

            return guid;
        }

        public void RemoveVideo(string guid)
        {
            var videoBrief = _container.Get<VideoBrief>(guid);
            // The mask is resolved with GetVideoPath because the importer wrote it as a video
            // file.
            FileUtils.RemoveFile(_containerVideo.GetVideoPath(videoBrief.VideoId));
            FileUtils.RemoveFile(_containerVideo.GetVideoPath(videoBrief.MaskId));
            FileUtils.RemoveFile(_containerVideo.GetAudioPath(videoBrief.AudioTrackId));

            _container.Remove<VideoBrief>(guid);
        }

        public string GetVideoPath(string videoName)
        {
            return _containerVideo.GetVideoPath(videoName);
        }

        public string GetAudioPath(string audioName)
        {
            return _containerVideo.GetAudioPath(audioName);
        }
    }
}
