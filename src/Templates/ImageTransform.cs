/*
 * Holds where a background image sits on the slide: its anchors and its size as a share of the
 * slide. toObject writes the six values to flat keys of a Hashtable. fromObject reads the same
 * keys back, so a table written by one is read correctly by the other.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TelneMex.Templates
{
    /// <summary>
    /// Where a background image sits on the slide: anchors and its size as a share of the slide.
    /// </summary>
    public class ImageTransform
    {
        /// <summary>
        /// Anchor values are shares of the slide, e.g. (0.25, 0.1) to (0.75, 0.9) for a centred
        /// image.
        /// </summary>
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public float normolizedWidth;
        public float normolizedHeight;

        /// <summary>
        /// Hashtable.Add throws if any of these six keys is already in the table.
        /// </summary>
        public void toObject(ref Hashtable value)
        {
            value.Add("AnchorMinX", anchorMin.x);
            value.Add("AnchorMinY", anchorMin.y);
            value.Add("AnchorMaxX", anchorMax.x);
            value.Add("AnchorMaxY", anchorMax.y);
            value.Add("NormolizedWidth", normolizedWidth);
            value.Add("NormolizedHeight", normolizedHeight);
        }

        public void fromObject(Hashtable value)
        {
            // Convert.ToSingle turns a missing key into 0 and accepts any boxed numeric type.
            float Get(string key) => Convert.ToSingle(value[key]);
            anchorMin = new Vector2(Get("AnchorMinX"), Get("AnchorMinY"));
            anchorMax = new Vector2(Get("AnchorMaxX"), Get("AnchorMaxY"));
            normolizedWidth = Get("NormolizedWidth");
            normolizedHeight = Get("NormolizedHeight");
        }
    }
}
