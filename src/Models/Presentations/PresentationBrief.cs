#pragma warning disable 660

using System;

namespace TelneMex.Models.Presentations
{
    /// <summary>
    ///     Pres preview model.
    /// </summary>
    [Serializable]
    public class PresentationBrief : ICloneable
    {
        /// <summary>
        ///     The time and date of pres creation.
        /// </summary>
        public DateTime CreationDateTime;

        /// <summary>
        ///     Name. Displays in pres manager.
        /// </summary>
        public string Name;

        /// <summary>
        ///     User defined tags.
        /// </summary>
        public string TagString = string.Empty;

        #region ICloneable members

        /// <inheritdoc />
        public object Clone()
        {
            var result = new PresentationBrief();
            result.Name = Name;
            result.CreationDateTime = DateTime.Now;
            result.TagString = TagString;
            return result;
        }

        #endregion // ICloneable members
    }
}
