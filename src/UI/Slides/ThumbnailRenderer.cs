// SKELETON
using UnityEngine;

namespace TelneMex.UI.Slides
{
    public class ThumbnailRenderer : MonoBehaviour
    {
        public static ThumbnailRenderer Instance { get; private set; }

        public void MakeThumbnail(SlideController slide, Texture2D target) => throw new System.NotImplementedException();
    }
}
