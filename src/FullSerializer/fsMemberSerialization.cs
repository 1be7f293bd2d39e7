namespace FullSerializer {
    /// <summary>
    /// Defines the method of default member serialization.
    /// </summary>
    public enum fsMemberSerialization {
        /// <summary>
        /// Member serialization is opt-in. You must use an annotation to make 
        /// the serializer serialize your member. The most common annotation is
        /// fsProperty.
        /// </summary>
        OptIn,

        /// <summary>
        /// Member serialization is opt-out. You must use an annotation to make
        /// the serializer ignore your member. The most common annotation is 
        /// fsIgnore.
        /// </summary>
        OptOut,

        /// <summary>
        /// Uses the default member serialization strategy for the given
        /// serialization path. For example, if the object type is contained
        /// within the Unity assembly, then the default might be to ignore
        /// everything.
        /// </summary>
        Default
    }
}
