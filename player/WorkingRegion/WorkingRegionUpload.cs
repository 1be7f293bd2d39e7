// The WorkingRegion scene's part for uploads: UploadController, Vidello window.
using UnityEngine;

namespace TelneMex.Player
{
    public static class WorkingRegionUpload
    {
        public static void Build(Transform root)
        {

        }
    }
}
