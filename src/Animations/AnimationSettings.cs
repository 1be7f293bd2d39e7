using System.Collections.Generic;
using UnityEngine;

namespace TelneMex.Animations
{
    /// <summary>
    /// The slide transitions offered in the editor, "None" first (the asset at Constants.PATH_TO_ANIMATION_SETTINGS_ASSET).
    /// </summary>
    public class AnimationSettings : ScriptableObject
    {
        public List<OptionItem> AnimationSettingsList = new List<OptionItem>();
    }
}
