// SKELETON
using UnityEngine;

namespace TelneMex.Vidello
{
    public class VidelloController : MonoBehaviour
    {
        public static VidelloController sharedInstance;

        public void TryUploadVideo(string path) => throw new System.NotImplementedException();
    }
}
