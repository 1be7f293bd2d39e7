// The WorkingRegion scene's part for video: VideoManager, tracks, AddVideoPanel, track list.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionVideo
    {
        public static void Build(Transform root)
        {

        }
    }
}
