using System;
using System.Collections.Generic;
using System.Collections;
using TelneMex.Core.Data.Containers.Detail;

namespace TelneMex.Core.Data.Containers
{
    /// <summary>
    /// Base container storage, which supports a simple server with files and an object cache in memory.
    /// Objects stored in the cache as a <see cref="KeyValuePair{TKey,TValue}"/> of type and key that makes an object key unique to any
    /// class. This should avoid key collision. An inheritor can determine own persistent storage.
    /// </summary>
    public abstract class BaseContainer : IContainer
    {
        /// <summary>
        /// Not readonly because ClearCache swaps in a new table.
        /// </summary>
        private Hashtable _hashtable = new Hashtable();
        /// <summary>
        /// Holds values whose file write is in progress, so clearing the cache does not drop them.
        /// </summary>
        private readonly Hashtable _temporaryHashtable = new Hashtable();
        private readonly SubscriberManager _subsciberManager = new SubscriberManager();

        protected BaseContainer()
        {
        }

        /// <summary>
        /// An object cache in memory.
        /// </summary>
        protected Hashtable DataCache
        {
            get { return _hashtable; }
        }

        /// <summary>
        /// An object store is currently in save process.
        /// </summary>
        protected Hashtable TemporaryCache
        {
            get { return _temporaryHashtable; }
        }

        /// <inheritdoc />
        public ISubscriberManager SubscriberManager
        {
            get { return _subsciberManager; }
        }

        /// <inheritdoc />
        public virtual IContainerDelegate Delegate
        {
            get; set;
        }

        /// <inheritdoc />
        public virtual void ClearCache()
        {
            DataCache.Clear();
            // The table is rebuilt from objects still being saved, so a Get during their write
            // still finds them in memory.
            _hashtable = new Hashtable(TemporaryCache);
        }

        /// <inheritdoc />
        public virtual void ClearAll()
        {
            // Clears memory only; subclasses with persistent storage also wipe that storage.
            ClearCache();
        }

        /// <inheritdoc />
        public abstract bool Contains<TKey>(TKey key, bool localCacheOnly, Type type);

        /// <inheritdoc />
        public abstract void Put<TKey, TValue>(TValue value, TKey key, Type type);

        /// <inheritdoc />
        public abstract TValue Get<TKey, TValue>(TKey key, Type type);

        /// <inheritdoc />
        public abstract void Remove<TKey, TValue>(TKey key = default(TKey));

        /// <inheritdoc />
        public abstract IEnumerable<TKey> Query<TKey, TQuery>(Type type, TQuery query = default(TQuery));
    }
}
