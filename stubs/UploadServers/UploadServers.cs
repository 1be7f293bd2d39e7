// Stand-in for the upload services' hosts, each on its own port of 127.0.0.1: Google sign-in
// (accounts.google.com) and the YouTube upload API (www.googleapis.com: resumable POST, then PUT to
// Location), Vimeo (api.vimeo.com: sign-in, POST /me/videos, tus PATCH to upload_link), Wistia
// (app.wistia.com sign-in, upload.wistia.com multipart "file"), Vidello (api.vidello.com: projects and
// import of a link) and file.io (a file behind a one-time link). Sign-in grants at once: the authorize
// page redirects to redirect_uri?code=<one-time>&state=<state>; the token address swaps an unused code
// for a new token. The hosts accept only live tokens they issued (lifetime given at start), or the
// Vidello key and secret given at start; otherwise 401 with the service's JSON error. Each upload is
// stored as <folder>/<service>/<id>/<name> (Vidello: <folder>/vidello/<project id>/<id>/<name>;
// YouTube's snippet and status beside it as <id>.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace StandIns
{
    public sealed class UploadServers : IDisposable
    {
        private readonly string _folder;
        private readonly TimeSpan _tokenLifetime;
        private readonly string _videlloKey, _videlloSecret;
        private readonly string[] _projects;
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
        private readonly Dictionary<string, (string service, DateTime until)> _tokens = new Dictionary<string, (string, DateTime)>();
        private readonly Dictionary<string, (string service, string name, long size, long offset)> _uploads =
            new Dictionary<string, (string, string, long, long)>();
        private readonly Dictionary<string, (string name, byte[] data)> _files = new Dictionary<string, (string, byte[])>();
        private readonly Dictionary<string, LoopbackServer> _hosts = new Dictionary<string, LoopbackServer>();
        private int _lastId;

        public UploadServers(string folder, double tokenLifetimeSeconds = 3600, string videlloKey = "vidello-key",
            string videlloSecret = "YOUR_VIDELLO_SECRET_KEY", params string[] videlloProjects)
        {
            _folder = folder;
            _tokenLifetime = TimeSpan.FromSeconds(tokenLifetimeSeconds);
            _videlloKey = videlloKey;
            _videlloSecret = videlloSecret;
            _projects = videlloProjects;
            _hosts["accounts.google.com"] = new LoopbackServer(c => SignIn(c, "youtube", "/o/oauth2/auth", "/o/oauth2/token"));
            _hosts["www.googleapis.com"] = new LoopbackServer(YouTube);
            _hosts["api.vimeo.com"] = new LoopbackServer(Vimeo);
            _hosts["app.wistia.com"] = new LoopbackServer(c => SignIn(c, "wistia", "/oauth/authorize", "/oauth/token"));
            _hosts["upload.wistia.com"] = new LoopbackServer(Wistia);
            _hosts["api.vidello.com"] = new LoopbackServer(Vidello);
            _hosts["file.io"] = new LoopbackServer(FileIo);
        }

        /// <summary>The TELNEMEX_HOSTS entries of all hosts.</summary>
        public string HostEntries => string.Join(";", _hosts.Select(h => h.Key + "=" + h.Value.Address));

        /// <summary>"host METHOD /path?query" of each request so far.</summary>
        public string[] Requests => _hosts.SelectMany(h => h.Value.Requests.Select(r => h.Key + " " + r)).ToArray();

        public void Dispose()
        {
            foreach (var host in _hosts.Values) host.Dispose();
        }

        private string NewId()
        {
            lock (_codes) return (++_lastId).ToString();
        }

        private void SignIn(HttpListenerContext context, string service, string authorizePath, string tokenPath)
        {
            var path = context.Request.Url.AbsolutePath;
            var body = LoopbackServer.Body(context);
            if (path == authorizePath)
            {
                var query = LoopbackServer.Query(context);
                if (!query.TryGetValue("redirect_uri", out var redirect) || redirect == "")
                {
                    LoopbackServer.Json(context, 400, new { error = "invalid_request" });
                    return;
                }
                var code = Guid.NewGuid().ToString("N");
                lock (_codes) _codes[code] = service;
                var state = query.TryGetValue("state", out var s) ? "&state=" + WebUtility.UrlEncode(s) : "";
                LoopbackServer.Reply(context, 302, null, new byte[0], ("Location", redirect + "?code=" + code + state));
                return;
            }
            if (path != tokenPath || context.Request.HttpMethod != "POST")
            {
                LoopbackServer.Json(context, 404, new { error = "not_found" });
                return;
            }
            var form = LoopbackServer.Pairs(Encoding.UTF8.GetString(body));
            form.TryGetValue("code", out var given);
            lock (_codes)
            {
                if (form.GetValueOrDefault("grant_type") != "authorization_code" || given == null ||
                    !_codes.TryGetValue(given, out var owner) || owner != service)
                {
                    LoopbackServer.Json(context, 400, new { error = "invalid_grant" });
                    return;
                }
                _codes.Remove(given);
            }
            var token = Guid.NewGuid().ToString("N");
            lock (_tokens) _tokens[token] = (service, DateTime.UtcNow + _tokenLifetime);
            LoopbackServer.Json(context, 200, new Dictionary<string, object>
            {
                ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = (int)_tokenLifetime.TotalSeconds,
                ["scope"] = form.GetValueOrDefault("scope", "")
            });
        }

        /// <summary>A live token of that service, from the bearer header or the access_token parameter.</summary>
        private bool Authorized(HttpListenerContext context, string service)
        {
            var header = context.Request.Headers["Authorization"] ?? "";
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                ? header.Substring(7).Trim()
                : LoopbackServer.Query(context).GetValueOrDefault("access_token");
            lock (_tokens) return token != null && _tokens.TryGetValue(token, out var t) && t.service == service && t.until > DateTime.UtcNow;
        }

        private string Store(string service, string id, string name, byte[] data)
        {
            var folder = Path.Combine(_folder, service, id);
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, Path.GetFileName(name));
            File.WriteAllBytes(file, data);
            return file;
        }

        private void YouTube(HttpListenerContext context)
        {
            var body = LoopbackServer.Body(context);
            if (!Authorized(context, "youtube"))
            {
                LoopbackServer.Json(context, 401, new { error = new { code = 401, message = "Invalid Credentials" } });
                return;
            }
            var query = LoopbackServer.Query(context);
            if (context.Request.HttpMethod == "POST" && query.GetValueOrDefault("uploadType") == "resumable")
            {
                var meta = JsonDocument.Parse(body).RootElement;
                var title = meta.GetProperty("snippet").GetProperty("title").GetString();
                var id = NewId();
                lock (_uploads) _uploads[id] = ("youtube", title, 0, 0);
                Directory.CreateDirectory(Path.Combine(_folder, "youtube"));
                File.WriteAllBytes(Path.Combine(_folder, "youtube", id + ".json"), body);
                LoopbackServer.Reply(context, 200, null, new byte[0],
                    ("Location", "https://www.googleapis.com/upload/youtube/v3/videos?uploadType=resumable&upload_id=" + id));
                return;
            }
            var uploadId = query.GetValueOrDefault("upload_id") ?? "";
            (string service, string name, long, long) upload;
            lock (_uploads)
            {
                if (context.Request.HttpMethod != "PUT" || !_uploads.Remove(uploadId, out upload) || upload.service != "youtube")
                {
                    LoopbackServer.Json(context, 404, new { error = new { code = 404, message = "Not Found" } });
                    return;
                }
            }
            Store("youtube", uploadId, upload.name, body);
            var status = JsonDocument.Parse(File.ReadAllBytes(Path.Combine(_folder, "youtube", uploadId + ".json"))).RootElement.GetProperty("status");
            LoopbackServer.Json(context, 200, new { kind = "youtube#video", id = uploadId, snippet = new { title = upload.name }, status });
        }

        private void Vimeo(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (path == "/oauth/authorize" || path == "/oauth/access_token")
            {
                SignIn(context, "vimeo", "/oauth/authorize", "/oauth/access_token");
                return;
            }
            var body = LoopbackServer.Body(context);
            if (path.StartsWith("/upload/") && context.Request.HttpMethod == "PATCH")
            {
                Patch(context, path.Substring(8), body);
                return;
            }
            if (!Authorized(context, "vimeo"))
            {
                LoopbackServer.Json(context, 401, new Dictionary<string, object>
                {
                    ["error"] = "A valid user token must be passed.", ["link"] = null,
                    ["developer_message"] = "The requested resource requires authentication.", ["error_code"] = 8003
                });
                return;
            }
            if (path != "/me/videos" || context.Request.HttpMethod != "POST")
            {
                LoopbackServer.Json(context, 404, new { error = "The requested page couldn't be found.", error_code = 5000 });
                return;
            }
            var request = JsonDocument.Parse(body).RootElement;
            var upload = request.GetProperty("upload");
            var size = upload.GetProperty("size").ValueKind == JsonValueKind.String
                ? long.Parse(upload.GetProperty("size").GetString())
                : upload.GetProperty("size").GetInt64();
            if (upload.GetProperty("approach").GetString() != "tus" || size <= 0)
            {
                LoopbackServer.Json(context, 400, new Dictionary<string, object>
                {
                    ["error"] = "You have provided an invalid parameter.", ["link"] = null,
                    ["developer_message"] = "upload.approach must be tus and upload.size above 0.", ["error_code"] = 2204
                });
                return;
            }
            var id = NewId();
            var name = request.TryGetProperty("name", out var n) ? n.GetString() : "Untitled";
            lock (_uploads) _uploads[id] = ("vimeo", name, size, 0);
            Store("vimeo", id, name + ".part", new byte[0]);
            LoopbackServer.Json(context, 201, new
            {
                uri = "/videos/" + id, name,
                upload = new { approach = "tus", upload_link = "https://api.vimeo.com/upload/" + id, size }
            });
        }

        /// <summary>A tus chunk: the Upload-Offset must match the held one (else 409); the last one completes the file.</summary>
        private void Patch(HttpListenerContext context, string id, byte[] body)
        {
            long.TryParse(context.Request.Headers["Upload-Offset"], out var offset);
            (string service, string name, long size, long offset) upload;
            lock (_uploads)
            {
                if (!_uploads.TryGetValue(id, out upload) || upload.service != "vimeo")
                {
                    LoopbackServer.Text(context, 404, "Not Found");
                    return;
                }
                if (offset != upload.offset || offset + body.Length > upload.size)
                {
                    LoopbackServer.Text(context, 409, "Conflict");
                    return;
                }
                upload.offset += body.Length;
                _uploads[id] = upload;
                var part = Path.Combine(_folder, "vimeo", id, upload.name + ".part");
                using (var stream = new FileStream(part, FileMode.Append)) stream.Write(body);
                if (upload.offset == upload.size)
                {
                    File.Move(part, Path.Combine(_folder, "vimeo", id, upload.name));
                    _uploads.Remove(id);
                }
            }
            LoopbackServer.Reply(context, 204, null, new byte[0], ("Tus-Resumable", "1.0.0"), ("Upload-Offset", upload.offset.ToString()));
        }

        private void Wistia(HttpListenerContext context)
        {
            var body = LoopbackServer.Body(context);
            if (!Authorized(context, "wistia"))
            {
                LoopbackServer.Json(context, 401, new { error = "Invalid credentials" });
                return;
            }
            if (!LoopbackServer.Multipart(context, body).TryGetValue("file", out var file) || file.data.Length == 0)
            {
                LoopbackServer.Json(context, 400, new { error = "No file was uploaded." });
                return;
            }
            var id = NewId();
            var name = Path.GetFileNameWithoutExtension(file.fileName ?? "Untitled");
            Store("wistia", id, name, file.data);
            LoopbackServer.Json(context, 200, new { id = int.Parse(id), name, type = "Video", hashed_id = "w" + id });
        }

        private void FileIo(HttpListenerContext context)
        {
            var body = LoopbackServer.Body(context);
            var key = context.Request.Url.AbsolutePath.Trim('/');
            if (context.Request.HttpMethod == "POST" && key == "")
            {
                if (!LoopbackServer.Multipart(context, body).TryGetValue("file", out var file))
                {
                    LoopbackServer.Json(context, 400, new { success = false, error = 400, message = "No file" });
                    return;
                }
                key = Guid.NewGuid().ToString("N").Substring(0, 12);
                lock (_files) _files[key] = (file.fileName, file.data);
                LoopbackServer.Json(context, 200, new { success = true, key, link = "https://file.io/" + key, expiry = "14 days" });
                return;
            }
            var taken = Take("https://file.io/" + key);
            if (taken.data == null) LoopbackServer.Json(context, 404, new { success = false, error = 404, message = "Not Found" });
            else LoopbackServer.Reply(context, 200, "application/octet-stream", taken.data);
        }

        /// <summary>The file behind a one-time file.io link, which is gone afterwards.</summary>
        private (string name, byte[] data) Take(string link)
        {
            const string prefix = "https://file.io/";
            lock (_files)
            {
                if (link == null || !link.StartsWith(prefix) || !_files.Remove(link.Substring(prefix.Length), out var file)) return (null, null);
                return file;
            }
        }

        private void Vidello(HttpListenerContext context)
        {
            var body = LoopbackServer.Body(context);
            if (context.Request.Headers["X-Api-Key"] != _videlloKey || context.Request.Headers["X-Secret-Key"] != _videlloSecret)
            {
                LoopbackServer.Json(context, 401, new { error = "Unauthorized" });
                return;
            }
            var path = context.Request.Url.AbsolutePath;
            if (path == "/v1/integrations/projects")
            {
                LoopbackServer.Json(context, 200, new { projects = _projects.Select((p, i) => new { id = (i + 1).ToString(), name = p }) });
                return;
            }
            if (path != "/v1/integrations/import-video" || context.Request.HttpMethod != "POST")
            {
                LoopbackServer.Json(context, 404, new { error = "Not found" });
                return;
            }
            var form = LoopbackServer.Pairs(Encoding.UTF8.GetString(body));
            var project = form.GetValueOrDefault("project_id") ?? "";
            var name = form.GetValueOrDefault("name") ?? "";
            if (!int.TryParse(project, out var index) || index < 1 || index > _projects.Length || name == "")
            {
                LoopbackServer.Json(context, 400, new { error = "Unknown project or empty name" });
                return;
            }
            var file = Take(form.GetValueOrDefault("link"));
            if (file.data == null)
            {
                LoopbackServer.Json(context, 400, new { error = "The link is not available" });
                return;
            }
            var id = NewId();
            Store(Path.Combine("vidello", project), id, name, file.data);
            LoopbackServer.Json(context, 200, new { success = true, id, name, project_id = project });
        }
    }
}
