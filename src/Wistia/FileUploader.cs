using System;
using System.Net;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.Utils;

namespace TelneMex.Wistia
{
    /// <summary>
    /// Sends the file to the record's UploadPath as multipart "file" with WebClient, Puts the record on
    /// progress and removes it on success. Errors and the cancel are reported as ObjectDidError.
    /// </summary>
    public class FileUploader
    {
        private readonly string _key;
        private readonly FileUploadStatus _status;
        private readonly WebClient _client = new WebClient();
        private volatile bool _isFinished;

        public FileUploader(string key, FileUploadStatus status)
        {
            _key = key;
            _status = status;
        }

        public void Start()
        {
            _client.UploadProgressChanged += OnProgress;
            _client.UploadFileCompleted += OnCompleted;
            _status.TotalBytes = (ulong)new System.IO.FileInfo(_status.FullPath).Length;
            var address = _status.UploadPath + "?access_token=" + Uri.EscapeDataString(_status.AccessTokenData.AccessToken);
            _client.UploadFileAsync(new Uri(address), _status.FullPath);
        }

        public void Cancel()
        {
            _isFinished = true;
            _client.CancelAsync();
        }

        private void OnProgress(object sender, UploadProgressChangedEventArgs e)
        {
            TaskUtil.RunInMainThread(() =>
            {
                if (_isFinished)
                {
                    return;
                }

                // The total to send is not known (-1) on this runtime: the file's size stands for it.
                _status.UploadedBytes = Math.Min((ulong)e.BytesSent, _status.TotalBytes);
                Configuration.MainStorage.Put(_status, _key);
            });
        }

        private void OnCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            _isFinished = true;
            TaskUtil.RunInMainThread(() =>
            {
                var storage = Configuration.MainStorage;
                if (e.Cancelled)
                {
                    storage.SubscriberManager.ObjectDidError(this, _key, new UploadCancelingException(), typeof(FileUploadStatus));
                }
                else if (e.Error != null)
                {
                    storage.SubscriberManager.ObjectDidError(this, _key, e.Error, typeof(FileUploadStatus));
                }
                else
                {
                    storage.Remove<FileUploadStatus>(_key);
                }
            });
        }
    }
}
