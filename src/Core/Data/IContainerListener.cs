using System;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// Receives the changes of a container's objects of the types it subscribed to.
    /// </summary>
    public interface IContainerListener
    {
        void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value);

        void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value);

        void ObjectWasRemoved<TKey>(object sender, TKey key, Type type);

        void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type);
    }
}
