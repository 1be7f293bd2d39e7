// The WorkingRegion scene's part for the base: Canvas root, SlidesManager, slide list, selection frame, layers, thumbnails, hot keys, event system, save button.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionBase
    {
        public static Transform Build()
        {
            return null;
        }
    }
}
