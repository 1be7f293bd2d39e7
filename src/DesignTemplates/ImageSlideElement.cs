/*
 * Image slide element with a size, 300 by 300 by default, and a tint color, white by default, that
 * is saved into and restored from a Hashtable next to the base slide element fields. Size is
 * stored as two numbers and the color as an "r,g,b,a" byte string. FromObject keeps the current
 * value of any key that is missing.
 */
using System;
using System.Collections;
using TelneMex.SlideElements;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.DesignTemplates
{
    [Serializable]
    public class ImageSlideElement : SlideElement
    {
        private const string _IMAGE_SIZE_X_PROPERTY_NAME = "SizeX";
        private const string _IMAGE_SIZE_Y_PROPERTY_NAME = "SizeY";
        private const string _COLOR_PROPERTY_NAME = "Color";
        
        private const float _DEFAULT_SIZE_X = 300;
        private const float _DEFAULT_SIZE_Y = 300;

        #region Ctor & Dtor

        public ImageSlideElement()
        {
            Color = UnityEngine.Color.white;
            Size = new Vector2(_DEFAULT_SIZE_X, _DEFAULT_SIZE_Y);
            Angle = 0;
        }

        #endregion

        #region Implementation of SlideElement

        public Vector2 Size { get; set; }

        public Color32 Color { get; set; }

        public override SlideElementType Type => SlideElementType.Image;

        #endregion

        #region Serialize
        
        [Obsolete]
        public override void ToObject(ref Hashtable value)
        {
            base.ToObject(ref value);

            value.Add(_IMAGE_SIZE_X_PROPERTY_NAME, Size.x);
            value.Add(_IMAGE_SIZE_Y_PROPERTY_NAME, Size.y);
            value.Add(_COLOR_PROPERTY_NAME, string.Format("{0},{1},{2},{3}", Color.r, Color.g, Color.b, Color.a));
        }
        
        [Obsolete]
        public override void FromObject(Hashtable value)
        {
            if (value == null)
            {
                return;
            }

            // Size changes only when both SizeX and SizeY are present; either one alone is
            // ignored.
            if (value.Contains(_IMAGE_SIZE_X_PROPERTY_NAME) && value.Contains(_IMAGE_SIZE_Y_PROPERTY_NAME))
            {
                var x = Convert.ToDouble(value[_IMAGE_SIZE_X_PROPERTY_NAME].ToString());
                var y = Convert.ToDouble(value[_IMAGE_SIZE_Y_PROPERTY_NAME].ToString());

                Size = new Vector2((float)x, (float)y);
            }
                
            // The as-cast gives null for a missing or non-string color, which leaves the white
            // default or the earlier color in place.
            var colorString = value[_COLOR_PROPERTY_NAME] as string;
            if (colorString != null)
            {
                var colorStringArray = colorString.Split(',');
                
                Color = new Color32(
                    Convert.ToByte(colorStringArray[0]),
                    Convert.ToByte(colorStringArray[1]),
                    Convert.ToByte(colorStringArray[2]),
                    Convert.ToByte(colorStringArray[3]));
            }
            
            base.FromObject(value);
        }
        
        #endregion
    }
}
