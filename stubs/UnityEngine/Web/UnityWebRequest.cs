// Stand-in for the Unity engine's UnityWebRequest and its handlers, headless: a real request
// (HttpClient, file:// included, mapped hosts rewritten by HostMap) sent on a worker by SendWebRequest;
// it completes without waiting for frames. isNetworkError only without a connection (or on timeout or
// abort); isHttpError for a status of 400 or more, whose body stays in the download handler.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] Received;

        public byte[] data => Received;

        public string text => Received == null ? null : Encoding.UTF8.GetString(Received);

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] Payload;

        public byte[] data => Payload;

        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            Payload = data;
            contentType = "application/octet-stream";
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }

        public override bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private WebTransfer _transfer;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var upload = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), upload);
        }

        public string url { get; set; }

        public string method { get; set; } = "GET";

        public int timeout { get; set; }

        /// <summary>
        /// The setter has no check, whereas Unity throws once the request has been sent. Here a
        /// handler set after SendWebRequest never gets the data, which goes to the handler captured
        /// when the request was sent.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public bool isDone => _transfer != null && _transfer.Done;

        public long responseCode => isDone ? _transfer.Status : 0;

        public bool isNetworkError => isDone && _transfer.NetworkError;

        public bool isHttpError => isDone && !_transfer.NetworkError && _transfer.Status >= 400;

        public string error =>
            !isDone ? null : _transfer.NetworkError ? _transfer.Error : _transfer.Status >= 400 ? $"HTTP/1.1 {_transfer.Status} {_transfer.Reason}" : null;

        /// <summary>
        /// Gives 0 for a request not yet sent, where Unity gives -1; uploadProgress below does the
        /// same.
        /// </summary>
        public float downloadProgress => _transfer?.DownloadProgress ?? 0f;

        public float uploadProgress => _transfer?.UploadProgress ?? 0f;

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public string GetResponseHeader(string name) =>
            isDone && _transfer.Headers.TryGetValue(name, out var value) ? value : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_transfer != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be called again.");
            var headers = new Dictionary<string, string>(_headers, StringComparer.OrdinalIgnoreCase);
            headers.Remove("Content-Type", out var contentType);
            var download = downloadHandler;
            _transfer = WebTransfer.Start(url, method, uploadHandler?.data, contentType ?? uploadHandler?.contentType, headers, timeout,
                done =>
                {
                    if (download != null) download.Received = done.Data;
                });
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Abort() => _transfer?.Abort();

        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        public static string EscapeURL(string s) => WWW.EscapeURL(s);
    }
}
