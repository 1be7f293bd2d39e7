/*
 * Each instance subscribes to FileUploadStatus changes in the main storage when it is built. When
 * a record for its own provider is added under a string key, it remembers the key and the record
 * and starts authorization. Once it has the access code, it requests a token on the main thread.
 * Sign-in errors are sent back as error notices on that key, and an UploadCancelingException stops
 * the uploader and removes the record.
 */
using System;
using System.Collections.Generic;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.Utils;

namespace TelneMex.OAuth2
{
    /// <summary>
    /// Uploads the FileUploadStatus records of its provider that appear in the main storage: signs in,
    /// then the subclass uploads. Its errors go to the record's listeners; an UploadCancelingException
    /// stops the upload and removes the record.
    /// </summary>
    public abstract class UploadClient : CodeGrantClient, IContainerListener
    {
        /// <summary>
        /// A non-null value means an upload is in progress; a later matching add replaces both Key
        /// and Status.
        /// </summary>
        protected string Key;
        protected FileUploadStatus Status;

        protected UploadClient(string clientId, string clientSecret, string[] callbackUrlList, string hostUrl)
            : base(clientId, clientSecret, callbackUrlList)
        {
            HostUrl = hostUrl;
            Configuration.MainStorage.SubscriberManager.Subscribe<FileUploadStatus>(this);
        }

        protected abstract FileUploadStatus.ProviderType Provider { get; }

        protected abstract IEnumerable<string> Scope { get; }

        protected abstract string TokenPath { get; }

        /// <summary>
        /// Forgets the uploader, stopping it first when <paramref name="stop"/> is set.
        /// </summary>
        protected abstract void DropUploader(bool stop);

        public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
        {
            // The as cast gives null for other value types, so their notices are ignored.
            var status = value as FileUploadStatus;
            if (status == null || status.Provider != Provider || !(key is string))
            {
                return;
            }

            Key = key as string;
            Status = status;
            CreateState();
            Authorize(Scope);
        }

        public void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value)
        {
        }

        public void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
        {
            // Equals compares the boxed key, so a key that is not a string never matches.
            if (Key != null && Key.Equals(key))
            {
                Key = null;
                // The record is already gone, so the uploader is dropped without being stopped.
                DropUploader(false);
            }
        }

        public void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type)
        {
            // ReportError's own notices also reach this listener; they carry message strings, not
            // cancellations, so they stop here.
            if (!(error is UploadCancelingException) || Key == null)
            {
                return;
            }

            DropUploader(true);
            var removedKey = Key;
            // Key is cleared before Remove, so a removal notice for this key does not call
            // DropUploader a second time.
            Key = null;
            Configuration.MainStorage.Remove<FileUploadStatus>(removedKey);
        }

        protected override void OnAccessCodeResived(string code)
        {
            TaskUtil.RunInMainThread(() =>
            {
                // The upload may have been cancelled before this callback ran, so Key is checked
                // again.
                if (Key != null)
                {
                    RequestAccessToken(TokenPath, code);
                }
            });
        }

        protected override void OnGetAccessCodeFailed(string message)
        {
            TaskUtil.RunInMainThread(() => ReportError(message));
        }

        protected override void OnActivationFailed(ErrorResponse error)
        {
            // The error description is preferred, and the bare error code is used when the
            // description is empty.
            ReportError(!string.IsNullOrEmpty(error.ErrorDescription) ? error.ErrorDescription : error.Error);
        }

        protected void ReportError<TError>(TError error)
        {
            // With no current key there is no record to report the error against, so it is
            // dropped.
            if (Key != null)
            {
                Configuration.MainStorage.SubscriberManager.ObjectDidError(this, Key, error, typeof(FileUploadStatus));
            }
        }
    }
}
