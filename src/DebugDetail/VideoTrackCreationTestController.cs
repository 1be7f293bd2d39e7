/*
 * Writes a console log line each time a VideoTrackModel with a string id is added to the current
 * presentation's container, through a listener subscribed once in Awake.
 */
using TelneMex.Core.Data;
using TelneMex.Models.VideoTrack;
using TelneMex.Presentations;
using TelneMex.Views.VideoTrack;
using UnityEngine;

namespace TelneMex.DebugDetail
{
    public class VideoTrackCreationTestController : MonoBehaviour
    {
        private IContainerListener _containerListener;

        private void Awake()
        {
            _containerListener = new ContainerListener();
            Presentation.Current.Container.SubscriberManager.Subscribe<VideoTrackModel>(_containerListener);
        }

        /// <summary>
        /// Entries whose key is not a string or whose value is not a VideoTrackModel are ignored.
        /// </summary>
        private class ContainerListener : BasicContainerListener
        {
            public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
            {
                if (!(key is string id))
                {
                    return;
                }

                if (!(value is VideoTrackModel track))
                {
                    return;
                }

                Debug.LogFormat("VideoTrack with id {0} was added to current presentation", id);
            }
        }
    }
}
