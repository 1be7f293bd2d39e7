// The WorkingRegion scene's part for timeline: rows, zoom, ruler, playhead, preview player, duration window.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionTimeline
    {
        public static void Build(Transform root)
        {

        }
    }
}
