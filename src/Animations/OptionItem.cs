using System;
using UnityEngine;

namespace TelneMex.Animations
{
    /// <summary>
    /// A slide transition: its name, its clip and whether it animates the current slide.
    /// </summary>
    [Serializable]
    public class OptionItem
    {
        public string Name;
        public AnimationClip Clip;
        public bool ApplyCurrentSlide;
    }
}
