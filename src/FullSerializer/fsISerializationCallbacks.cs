using System;

namespace FullSerializer {
    /// <summary>
    /// Objects that depend on serialization and deserialization callbacks.
    /// </summary>
    public interface fsISerializationCallbacks {
        /// <summary>
        /// Called prior to serialization.
        /// </summary>
        /// <param name="storageType">The storage type of the object.</param>
        void OnBeforeSerialize(Type storageType);

        /// <summary>
        /// Called after serialization, note that the given data instance can be modified directly (and can thus
        /// be used for versioning support).
        /// </summary>
        /// <param name="storageType">The storage type of the object.</param>
        void OnAfterSerialize(Type storageType, ref fsData data);

        /// <summary>
        /// Called prior to deserialization. Can change the data instance to allow for versioning support.
        /// </summary>
        /// <param name="storageType">The storage type of the object.</param>
        void OnBeforeDeserialize(Type storageType, ref fsData data);

        /// <summary>
        /// Called after deserialization.
        /// </summary>
        /// <param name="storageType">The storage type of the object.</param>
        void OnAfterDeserialize(Type storageType);
    }
}
