// The stand-in servers' common part (stands in for an outside web host on this machine): an HttpListener
// on 127.0.0.1 (a free port, or the one given) handing each request to a handler on its own thread, with a log
// of the requests and helpers to read queries, forms, multipart bodies and to answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace StandIns
{
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<string> _requests = new List<string>();
        private readonly Action<HttpListenerContext> _handler;

        public LoopbackServer(Action<HttpListenerContext> handler, int port = 0)
        {
            _handler = handler;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener.Prefixes.Add(Address + "/");
            _listener.Start();
            Task.Run(Loop);
        }

        public int Port { get; }

        public string Address => "http://127.0.0.1:" + Port;

        /// <summary>"METHOD /path?query" of each request so far.</summary>
        public string[] Requests
        {
            get { lock (_requests) return _requests.ToArray(); }
        }

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_requests) _requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl);
                new Thread(() =>
                {
                    try
                    {
                        _handler(context);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("stand-in server: " + e.Message);
                        try { Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
                    }
                }) { IsBackground = true }.Start();
            }
        }

        public void Dispose() => _listener.Close();

        public static byte[] Body(HttpListenerContext context)
        {
            using var buffer = new MemoryStream();
            context.Request.InputStream.CopyTo(buffer);
            return buffer.ToArray();
        }

        /// <summary>Form-decoded pairs of a query string or url-encoded body ("+" is a space).</summary>
        public static Dictionary<string, string> Pairs(string text) =>
            (text ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2))
                .GroupBy(p => WebUtility.UrlDecode(p[0]))
                .ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.Last().Length > 1 ? g.Last()[1] : ""));

        public static Dictionary<string, string> Query(HttpListenerContext context) => Pairs(context.Request.Url.Query);

        /// <summary>The parts of a multipart/form-data body: name -> (file name or null, content).</summary>
        public static Dictionary<string, (string fileName, byte[] data)> Multipart(HttpListenerContext context, byte[] body)
        {
            var result = new Dictionary<string, (string, byte[])>();
            var type = context.Request.ContentType ?? "";
            int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return result;
            var boundary = Encoding.ASCII.GetBytes("--" + type.Substring(at + 9).Trim('"', ' '));
            int start = IndexOf(body, boundary, 0);
            while (start >= 0)
            {
                int headerStart = start + boundary.Length + 2;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
                int next = headerEnd < 0 ? -1 : IndexOf(body, boundary, headerEnd);
                if (next < 0) break;
                var headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
                string Attribute(string key)
                {
                    var mark = " " + key + "=\"";
                    int i = headers.IndexOf(mark, StringComparison.OrdinalIgnoreCase);
                    return i < 0 ? null : headers.Substring(i + mark.Length, headers.IndexOf('"', i + mark.Length) - i - mark.Length);
                }
                var name = Attribute("name");
                if (name != null) result[name] = (Attribute("filename"), body[(headerEnd + 4)..(next - 2)]);
                start = next;
            }
            return result;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern)) return i;
            }
            return -1;
        }

        public static void Reply(HttpListenerContext context, int status, string contentType, byte[] body, params (string name, string value)[] headers)
        {
            var response = context.Response;
            response.StatusCode = status;
            foreach (var (name, value) in headers) response.AddHeader(name, value);
            if (contentType != null) response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body);
            response.Close();
        }

        public static void Text(HttpListenerContext context, int status, string text) =>
            Reply(context, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));

        public static void Json(HttpListenerContext context, int status, object value, params (string name, string value)[] headers) =>
            Reply(context, status, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(value), headers);
    }
}
