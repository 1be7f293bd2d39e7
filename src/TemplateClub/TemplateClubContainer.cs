/*
 * Combines two containers into one: a writable local cache over read-only defaults. Contains and
 * Query look at both. Get uses the local record when there is one and otherwise the default. Put,
 * Remove and ClearAll change only the local cache, so removing a local record makes the default
 * visible again. Subscribers and the delegate come from the local cache. The API address is only
 * stored and exposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneMex.Core.Data;
using JetBrains.Annotations;

namespace TelneMex.TemplateClub
{
    /// <summary>
    /// The main storage: a writable local cache over read-only defaults. Writes go to the local cache;
    /// reads take a local record before a default with the same key. The service address is only kept.
    /// </summary>
    public class TemplateClubContainer : IContainer
    {
        [NotNull] private readonly IContainer _localCache;
        [NotNull] private readonly IContainer _defaults;

        public TemplateClubContainer([NotNull] Uri api, [NotNull] IContainer localCache, [NotNull] IContainer defaults)
        {
            Api = api;
            _localCache = localCache;
            _defaults = defaults;
        }

        [NotNull]
        public Uri Api { get; }

        /// <summary>
        /// Only local writes reach listeners, because every write goes to the local cache.
        /// </summary>
        public ISubscriberManager SubscriberManager => _localCache.SubscriberManager;

        public IContainerDelegate Delegate
        {
            get => _localCache.Delegate;
            set => _localCache.Delegate = value;
        }

        public void ClearCache()
        {
            // ClearCache reaches both containers, while ClearAll below touches only local data.
            _localCache.ClearCache();
            _defaults.ClearCache();
        }

        public void ClearAll()
        {
            _localCache.ClearAll();
        }

        public bool Contains<TKey>(TKey key, bool localCacheOnly, Type type)
        {
            // True if either layer has the key; localCacheOnly is passed through to each layer.
            return _localCache.Contains(key, localCacheOnly, type) || _defaults.Contains(key, localCacheOnly, type);
        }

        public void Put<TKey, TValue>(TValue value, TKey key, Type type)
        {
            _localCache.Put(value, key, type);
        }

        public TValue Get<TKey, TValue>(TKey key, Type type)
        {
            // Local data wins; the local check always passes false for localCacheOnly.
            return _localCache.Contains(key, false, type)
                ? _localCache.Get<TKey, TValue>(key, type)
                : _defaults.Get<TKey, TValue>(key, type);
        }

        public void Remove<TKey, TValue>(TKey key = default(TKey))
        {
            // Only the local record goes; an equal key in the defaults stays readable through Get.
            _localCache.Remove<TKey, TValue>(key);
        }

        public IEnumerable<TKey> Query<TKey, TQuery>(Type type, TQuery query = default(TQuery))
        {
            // Union removes duplicate keys, so a key present in both layers appears once, local
            // keys first. ToList evaluates both queries immediately.
            return _localCache.Query<TKey, TQuery>(type, query).Union(_defaults.Query<TKey, TQuery>(type, query)).ToList();
        }
    }
}
