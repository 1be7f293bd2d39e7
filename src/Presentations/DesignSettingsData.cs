using System;
using UnityEngine;

namespace TelneMex.Presentations
{
    /// <summary>
    /// Serializable text design settings. Defaults: no animation, white text, and a named font.
    /// </summary>
    [Serializable]
    public class DesignSettingsData
    {
        public string TypeTextStyle;
        public string TemplateId;
        public string AnimationName = "None";
        public string FontName = "Arial rounded MT Bold";
        public Color TextColor = Color.white;
    }
}
