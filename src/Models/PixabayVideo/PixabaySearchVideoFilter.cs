/*
 * Mutable set of video search criteria, including language, category, minimum size and sort order,
 * that can be duplicated through Clone.
 */
#pragma warning disable 660

using System;

namespace TelneMex.Models.PixabayVideo
{
    public class PixabaySearchVideoFilter : ICloneable
    {
        // Constructors
        public PixabaySearchVideoFilter()
        {
        }

        public string Language { get; set; }
        public string TypeOfVideo { get; set; }
        public string Category { get; set; }
        public int MinimalWidth { get; set; }
        public int MinimalHeight { get; set; }
        public bool EditorsChoice { get; set; }
        public bool SafeSearch { get; set; }
        public string SortOrder { get; set; }

        #region MemberwiseClone:

        /// <summary>
        /// MemberwiseClone makes a shallow copy, but every property is a string, int or bool, so
        /// the copy shares nothing mutable with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
