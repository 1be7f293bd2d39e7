using System;
using UnityEngine;

namespace TelneMex.Presentations
{
    /// <summary>
    /// The font and colour new text of a presentation starts with.
    /// </summary>
    [Serializable]
    public class TextFontAndColor
    {
        public string FontName = FontManager.NAME_OF_DEFAULT_FONT;
        public Color TextColor = Color.white;
    }
}
