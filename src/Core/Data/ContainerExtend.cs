using System.Collections.Generic;

using JetBrains.Annotations;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// These overloads fill in string keys, a null key and typeof(TValue) as the storage type, so
    /// the value type alone picks the folder and cache slot.
    /// </summary>
    public static class ContainerExtend
    {
        /// <summary>
        /// Checks if a data object with the specified key associated with <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/>.</param>
        /// <param name="key">Key of the data object.</param>
        /// <param name="localCacheOnly">Checks if <b>true</b> then don't consider persisted objects of this data object.</param>
        public static bool Contains<TKey, TValue>(this IContainer container, [CanBeNull] TKey key = default, bool localCacheOnly = false)
        {
            return container.Contains(key, localCacheOnly, typeof(TValue));
        }

        /// <summary>
        /// Checks if a data object with the specified key associated with <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/>.</param>
        /// <param name="key">Key of the data object.</param>
        /// <param name="localCacheOnly">Checks if <b>true</b> then don't consider persisted objects of this data object.</param>
        public static bool Contains<TValue>(this IContainer container, [CanBeNull] string key, bool localCacheOnly = false)
        {
            return container.Contains<string, TValue>(key, localCacheOnly);
        }

        /// <summary>
        /// Checks if a data object with the specified key associated with <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/>.</param>
        /// <param name="localCacheOnly">Checks if <b>true</b> then don't consider persisted objects of this data object.</param>
        public static bool Contains<TValue>(this IContainer container, bool localCacheOnly = false)
        {
            // A null key names the one keyless entry per type; FileSystemContainer stores it in a
            // file named "null".
            return container.Contains<string, TValue>(null, localCacheOnly);
        }

        /// <summary>
        /// Serializes a data object using <see cref="IFormatter"/> to persistent storage.
        /// The persistent storage depends on the instance of a <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        /// <param name="key">A key for the <b><paramref name="value"/></b>.</param>
        /// <param name="value">Data for serialize.</param>
        public static void Put<TKey, TValue>(this IContainer container, [NotNull] TValue value, [CanBeNull] TKey key = default)
        {
            // typeof(TValue) is the static type, so a derived object put through a base-typed
            // variable is stored under the base type and must be read back with that type.
            container.Put(value, key, typeof(TValue));
        }

        /// <summary>
        /// Serializes a data object using <see cref="IFormatter"/> to persistent storage.
        /// The persistent storage depends on the instance of a <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        /// <param name="value">Data for serialize.</param>
        public static void Put<TValue>(this IContainer container, [NotNull] TValue value)
        {
            // default(string) makes this the single keyless slot for TValue, so a second call
            // overwrites the first.
            container.Put(value, default(string));
        }

        /// <summary>
        /// Gets data object with the specified key from <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        /// <param name="key">The key for the data object.</param>
        public static TValue Get<TKey, TValue>(this IContainer container, [CanBeNull] TKey key = default)
        {
            // FileSystemContainer casts the cached or deserialized object to TValue, so a type
            // mismatch throws here.
            return container.Get<TKey, TValue>(key, typeof(TValue));
        }

        /// <summary>
        /// Gets data object from <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        public static TValue Get<TValue>(this IContainer container)
        {
            return container.Get<string, TValue>(default(string));
        }

        /// <summary>
        /// Gets data object with the specified key from <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        /// <param name="key">The key for the data object.</param>
        public static TValue Get<TValue>(this IContainer container, [CanBeNull] string key)
        {
            return container.Get<string, TValue>(key);
        }
        
        /// <summary>
        /// Removes data object with the specified key of the associated <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        /// <param name="key">The key for the data object.</param>
        public static void Remove<TValue>(this IContainer container, [CanBeNull] string key)
        {
            container.Remove<string, TValue>(key);
        }

        /// <summary>
        /// Removes data object of the associated <see cref="IContainer"/>.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        public static void Remove<TValue>(this IContainer container)
        {
            // Removes only the keyless entry; keyed entries of the same type stay.
            container.Remove<string, TValue>(null);
        }

        /// <summary>
        /// Queries and gets all keys for the specified data object type.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        public static IEnumerable<TKey> Query<TKey, TValue, TQuery>(this IContainer container, [CanBeNull] TQuery query = default(TQuery))
        {
            // TKey must be a type the container can parse back from storage; FileSystemContainer
            // handles string, Guid, int and long.
            return container.Query<TKey, TQuery>(typeof(TValue), query);
        }

        /// <summary>
        /// Queries and gets all keys for the specified data object type.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        [NotNull]
        public static IEnumerable<TKey> Query<TKey, TValue>(this IContainer container)
        {
            // Passes a null object query.
            return container.Query<TKey, TValue, object>();
        }

        /// <summary>
        /// Queries and gets all keys for the specified data object type.
        /// </summary>
        /// <param name="container">Instance of <see cref="IContainer"/></param>
        [NotNull]
        public static IEnumerable<string> Query<TValue>(this IContainer container)
        {
            return container.Query<string, TValue>();
        }
    }
}
