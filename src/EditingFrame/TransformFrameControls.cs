// SKELETON
using UnityEngine;

namespace TelneMex.EditingFrame
{
    public class TransformFrameControls : MonoBehaviour
    {
        public bool isSaveAspectRatio;

        public bool IsActive
        {
            set => throw new System.NotImplementedException();
        }

        public Rect UvRect
        {
            set => throw new System.NotImplementedException();
        }

        public void ResetFrame() => throw new System.NotImplementedException();

        public static Rect GetUvRect(RectTransform element, RectTransform parent) => throw new System.NotImplementedException();
    }
}
