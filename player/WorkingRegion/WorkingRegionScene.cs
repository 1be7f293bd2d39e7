// The slide editor scene: the base (slides, slide list, selection frame, layers, thumbnails) and the
// parts each area adds to it, in this order.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionScene
    {
        public static void Build()
        {
            var root = WorkingRegionBase.Build();
            WorkingRegionText.Build(root);
            WorkingRegionImages.Build(root);
            WorkingRegionScrollUp.Build(root);
            WorkingRegionAudio.Build(root);
            WorkingRegionVideo.Build(root);
            WorkingRegionTimeline.Build(root);
            WorkingRegionExport.Build(root);
            WorkingRegionUpload.Build(root);
        }
    }
}
