// Stand-in for the Pixabay API (pixabay.com: /api/, /api/videos/, /get/, /videos/get/) and the video
// thumbnails of i.vimeocdn.com (/video/<picture_id>_<size>.jpg), on 127.0.0.1. Every answer is computed
// from a catalogue folder: its files plus catalogue.json, a list of entries {file, type (photo, film or
// animation), tags, category, editors_choice, safe, date, downloads; for videos also width, height,
// duration, picture (a still)}; an entry's id is its place in the list (from 1); image sizes are read
// from the file header. Errors as the API gives them: HTTP 400 with a one-line reason.
// Started in-process by the tests: new PixabayServer(folder, key); TELNEMEX_HOSTS = HostEntries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace StandIns
{
    public sealed class PixabayServer : IDisposable
    {
        public sealed class Entry
        {
            public string File { get; set; }
            public string Type { get; set; }
            public string Tags { get; set; } = "";
            public string Category { get; set; } = "";
            public bool EditorsChoice { get; set; }
            public bool Safe { get; set; }
            public DateTime Date { get; set; }
            public int Downloads { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public int Duration { get; set; }
            public string Picture { get; set; }
            internal int Id;
        }

        private readonly string _folder;
        private readonly string _key;
        private readonly List<Entry> _catalogue;
        private readonly LoopbackServer _server;

        public PixabayServer(string catalogueFolder, string key, int port = 0)
        {
            _folder = catalogueFolder;
            _key = key;
            var options = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, PropertyNameCaseInsensitive = true };
            _catalogue = JsonSerializer.Deserialize<List<Entry>>(System.IO.File.ReadAllText(Path.Combine(catalogueFolder, "catalogue.json")), options);
            for (int i = 0; i < _catalogue.Count; i++)
            {
                var entry = _catalogue[i];
                entry.Id = i + 1;
                if (entry.Type == "photo") (entry.Width, entry.Height) = ImageSize(System.IO.File.ReadAllBytes(Path.Combine(_folder, entry.File)));
            }
            _server = new LoopbackServer(Handle, port);
        }

        /// <summary>The TELNEMEX_HOSTS entries of both hosts.</summary>
        public string HostEntries => $"pixabay.com={_server.Address};i.vimeocdn.com={_server.Address}";

        public string[] Requests => _server.Requests;

        public void Dispose() => _server.Dispose();

        private void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var query = LoopbackServer.Query(context);
            if (path == "/api/" || path == "/api/videos/")
            {
                Search(context, query, path == "/api/");
                return;
            }
            var name = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
            var entry = path.StartsWith("/get/") || path.StartsWith("/videos/get/")
                ? _catalogue.FirstOrDefault(e => e.File == name && (e.Type == "photo") == path.StartsWith("/get/"))
                : path.StartsWith("/video/") && name.Contains('_')
                    ? _catalogue.FirstOrDefault(e => e.Picture != null && Path.GetFileNameWithoutExtension(e.Picture) == name.Substring(0, name.LastIndexOf('_')))
                    : null;
            if (entry == null)
            {
                LoopbackServer.Text(context, 404, "[ERROR 404] Not found");
                return;
            }
            var file = path.StartsWith("/video/") ? entry.Picture : entry.File;
            LoopbackServer.Reply(context, 200, "application/octet-stream", System.IO.File.ReadAllBytes(Path.Combine(_folder, file)));
        }

        private void Search(HttpListenerContext context, Dictionary<string, string> query, bool photos)
        {
            string Value(string key, string fallback) => query.TryGetValue(key, out var v) ? v : fallback;
            if (Value("key", "") != _key)
            {
                LoopbackServer.Text(context, 400, "[ERROR 400] Invalid or missing API key (https://pixabay.com/api/docs/).");
                return;
            }
            int.TryParse(Value("per_page", "20"), out var perPage);
            int.TryParse(Value("page", "1"), out var page);
            int.TryParse(Value("min_width", "0"), out var minWidth);
            int.TryParse(Value("min_height", "0"), out var minHeight);
            if (perPage < 3 || perPage > 200)
            {
                LoopbackServer.Text(context, 400, "[ERROR 400] \"per_page\" is out of valid range.");
                return;
            }
            var words = Value("q", "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var videoType = Value("video_type", "all");
            var category = Value("category", "");
            // Photo searches in this stub apply only q, min_width and min_height, and category,
            // editors_choice, safesearch and order are read for videos only. Parameters such as
            // image_type, orientation and colors are ignored, whereas the Pixabay API applies all
            // of these to images.
            var selected = _catalogue.Where(e =>
                (photos ? e.Type == "photo" : e.Type != "photo" && (videoType == "all" || videoType == e.Type)) &&
                words.All(w => e.Tags.ToLowerInvariant().Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Contains(w)) &&
                e.Width >= minWidth && e.Height >= minHeight &&
                (photos || (category == "" || category == e.Category) &&
                    (!Value("editors_choice", "false").Equals("true", StringComparison.OrdinalIgnoreCase) || e.EditorsChoice) &&
                    (!Value("safesearch", "false").Equals("true", StringComparison.OrdinalIgnoreCase) || e.Safe))).ToList();
            if (!photos)
            {
                selected = Value("order", "popular") == "latest"
                    ? selected.OrderByDescending(e => e.Date).ToList()
                    : selected.OrderByDescending(e => e.Downloads).ToList();
            }
            if (page < 1 || page > 1 && (page - 1) * perPage >= selected.Count)
            {
                LoopbackServer.Text(context, 400, "[ERROR 400] \"page\" is out of valid range.");
                return;
            }
            var host = "https://pixabay.com/";
            // Photo hits point previewURL and webformatURL at the full file on this server and
            // give its own size for both, whereas the Pixabay API serves scaled copies and returns
            // more fields. Video hits carry only the medium rendition, with zero counts and an
            // empty user, whereas the API also lists large, small and tiny renditions.
            var hits = selected.Skip((page - 1) * perPage).Take(perPage).Select(e => photos
                ? (object)new Dictionary<string, object>
                {
                    ["id"] = e.Id, ["pageURL"] = host + "photos/" + e.Id + "/", ["type"] = e.Type, ["tags"] = e.Tags,
                    ["previewURL"] = host + "get/" + e.File, ["previewWidth"] = e.Width, ["previewHeight"] = e.Height,
                    ["webformatURL"] = host + "get/" + e.File, ["webformatWidth"] = e.Width, ["webformatHeight"] = e.Height,
                    ["imageWidth"] = e.Width, ["imageHeight"] = e.Height
                }
                : new Dictionary<string, object>
                {
                    ["id"] = e.Id, ["pageURL"] = host + "videos/" + e.Id + "/", ["type"] = e.Type, ["tags"] = e.Tags,
                    ["duration"] = e.Duration, ["picture_id"] = Path.GetFileNameWithoutExtension(e.Picture ?? ""),
                    ["videos"] = new Dictionary<string, object>
                    {
                        ["medium"] = new Dictionary<string, object>
                        {
                            ["url"] = host + "videos/get/" + e.File + "?id=" + e.Id, ["width"] = e.Width, ["height"] = e.Height,
                            ["size"] = new FileInfo(Path.Combine(_folder, e.File)).Length
                        }
                    },
                    ["views"] = 0, ["downloads"] = e.Downloads, ["favorites"] = 0, ["likes"] = 0, ["comments"] = 0,
                    ["user_id"] = 0, ["user"] = "", ["userImageURL"] = ""
                }).ToList();
            // total and totalHits are both the full match count here, whereas the Pixabay API caps
            // totalHits at the number of hits a query may reach.
            LoopbackServer.Json(context, 200, new Dictionary<string, object> { ["total"] = selected.Count, ["totalHits"] = selected.Count, ["hits"] = hits });
        }

        /// <summary>Width and height from a PNG or JPEG header.</summary>
        private static (int, int) ImageSize(byte[] data)
        {
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return (data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
            }
            for (int i = 2; i + 9 < data.Length;)
            {
                int marker = data[i + 1], length = data[i + 2] << 8 | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    return (data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]);
                }
                i += 2 + length;
            }
            return (0, 0);
        }
    }
}
