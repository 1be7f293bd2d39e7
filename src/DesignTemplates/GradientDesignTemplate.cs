/*
 * Gradient design template that holds a start and a finish color and stores each one in the
 * Hashtable as an "r,g,b,a" string of byte values. FromObject parses both strings before the base
 * reads the id and name.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TelneMex.DesignTemplates
{
    [Obsolete]
    public class GradientDesignTemplate : DesignTemplate
    {
        private const string _START_COLOR_PROPERTY_NAME = "StartColor";
        private const string _FINISH_COLOR_PROPERTY_NAME = "FinishColor";

        private const string _NAME = "Gradient Color";

        #region Ctor & Dtor

        public GradientDesignTemplate() : 
            base(_NAME)
        {
            
        }
        
        #endregion
        
        #region Implementation of DesignTemplate

        public override PatternType Type { get { return PatternType.Gradient; } }

        #endregion
        
        #region Properties

        public Color32 StartColor { get; private set; }
        public Color32 FinishColor { get; private set; }

        #endregion

        #region Serialize
        
        [Obsolete]
        public override void ToObject(ref Hashtable value)
        {
            base.ToObject(ref value);

            // Example: opaque red is written as "255,0,0,255".
            value.Add(_START_COLOR_PROPERTY_NAME, string.Format("{0},{1},{2},{3}", StartColor.r, StartColor.g, StartColor.b, StartColor.a));
            value.Add(_FINISH_COLOR_PROPERTY_NAME, string.Format("{0},{1},{2},{3}", FinishColor.r, FinishColor.g, FinishColor.b, FinishColor.a));
        }
        
        [Obsolete]
        public override void FromObject(Hashtable value)
        {
            // A null table leaves the colors and the base fields unchanged.
            if (value == null)
            {
                return;
            }
            var startColorString = value[_START_COLOR_PROPERTY_NAME] as string;
            // Both color keys must be present and hold four comma-separated numbers from 0 to 255;
            // Convert.ToByte throws for values outside that range, and a missing component leaves
            // Split with too few parts.
            var startColorStringArray = startColorString.Split(',');
       
            StartColor = new Color32(
                Convert.ToByte(startColorStringArray[0]),
                Convert.ToByte(startColorStringArray[1]),
                Convert.ToByte(startColorStringArray[2]),
                Convert.ToByte(startColorStringArray[3]));

            var finishColorString = value[_FINISH_COLOR_PROPERTY_NAME] as string;
            var finishColorStringArray = finishColorString.Split(',');
        
            FinishColor = new Color32(
                Convert.ToByte(finishColorStringArray[0]),
                Convert.ToByte(finishColorStringArray[1]),
                Convert.ToByte(finishColorStringArray[2]),
                Convert.ToByte(finishColorStringArray[3]));

            base.FromObject(value);
        }
        #endregion
    }
}
