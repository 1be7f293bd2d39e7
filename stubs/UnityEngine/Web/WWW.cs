// Stand-in for the Unity engine's WWW and WWWForm, headless: a real request (HttpClient, file://
// included, mapped hosts rewritten by HostMap) that completes on a worker without waiting for frames.
// An HTTP status of 400 or more sets error and keeps the body in text/bytes. GetAudioClip decodes
// Ogg Vorbis (NVorbis) and PCM/float WAV.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebTransfer _transfer;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            headers = headers ?? new Dictionary<string, string>();
            headers.TryGetValue("Content-Type", out var contentType);
            _transfer = WebTransfer.Start(url, postData == null ? "GET" : "POST", postData,
                contentType ?? "application/x-www-form-urlencoded", headers.Where(h => h.Key != "Content-Type"));
        }

        public string url { get; }

        public bool isDone => _transfer.Done;

        public float progress => _transfer.DownloadProgress;

        public override bool keepWaiting => !isDone;

        public byte[] bytes => isDone ? _transfer.Data ?? new byte[0] : new byte[0];

        public string text => Encoding.UTF8.GetString(bytes);

        /// <summary>Null on success; the network failure, or "CODE Reason" for an HTTP status of 400 or more.</summary>
        public string error =>
            !isDone ? null : _transfer.NetworkError ? _transfer.Error : _transfer.Status >= 400 ? $"{_transfer.Status} {_transfer.Reason}" : null;

        /// <summary>A new texture of the downloaded image (a blank 8×8 one for data that is no image).</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(8, 8);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream) => AudioDecoder.Decode(bytes, "");

        public void Dispose() => _transfer.Abort();

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);
    }

    public class WWWForm
    {
        private readonly List<(string name, byte[] value, string fileName, string mimeType)> _fields =
            new List<(string, byte[], string, string)>();
        private readonly string _boundary = "TelneMexFormBoundary" + Guid.NewGuid().ToString("N");

        private bool Multipart => _fields.Any(f => f.fileName != null);

        public void AddField(string fieldName, string value) => _fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            _fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = Multipart ? "multipart/form-data; boundary=" + _boundary : "application/x-www-form-urlencoded"
        };

        /// <summary>The form encoded as url-encoded pairs, or as multipart/form-data once it holds binary data.</summary>
        public byte[] data
        {
            get
            {
                if (!Multipart)
                {
                    return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f =>
                        WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.value)))));
                }
                using var stream = new MemoryStream();
                void Write(string s) => stream.Write(Encoding.UTF8.GetBytes(s));
                foreach (var f in _fields)
                {
                    Write($"--{_boundary}\r\nContent-Disposition: form-data; name=\"{f.name}\"");
                    if (f.fileName != null) Write($"; filename=\"{f.fileName}\"\r\nContent-Type: {f.mimeType}");
                    Write("\r\n\r\n");
                    stream.Write(f.value);
                    Write("\r\n");
                }
                Write($"--{_boundary}--\r\n");
                return stream.ToArray();
            }
        }
    }
}
