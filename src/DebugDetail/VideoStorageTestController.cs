/*
 * Debug screen that imports a user-chosen video through an IVideoManager component and reports the
 * outcome in alerts. Awake registers a listener for VideoBrief entries on the current
 * presentation's container before wiring the button, so the result reaches the user as a container
 * event rather than through a callback. An added brief shows its id, and an error reported for the
 * VideoBrief type shows the exception message. The button only starts the import and does nothing
 * on a cancelled file dialog.
 */
using System;
using TelneMex.Core.Data;
using TelneMex.Models.Video;
using TelneMex.Presentations;
using TelneMex.UI.Alerts;
using TelneMex.Views.Video;
using SFB;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace TelneMex.DebugDetail
{
    public class VideoStorageTestController : MonoBehaviour
    {
        [SerializeField]
        private Button _importButton;
        [SerializeField]
        private GameObject _videoManagerObject;

        /// <summary>
        /// Taken from the serialized object rather than created here, so that object has to carry a
        /// component implementing IVideoManager.
        /// </summary>
        private IVideoManager _videoManager;

        private IContainerListener _containerListener;

        private void Awake()
        {
            _containerListener = new ContainerListener();
            Presentation.Current.Container.SubscriberManager.Subscribe<VideoBrief>(_containerListener);

            _videoManager = _videoManagerObject.GetComponent<IVideoManager>();

            _importButton.onClick.AsObservable().Subscribe(_ =>
            {
                var paths = StandaloneFileBrowser.OpenFilePanel(
                    "Select video for import",
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Constants.VideoFileTypeFilter,
                    false);

                if (paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
                {
                    return;
                }

                _videoManager.ImportVideo(new Uri(paths[0]), null);
            });
        }

        /// <summary>
        /// Acts only on events with a string key: additions must hold an IVideoBrief, and errors
        /// must be an Exception reported for the VideoBrief type; anything else is ignored.
        /// </summary>
        private class ContainerListener : BasicContainerListener
        {
            public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
            {
                if (!(value is IVideoBrief brief))
                {
                    return;
                }

                if (!(key is string id))
                {
                    return;
                }

                Alert.Build(AlertType.Simple)
                    .SetText("Video was imported. Guid = " + id)
                    .Display();
            }

            public override void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type)
            {
                if (!Equals(type, typeof(VideoBrief)))
                {
                    return;
                }

                if (!(key is string id))
                {
                    return;
                }

                if (!(error is Exception exception))
                {
                    return;
                }

                Alert.Build(AlertType.Simple)
                    .SetTitle("Exception")
                    .SetText(exception.Message)
                    .Display();
            }
        }
    }
}
