using System;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// Keeps the listeners of a container per value type and notifies them on the main thread.
    /// </summary>
    public interface ISubscriberManager
    {
        void Subscribe<TValue>(IContainerListener listener);

        void Unsubcribe<TValue>(IContainerListener listener);

        void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value, Type type);

        void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value, Type type);

        void ObjectWasRemoved<TKey>(object sender, TKey key, Type type);

        void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type);
    }
}
