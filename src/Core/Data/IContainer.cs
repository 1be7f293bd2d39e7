/*
 * Keeps values filed under a key and a storage Type, tells subscribed listeners about changes, and
 * can list the keys stored for a type.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// Keyed storage of data objects, one folder (or slot) per storage type, with listeners.
    /// </summary>
    public interface IContainer
    {
        /// <summary>
        /// Listeners registered here receive this container's add, modify, remove and error
        /// notices.
        /// </summary>
        [NotNull]
        ISubscriberManager SubscriberManager { get; }

        IContainerDelegate Delegate { get; set; }

        void ClearCache();

        void ClearAll();

        bool Contains<TKey>([CanBeNull] TKey key, bool localCacheOnly, [NotNull] Type type);

        void Put<TKey, TValue>([NotNull] TValue value, [CanBeNull] TKey key, [NotNull] Type type);

        TValue Get<TKey, TValue>([CanBeNull] TKey key, [NotNull] Type type);

        void Remove<TKey, TValue>([CanBeNull] TKey key = default(TKey));

        /// <summary>
        /// Returns keys only; read each value with Get using the same type.
        /// </summary>
        [NotNull]
        IEnumerable<TKey> Query<TKey, TQuery>([NotNull] Type type, [CanBeNull] TQuery query = default(TQuery));
    }
}
