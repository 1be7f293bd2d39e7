// SKELETON
using UnityEngine;

namespace TelneMex.Video
{
    public class VideoTrackPlayerView : MonoBehaviour
    {
    }
}
