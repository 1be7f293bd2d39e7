namespace FullSerializer
{
    /// <summary>
    /// Describes JSON data types.
    /// </summary>
    public enum fsDataType {
        /// <summary>
        /// An array.
        /// </summary>
        Array,

        /// <summary>
        /// An object.
        /// </summary>
        Object,

        /// <summary>
        /// A fractional number.
        /// </summary>
        Double,

        /// <summary>
        /// A whole number.
        /// </summary>
        Int64,

        /// <summary>
        /// True or false.
        /// </summary>
        Boolean,

        /// <summary>
        /// A string.
        /// </summary>
        String,

        /// <summary>
        /// Null.
        /// </summary>
        Null
    }
}
