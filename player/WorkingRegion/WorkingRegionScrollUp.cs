// The WorkingRegion scene's part for scroll-up text: view models, prefab, editor.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionScrollUp
    {
        public static void Build(Transform root)
        {

        }
    }
}
