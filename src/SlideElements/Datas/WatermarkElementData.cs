/*
 * Stores a watermark: the picture data of an image element plus an opacity. The table constructor
 * reads the id and texture through the base and then Opacity. ToJson extends the base table, and
 * Type reports Watermark.
 */
using System;
using System.Collections;

namespace TelneMex.SlideElements.Datas
{
    /// <summary>
    /// A watermark picture with its opacity.
    /// </summary>
    public class WatermarkElementData : ImageElementData
    {
        public WatermarkElementData()
        {
        }

        /// <summary>
        /// Convert.ToSingle accepts a boxed double or integer from the table; a missing key yields
        /// 0.
        /// </summary>
        public WatermarkElementData(IDictionary value) : base(value)
        {
            Opacity = Convert.ToSingle(value["Opacity"]);
        }

        /// <summary>
        /// A new watermark defaults to fully opaque.
        /// </summary>
        public float Opacity = 1f;

        public override SlideElementType Type => SlideElementType.Watermark;

        public override Hashtable ToJson()
        {
            // The base table already carries TextureIdentifier, and its Type key reads "Watermark"
            // because Type is overridden.
            var result = base.ToJson();
            result.Add("Opacity", Opacity);
            return result;
        }
    }
}
