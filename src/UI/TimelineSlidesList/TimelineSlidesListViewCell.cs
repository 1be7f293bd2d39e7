using UnityEngine;

namespace TelneMex.UI.TimelineSlidesList
{
    public class TimelineSlidesListViewCell : MonoBehaviour
    {
    }
}
