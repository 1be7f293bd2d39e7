/*
 * Uploads a file in resumable tus chunks on the coroutine scheduler. The shared FileUploadStatus
 * holds progress: each PATCH starts at UploadedBytes, the server's Upload-Offset reply replaces
 * that value, and the record is stored after every chunk. When all bytes are sent, the record is
 * removed. Stop aborts the request in flight and ends the loop without any report.
 */
using System;
using System.Collections;
using System.IO;
using TelneMex.Core.Data;
using TelneMex.Models;
using Svelto.Tasks;
using Svelto.Tasks.Unity;
using UnityEngine.Networking;

namespace TelneMex.Vimeo
{
    /// <summary>
    /// Sends the file to the record's UploadPath in tus PATCH chunks, Puts the record after each chunk
    /// and removes it at the end.
    /// </summary>
    public class FileUploader
    {
        /// <summary>
        /// Each chunk is 262144 bytes.
        /// </summary>
        private const int _CHUNK_SIZE = 256 * 1024;

        private readonly string _key;
        private readonly FileUploadStatus _status;
        private UnityWebRequest _request;
        private bool _isStopped;

        public FileUploader(string key, FileUploadStatus status)
        {
            _key = key;
            _status = status;
        }

        public void Start()
        {
            Upload().ThreadSafeRunOnSchedule(StandardSchedulers.coroutineScheduler);
        }

        /// <summary>
        /// Ends the upload without a report.
        /// </summary>
        public void Stop()
        {
            _isStopped = true;
            if (_request != null)
            {
                _request.Abort();
            }
        }

        private IEnumerable Upload()
        {
            var storage = Configuration.MainStorage;
            // The loop starts from the stored UploadedBytes, so a record saved earlier resumes
            // where it stopped.
            var data = File.ReadAllBytes(_status.FullPath);

            while (_status.UploadedBytes < _status.TotalBytes)
            {
                var offset = (int)_status.UploadedBytes;
                // The last chunk is shorter; a 600000-byte file goes out as 262144, 262144 and
                // 75712 bytes.
                var chunk = new byte[Math.Min(_CHUNK_SIZE, data.Length - offset)];
                Array.Copy(data, offset, chunk, 0, chunk.Length);

                using (_request = new UnityWebRequest(_status.UploadPath, "PATCH", new DownloadHandlerBuffer(), new UploadHandlerRaw(chunk)))
                {
                    _request.SetRequestHeader("Tus-Resumable", "1.0.0");
                    _request.SetRequestHeader("Upload-Offset", offset.ToString());
                    _request.SetRequestHeader("Content-Type", "application/offset+octet-stream");
                    yield return _request.SendWebRequest();

                    // Checked after the await so that an aborted request is not reported as an
                    // error.
                    if (_isStopped)
                    {
                        yield break;
                    }

                    if (_request.isNetworkError || _request.isHttpError)
                    {
                        storage.SubscriberManager.ObjectDidError(this, _key, new Exception(_request.error), typeof(FileUploadStatus));
                        yield break;
                    }

                    // Taking the server's offset rather than offset + chunk length means a partly
                    // accepted chunk is resent from where the server stopped.
                    _status.UploadedBytes = ulong.Parse(_request.GetResponseHeader("Upload-Offset"));
                }

                storage.Put(_status, _key);
            }

            // Removing the record marks the upload as finished.
            storage.Remove<FileUploadStatus>(_key);
        }
    }
}
