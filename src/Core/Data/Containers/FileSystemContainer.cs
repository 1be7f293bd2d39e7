/*
 * Stores each object as one file under a root folder. The Type name picks a subfolder, and the key
 * plus the formatter's preferred extension becomes the file name. Put writes both the in-memory
 * DataCache and the file; Get serves from DataCache before reading and caching the file. Remove
 * and ClearAll drop both, and Put and Remove report to SubscriberManager afterwards. Formatters
 * come from the given Context, or from Context.CurrentContext when none is given.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using TelneMex.Utils;

using JetBrains.Annotations;

namespace TelneMex.Core.Data.Containers
{
    // ReSharper disable once UnusedMember.Global
    /// <summary>
    /// Container storage, which uses a system folder as a persistent storage.
    /// </summary>
    public class FileSystemContainer : BaseContainer
    {
        [NotNull]
        private readonly string _path;

        [NotNull]
        private readonly Context _context;
        
        public FileSystemContainer([NotNull] string path, [CanBeNull] Context context = null)
        {
            _path = path;
            _context = context ?? Context.CurrentContext;
        }

        [NotNull]
        private string GetFullFileName<TKey>(IFormatter formatter, [CanBeNull] TKey key, [NotNull] Type type)
        {
            // Null or default keys map to the name "null". For example, int key 0 with type My.Foo
            // and extension "json" gives <root>/My.Foo/null.json, and ParseKey turns "null" back
            // into 0.
            string keyAsString = key == null || Equals(key, default(TKey)) ? "null" : key.ToString();
            string extension = formatter.GetPreferredExtension(type);
            if(extension != null)
            {
                // ChangeExtension replaces any text after the last dot, so key "a.b" becomes
                // "a.json", the same file name as key "a".
                keyAsString = Path.ChangeExtension(keyAsString, extension);
            }
            return Path.Combine(Path.Combine(_path, GetFolderNameForType(type)), keyAsString);
        }

        private static KeyValuePair<Type, TKey> GetDataKey<TKey>([CanBeNull] TKey key, [NotNull] Type type)
        {
            // The cache key pairs Type with key, so equal keys stored for different types stay
            // separate.
            return new KeyValuePair<Type, TKey>(type, key);
        }

        [NotNull]
        private static string GetFolderNameForType([NotNull] Type type)
        {
            return type.ToString();
        }

        private static TKey ParseKey<TKey>(string value)
        {
            if("null".Equals(value))
            {
                return default(TKey);
            }

            Type type = typeof(TKey);
            object parsed = value;
            if(type == typeof(string))
            {
                parsed = value;
            }
            else if(type == typeof(Guid))
            {
                parsed = new Guid(value);
            }
            else if(type == typeof(Int32))
            {
                parsed = Int32.Parse(value);
            }
            else if(type == typeof(Int64))
            {
                parsed = Int64.Parse(value);
            }
            // Only string, Guid, Int32 and Int64 are parsed. For any other TKey the string is cast
            // as is, which throws InvalidCastException unless TKey is a base of string such as
            // object.
            return (TKey) parsed;
        }

        public override bool Contains<TKey>(TKey key, bool localCacheOnly, Type type)
        {
            bool result = DataCache.Contains(GetDataKey(key, type));
            // With localCacheOnly true, only objects already held in DataCache count.
            return result || (!localCacheOnly &&
                   File.Exists(this.GetFullFileName(_context.CurrentFormatterManager.Get(type), key, type)));
        }

        public override void ClearAll()
        {
            base.ClearAll();
            if(Directory.Exists(_path))
            {
                // Deletes the whole root folder with every type subfolder, not only the entries
                // this instance cached.
                Directory.Delete(_path, true);
            }
        }

        public override void Put<TKey, TValue>(TValue value, TKey key, Type type)
        {
            IFormatter formatter = _context.CurrentFormatterManager.Get(type);
            string file = this.GetFullFileName(formatter, key, type);
            string directory = Path.GetDirectoryName(file);
            if(directory != null && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // Checked before writing, so the event sent afterwards can tell a new file from an
            // overwritten one.
            bool fileExists = File.Exists(file);
            KeyValuePair<Type, TKey> sourceKey = GetDataKey(key, type);
            // The value is cached before serializing. TemporaryCache keeps it during the write, so
            // ClearCache in BaseContainer, which rebuilds DataCache from TemporaryCache, doesn't
            // drop an object mid-save. If Serialize throws, DataCache still holds the value and no
            // event is sent.
            TemporaryCache[sourceKey] = DataCache[sourceKey] = value;
            try
            {
                using(FileStream fileStream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                {
                    formatter.Serialize(fileStream, value, type);
                    fileStream.Flush();
                    fileStream.Close();
                }
            }
            finally
            {
                TemporaryCache.Remove(sourceKey);
            }
            if(fileExists)
            {
                SubscriberManager.ObjectWasModified(this, key, value, type);
            }
            else
            {
                SubscriberManager.ObjectWasAdded(this, key, value, type);
            }
        }

        public override TValue Get<TKey, TValue>(TKey key, Type type)
        {
            KeyValuePair<Type, TKey> sourceKey = GetDataKey(key, type);
            object data = DataCache[sourceKey];
            // A cached null, or a cached value of another type, falls through to reading the file.
            if(data is TValue)
            {
                return (TValue) data;
            }
            IFormatter formatter = _context.CurrentFormatterManager.Get(type);
            string file = this.GetFullFileName(formatter, key, type);
            // FileMode.Open throws FileNotFoundException if nothing was stored under this key.
            using(FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                data = formatter.Deserialize<TValue>(fileStream, null);
                fileStream.Close();
            }
            DataCache[sourceKey] = data;
            return (TValue) data;
          }

        public override void Remove<TKey, TValue>(TKey key = default(TKey))
        {
            Type type = typeof(TValue);
            DataCache.Remove(GetDataKey(key, type));
            string file = this.GetFullFileName(_context.CurrentFormatterManager.Get(type), key, type);
            if(File.Exists(file))
            {
                File.Delete(file);
            }
            // Sent even when neither the cache nor the folder held the key.
            SubscriberManager.ObjectWasRemoved(this, key, type);
        }

        public override IEnumerable<TKey> Query<TKey, TQuery>(Type type, TQuery query = default(TQuery))
        {
            string directory = Path.Combine(_path, GetFolderNameForType(type));
            if(!Directory.Exists(directory))
            {
                return new List<TKey>();
            }
            //Get formatter for the extension and type
            string extension = _context.CurrentFormatterManager.Get(type).GetPreferredExtension(type);
            string fileExtension = "*";
            if(extension != null)
            {
                fileExtension += "." + extension;
            }
            // GetFiles runs now, but key parsing waits until the result is enumerated, so a parse
            // exception surfaces in the caller's loop.
            return
                Directory.GetFiles(directory, fileExtension)
                    .Select(entry => ParseKey<TKey>(Path.GetFileNameWithoutExtension(entry)));
        }
    }
}
