using UnityEngine;

namespace TelneMex.UI.Slides
{
    /// <summary>
    /// A slide background's colours: Offset -1 paints StartColor alone, 0 a gradient to EndColor.
    /// </summary>
    public class UIGradient : MonoBehaviour
    {
        public float Offset;
        public Color StartColor = Color.white;
        public Color EndColor = Color.white;
    }
}
