// The WorkingRegion scene's part for text: ElementsPanel, TextSettingsPanel, text prefab, EditSlidesPanel, effects, colour picker, SnapshotController.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionText
    {
        public static void Build(Transform root)
        {

        }
    }
}
