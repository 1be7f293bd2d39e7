/*
 * Presents a zip file as a container. The archive is unzipped into a new random temp folder, and a
 * FileSystemContainer on that folder does all storage work. After each Put, Remove or ClearAll,
 * the whole folder is zipped back to the file on a background task. Two mutexes guard the revision
 * counters and access to the zip file. Dispose, also called from the finalizer, writes any pending
 * changes and then deletes the temp folder.
 */
using TelneMex.Utils;
using Svelto.Tasks;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using JetBrains.Annotations;

using Ionic.Zip;

using UnityEngine;

namespace TelneMex.Core.Data.Containers
{
    /// <summary>
    /// Adaptation of raw data which represents TelneMex data storage.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public class ZipContainer : IContainer, IDisposable
    {
        /// <summary>
        /// Milliseconds each archive task sleeps first, so changes made within this window share
        /// one zip.
        /// </summary>
        private const int _ARCHIVATION_DELAY = 1000;

        private readonly IContainer _innerContainer;
        private readonly Mutex _revisionMutex = new Mutex();
        private readonly string _tempDirectory;
        private readonly Mutex _zipFileMutex = new Mutex();
        private readonly Uri _zipFile;
        
        /// <summary>
        /// _revisionNumber rises with every change and _archivedRevision is the last one zipped;
        /// equal values mean nothing is pending.
        /// </summary>
        private int _revisionNumber;
        private int _archivedRevision;

        public ZipContainer(Uri zipFile, [CanBeNull] Context context = null)
        {
            _zipFile = zipFile;
            string tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDirectory);
            _tempDirectory = tempDirectory;
            // Only a file URI whose unescaped path exists is unpacked. Otherwise the container
            // starts empty and the file appears on the first archive.
            if(zipFile.IsFile && File.Exists(WWW.UnEscapeURL(zipFile.AbsolutePath)))
            {
                this.DoUnZip(WWW.UnEscapeURL(zipFile.AbsolutePath), _tempDirectory);
            }
            _innerContainer = new FileSystemContainer(tempDirectory, context);
        }

        public IContainerDelegate Delegate { get { return _innerContainer.Delegate; } set { _innerContainer.Delegate = value; } }

        /// <summary>
        /// Events are raised by the inner container, so listeners receive it, not this object, as
        /// the sender.
        /// </summary>
        public ISubscriberManager SubscriberManager { get { return _innerContainer.SubscriberManager; } }

        public bool Contains<TKey>(TKey key, bool localCacheOnly, Type type)
        {
            return _innerContainer.Contains(key, localCacheOnly, type);
        }

        /// <summary>
        /// Clears memory only; no files change, so no archive is scheduled.
        /// </summary>
        public void ClearCache()
        {
            _innerContainer.ClearCache();
        }

        public void ClearAll()
        {
            _innerContainer.ClearAll();
            this.ScheduleArchivation();
        }

        public void Put<TKey, TValue>(TValue value, TKey key, Type type)
        {
            _innerContainer.Put(value, key, type);
            this.ScheduleArchivation();
        }

        public TValue Get<TKey, TValue>(TKey key, Type type)
        {
            return _innerContainer.Get<TKey, TValue>(key, type);
        }

        public void Remove<TKey, TValue>(TKey key = default(TKey))
        {
            _innerContainer.Remove<TKey, TValue>(key);
            this.ScheduleArchivation();
        }

        public IEnumerable<TKey> Query<TKey, TQuery>(Type type, TQuery query = default(TQuery))
        {
            return _innerContainer.Query<TKey, TQuery>(type, query);
        }

        public void Dispose()
        {
            _revisionMutex.WaitOne();
            // A save still waiting for its archive is zipped here, before the folder goes; the
            // waiting task then finds a newer revision and skips.
            bool isArchivationPending = _archivedRevision != _revisionNumber;
            _archivedRevision = _revisionNumber = _revisionNumber + 1;
            _revisionMutex.ReleaseMutex();
            // A Mutex lets its owning thread acquire it again, so DoZip's own WaitOne inside this
            // lock doesn't block.
            _zipFileMutex.WaitOne();
            try
            {
                if(isArchivationPending)
                {
                    this.DoZip(_tempDirectory, WWW.UnEscapeURL(_zipFile.AbsolutePath));
                }
                if(Directory.Exists(_tempDirectory))
                {
                    Directory.Delete(_tempDirectory, true);
                }
            }
            catch(Exception e)
            {
                // Failures are logged, not thrown, so a call from the finalizer can't end in an
                // exception.
                Debug.LogException(e);
            }
            finally
            {
                _zipFileMutex.ReleaseMutex();
            }
        }

        ~ZipContainer()
        {
            // A repeat Dispose finds equal revisions and no folder, so it only raises the counter.
            this.Dispose();
        }

        private void ScheduleArchivation()
        {
            _revisionMutex.WaitOne();
            int requestedRevision = _revisionNumber = _revisionNumber + 1;
            _revisionMutex.ReleaseMutex();
            // Each change queues its own task on the Svelto.Tasks multi-thread scheduler,
            // capturing the revision that change created.
            TaskUtil.CreateEnumerator(() => this.Archive(requestedRevision)).ThreadSafeRunOnSchedule(StandardSchedulers.multiThreadScheduler);
        }

        private void Archive(int requestedRevision)
        {
            Thread.Sleep(_ARCHIVATION_DELAY);
            _revisionMutex.WaitOne();
            // For example, three Puts within a second create revisions 1, 2 and 3. The tasks for 1
            // and 2 wake, see 3 and return, and only task 3 zips.
            if(requestedRevision != _revisionNumber)
            {
                _revisionMutex.ReleaseMutex();
                return;
            }
            // Released before zipping, so new changes can raise the counter without waiting for
            // the zip to finish.
            _revisionMutex.ReleaseMutex();
            this.DoZip(_tempDirectory, WWW.UnEscapeURL(_zipFile.AbsolutePath));
            _revisionMutex.WaitOne();
            // If another change arrived during zipping, this revision stays unmarked, so the newer
            // task or Dispose still zips it.
            if(requestedRevision == _revisionNumber)
            {
                _archivedRevision = requestedRevision;
            }
            _revisionMutex.ReleaseMutex();
        }

        private void DoZip(string directory, string toZipFile)
        {
            _zipFileMutex.WaitOne();
            try
            {
                using(ZipFile zip = new ZipFile())
                {
                    // The whole folder goes into a fresh archive each time, and Save replaces the
                    // file.
                    zip.AddDirectory(directory);
                    zip.Save(toZipFile);
                }
            }
            finally
            {
                _zipFileMutex.ReleaseMutex();
            }
        }

        private void DoUnZip(string zipFile, string toDirectory)
        {
            _zipFileMutex.WaitOne();
            try
            {
                using(ZipFile zip = ZipFile.Read(zipFile))
                {
                    string basePath = Path.GetFullPath(toDirectory);
                    // The trailing separator makes the prefix check exact, so a sibling folder
                    // such as <temp>X can't pass as inside <temp>.
                    if(!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    {
                        basePath += Path.DirectorySeparatorChar;
                    }
                    foreach(ZipEntry entry in zip)
                    {
                        string target = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
                        // Entries whose path resolves outside the folder, for example through ../,
                        // are skipped with a warning instead of being extracted.
                        if(!target.StartsWith(basePath, StringComparison.Ordinal))
                        {
                            Debug.LogWarning("Skipped archive entry outside of extraction folder: " + entry.FileName);
                            continue;
                        }
                        entry.Extract(toDirectory);
                    }
                }
            }
            finally
            {
                _zipFileMutex.ReleaseMutex();
            }
        }
    }
}
