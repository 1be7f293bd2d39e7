// SKELETON
using UnityEngine;

namespace TelneMex.UI.TimelineBar
{
    public class TimelineZoomer : MonoBehaviour
    {
        public struct TimelineZoomData
        {
            public float Scale;
            public float BaseWidth;
        }
    }
}
