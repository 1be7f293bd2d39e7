using System;
using JetBrains.Annotations;

namespace TelneMex.Core.Data.Containers
{
    /// <summary>
    /// Container storage, which uses a system folder as a persistent storage plus is immutable for data storage.
    /// </summary>
    public class ImmutableFileSystemContainer : FileSystemContainer
    {
        /// <summary>
        /// A read-only view of a folder: Contains, Get and Query work, while Put and Remove always
        /// throw NotSupportedException.
        /// </summary>
        public ImmutableFileSystemContainer([NotNull] string path, [CanBeNull] Context context = null)
            : base(path, context)
        {
        }

        public override void Put<TKey, TValue>(TValue value, TKey key, Type type)
        {
            throw new NotSupportedException("Operation 'Put' isn't for immutable containers.");
        }

        public override void Remove<TKey, TValue>(TKey key = default(TKey))
        {
            throw new NotSupportedException("Operation 'Remove' isn't for immutable containers.");
        }
    }
}
