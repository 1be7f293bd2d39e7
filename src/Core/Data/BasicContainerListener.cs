using System;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// Basic implementation of <see cref="IContainerListener"/>.
    /// </summary>
    public abstract class BasicContainerListener : IContainerListener
    {
        /// <inheritdoc/>
        public virtual void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
        {
            // do nothing
        }

        /// <inheritdoc/>
        public virtual void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value)
        {
            // do nothing
        }

        /// <inheritdoc/>
        public virtual void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
        {
            // do nothing
        }

        /// <inheritdoc/>
        public virtual void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type)
        {
            // do nothing
        }
    }
}
