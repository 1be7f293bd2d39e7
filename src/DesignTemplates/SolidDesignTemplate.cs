/*
 * Saves and loads a one-colour template, and provides the colour string helpers that the kinetic
 * template also uses.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TelneMex.DesignTemplates
{
    /// <summary>
    /// One-colour template; the colour is stored as an "r,g,b,a" byte string.
    /// </summary>
    [Obsolete]
    public class SolidDesignTemplate : DesignTemplate
    {
        private const string _COLOR_PROPERTY_NAME = "Color";

        public SolidDesignTemplate() : base("Solid Color")
        {
        }

        public override PatternType Type => PatternType.Solid;

        public Color32 Color { get; set; }

        [Obsolete]
        public override void ToObject(ref Hashtable value)
        {
            base.ToObject(ref value);
            value.Add(_COLOR_PROPERTY_NAME, ColorToString(Color));
        }

        [Obsolete]
        public override void FromObject(Hashtable value)
        {
            // A missing entry gives null, and ColorFromString then throws when it splits it.
            Color = ColorFromString((string) value[_COLOR_PROPERTY_NAME]);
            base.FromObject(value);
        }

        internal static string ColorToString(Color32 color)
        {
            // For example, Color32(255, 128, 0, 255) becomes "255,128,0,255".
            return string.Format("{0},{1},{2},{3}", color.r, color.g, color.b, color.a);
        }

        internal static Color32 ColorFromString(string value)
        {
            // Parts after the fourth are ignored, fewer than four parts throw
            // IndexOutOfRangeException, and a part outside 0..255 makes Convert.ToByte throw
            // OverflowException.
            var parts = value.Split(',');
            return new Color32(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2]), Convert.ToByte(parts[3]));
        }
    }
}
