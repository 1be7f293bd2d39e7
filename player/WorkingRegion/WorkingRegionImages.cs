// The WorkingRegion scene's part for images: media library, image and watermark prefabs, watermark settings, Pixabay web tab.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionImages
    {
        public static void Build(Transform root)
        {

        }
    }
}
