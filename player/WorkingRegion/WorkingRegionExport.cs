// The WorkingRegion scene's part for export: publish wizard, VideoCreator, PublishPanel.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionExport
    {
        public static void Build(Transform root)
        {

        }
    }
}
