/*
 * Tests the editor's Pixabay features against a local HTTP server built from a catalogue folder:
 * the video search window behind the agency check, testing and storing the API key, image search
 * through the media library's web panel with paging and cached answers, video result cells,
 * filters, and downloading a clip to import or save. The server is created once by a static
 * initializer and logs every request, so tests compare request counts and the last API request
 * before and after an action. Open sets the host mapping, cache, stored key and account data
 * before opening a new editor, and Dispose removes the agency data after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SFB;
using StandIns;
using TelneMex.Core.Data;
using TelneMex.LorviVik.Models;
using TelneMex.Pixabay;
using TelneMex.Player;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.UI.MediaLibrary;
using TelneMex.ViewModels.PixabayVideo;
using TelneMex.Views.PixabayVideo;
using TelneMex.Views.Video;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TelneMex.Tests.UploadTests;

namespace TelneMex.Tests
{
    public class PixabayTests : IDisposable
    {
        private static readonly string Catalogue = Path.Combine(Headless.DataFolder, "pixabay-catalogue");
        /// <summary>
        /// Created once, the first time the class is used; every test shares it and its request
        /// log.
        /// </summary>
        private static readonly PixabayServer Server = Start();
        private Transform _root;

        /// <summary>45 photos tagged cat, a dog photo of 700×660, a dog photo too small; two clips with stills.</summary>
        private static PixabayServer Start()
        {
            Directory.CreateDirectory(Catalogue);
            // Writes a new texture of the given size as PNG; only the sizes are checked.
            void Png(string name, int width, int height) => File.WriteAllBytes(Path.Combine(Catalogue, name), new Texture2D(width, height).EncodeToPNG());
            Png("cat.png", 640, 640);
            Png("dog.png", 700, 660);
            Png("small.png", 320, 320);
            Png("still1.png", 200, 150);
            Png("still2.png", 200, 150);
            // The clips are byte patterns of 5000 and 3000 bytes, so a download can be compared
            // byte for byte with its source.
            File.WriteAllBytes(Path.Combine(Catalogue, "clip1.mp4"), Enumerable.Range(0, 5000).Select(i => (byte) i).ToArray());
            File.WriteAllBytes(Path.Combine(Catalogue, "clip2.mp4"), Enumerable.Range(0, 3000).Select(i => (byte) (i * 7)).ToArray());
            // The ids the tests expect follow catalogue order: 45 cats are 1 to 45, the dog photo
            // is 46, small.png 47, and the clips 48 and 49.
            var entries = Enumerable.Repeat("{\"file\":\"cat.png\",\"type\":\"photo\",\"tags\":\"cat\"}", 45).Concat(new[]
            {
                "{\"file\":\"dog.png\",\"type\":\"photo\",\"tags\":\"dog, animal\"}",
                "{\"file\":\"small.png\",\"type\":\"photo\",\"tags\":\"dog, animal\"}",
                "{\"file\":\"clip1.mp4\",\"type\":\"film\",\"tags\":\"sea, wave\",\"category\":\"nature\",\"editors_choice\":true,\"safe\":true," +
                "\"date\":\"2020-01-01T00:00:00\",\"downloads\":9,\"width\":1280,\"height\":720,\"duration\":10,\"picture\":\"still1.png\"}",
                "{\"file\":\"clip2.mp4\",\"type\":\"animation\",\"tags\":\"sea\",\"category\":\"science\",\"editors_choice\":false,\"safe\":true," +
                "\"date\":\"2021-01-01T00:00:00\",\"downloads\":5,\"width\":640,\"height\":360,\"duration\":5,\"picture\":\"still2.png\"}"
            });
            File.WriteAllText(Path.Combine(Catalogue, "catalogue.json"), "[" + string.Join(",", entries) + "]");
            return new PixabayServer(Catalogue, "pk");
        }

        /// <summary>
        /// xUnit calls this after each test, so agency is present only in tests that store it
        /// themselves.
        /// </summary>
        public void Dispose() => Configuration.MainStorage.Remove<AuthData>("paid");

        /// <summary>The editor as the player opens it, the stand-in mapped, an empty cache; paid only if asked.</summary>
        private void Open(bool paid, string storedKey, bool clearCache = true)
        {
            // Set before the editor opens so that its requests go to the local server.
            Environment.SetEnvironmentVariable("TELNEMEX_HOSTS", Server.HostEntries);
            // With clearCache false the PlayerPrefs cache survives, as it would across a restart.
            if (clearCache) PlayerPrefs.DeleteKey("FVSL_PIXABAY_CACHE");
            if (storedKey == null) Configuration.MainStorage.Remove<PixabayKey>();
            else Configuration.MainStorage.Put(new PixabayKey { ApiKey = storedKey });
            if (paid) Configuration.MainStorage.Put(new AuthData { HasAgency = true }, "paid");
            SlideEditorTests.OpenNew();
            // Later lookups search below the canvas tagged WorkingRegionCanvas.
            _root = GameObject.FindWithTag("WorkingRegionCanvas").transform;
        }

        private T Find<T>() => SceneKit.Find<T>(_root);

        /// <summary>The API requests so far (the media library also fetches previews).</summary>
        private static string[] Api() => Server.Requests.Where(r => r.StartsWith("GET /api/")).ToArray();

        private static int Count() => Api().Length;

        private static string Last() => Api().Last();

        private static string StoredKey() => Configuration.MainStorage.Get<PixabayKey>().ApiKey;

        private GameObject View<T>() where T : Component => Find<T>().gameObject;

        /// <summary>The paid window opened through the view model as AddVideoPanel does; the command records what it gets.</summary>
        private List<string> OpenWindow()
        {
            var received = new List<string>();
            // The callback records the received file as Base64, or null if it is missing, so bytes
            // can be compared even after the file is deleted.
            Find<PixabayVideoSearchViewModel>().OpenWindow(path => received.Add(File.Exists(path) ? Convert.ToBase64String(File.ReadAllBytes(path)) : null));
            Headless.Until(() => View<PixabaySearchVideoListView>().activeSelf);
            return received;
        }

        /// <summary>
        /// Names of the result cells, leaving out the list's Placeholder child.
        /// </summary>
        private string[] Cells() => Find<PixabaySearchVideoListView>().transform.Find("ScrollView/Content").Cast<Transform>()
            .Where(t => t.name != "Placeholder").Select(t => t.name).ToArray();

        private void SearchVideos(string query)
        {
            var list = Find<PixabaySearchVideoListView>();
            list.transform.Find("QueryField").GetComponent<InputField>().text = query;
            list.Search();
            Headless.Frames(2);
        }

        [Fact]
        public void PlanCheckGatesVideoSearchWindow()
        {
            // Not paid, with a stored key.
            Open(false, "pk");
            var panel = Find<AddVideoPanel>();
            panel.ShowWindow();
            panel.OpenPixabaySearchVideo();
            // Without agency, opening gives one warning, the window stays hidden and no
            // PixabayManager exists below the root.
            Assert.Equal(new[] { "Warning|You can't use Pixabay without Agency product on account" }, Alerts());
            Assert.False(View<PixabaySearchVideoWindow>().activeInHierarchy);
            Assert.Empty(_root.GetComponentsInChildren<PixabayManager>());
            var window = View<PixabaySearchVideoWindow>();
            // Calling ShowWindow directly through Commands is refused as well.
            Assert.Throws<InvalidOperationException>(() => new Commands().Call(window, "ShowWindow", new List<string>()));
            Assert.False(window.activeInHierarchy);
            Answer("Warning");

            // Storing agency is enough for the next attempt: the window opens and the add-video
            // panel closes.
            Configuration.MainStorage.Put(new AuthData { HasAgency = true }, "paid");
            panel.OpenPixabaySearchVideo();
            Assert.True(View<PixabaySearchVideoWindow>().activeSelf);
            Assert.False(panel.gameObject.activeSelf);
            Assert.NotNull(Find<PixabaySearchVideoListView>().Get("_command"));
        }

        [Fact]
        public void KeyIsTestedStoredAndRetested()
        {
            Open(true, null);
            var before = Count();
            // With no stored key the login view shows in place of the list.
            Find<PixabayVideoSearchViewModel>().OpenWindow(_ => { });
            var login = Find<PixabaySearchVideoLoginView>();
            Assert.True(login.gameObject.activeSelf);
            Assert.False(View<PixabaySearchVideoListView>().activeSelf);
            // Connecting with an empty key field fails before any request: the error alert comes
            // and the API count stays the same.
            login.Connect();
            Assert.Equal(new[] { "Error|ApiKey is incorrect" }, Alerts());
            Answer("Error");
            Assert.Equal(before, Count());

            // A wrong key reaches the server, whose 400 text is shown; the stored key is empty
            // afterwards and the login view stays.
            login.transform.Find("KeyField").GetComponent<InputField>().text = "wrong";
            login.Connect();
            Headless.Until(() => Alerts().Any());
            Assert.Equal(new[] { "Error|[ERROR 400] Invalid or missing API key (https://pixabay.com/api/docs/)." }, Alerts());
            Answer("Error");
            Assert.Equal("", StoredKey());
            Assert.True(login.gameObject.activeSelf);

            // The right key is stored, the list opens, and the last API request, the key test, is
            // a search with page=1 and per_page=5.
            login.transform.Find("KeyField").GetComponent<InputField>().text = "pk";
            login.Connect();
            Headless.Until(() => View<PixabaySearchVideoListView>().activeSelf);
            Assert.Equal("pk", StoredKey());
            Assert.False(login.gameObject.activeSelf);
            Assert.Contains("key=pk&page=1&per_page=5&q=user+", Last());

            // Going back from a login view opened from the list tests the stored key again with
            // exactly one API request and no alert.
            Find<PixabaySearchVideoListView>().OpenLoginView();
            var tests = Count();
            login.GoBack();
            Headless.Until(() => View<PixabaySearchVideoListView>().activeSelf);
            Assert.Equal(tests + 1, Count());
            Assert.Empty(Alerts());
        }

        /// <summary>The media library's web panel (manager and page controller), open with agency.</summary>
        private PixabayManager OpenWebPanel(List<string> results, bool clearCache = true)
        {
            // Paid with key "pk"; clearCache false keeps earlier cached answers.
            Open(true, "pk", clearCache);
            MediaLibraryController.Instance.ShowWindow();
            var panel = Find<MediaLibraryWindow>().transform.Find("WebPanel");
            var manager = panel.GetComponent<PixabayManager>();
            Headless.Until(() => panel.Find("WebImageList").gameObject.activeInHierarchy);
            // Each manager event is added to results as text (ids joined by commas, "max N",
            // "error ..." or "too long"), so one string list shows their order.
            manager.OnSearchResult.AddListener(list => results.Add(string.Join(",", list.Select(data => data.Id))));
            manager.OnMaxResultsCount.AddListener(max => results.Add("max " + max));
            manager.OnApiError.AddListener(error => results.Add("error " + error));
            manager.OnRequestTooLong.AddListener(() => results.Add("too long"));
            return manager;
        }

        [Fact]
        public void ImageSearchSelectsTaggedPhotosAndRejectsLongQueries()
        {
            var results = new List<string>();
            var manager = OpenWebPanel(results);
            // "DOG animal" matches dog.png and small.png, but the request asks for min_width=640
            // and min_height=640, and only 46 comes back, so 320 × 320 small.png is left out;
            // spaces in the query are sent as "+".
            manager.SearchImages("DOG animal", 1, "pk");
            Headless.Until(() => results.Count == 2);
            Assert.Equal(new[] { "46", "max 1" }, results);
            Assert.EndsWith("/api/?key=pk&min_height=640&min_width=640&page=1&per_page=200&q=DOG+animal", Last());

            var count = Count();
            // A query of 17 "é" is rejected before any request: the "too long" event fires and the
            // count doesn't change.
            manager.SearchImages(new string('é', 17), 1, "pk");
            Assert.Equal("too long", results.Last());
            Assert.Equal(count, Count());

            // A bad key reports the HTTP status as an API error, the fourth result.
            manager.SearchImages("cat", 1, "bad");
            Headless.Until(() => results.Count == 4);
            Assert.Equal("error 400 Bad Request", results.Last());
        }

        [Fact]
        public void PagingAdvancesWhilePagesHoldHitsThenWraps()
        {
            var results = new List<string>();
            OpenWebPanel(results);
            var pager = Find<PixabayPageController>();
            var before = Count();
            // Each call for the same query asks for the next page; the loop waits for results
            // after each one.
            for (int i = 1; i <= 3; i++)
            {
                pager.SearchRequest("cat", "pk");
                Headless.Until(() => results.Count >= i + 1);
            }
            // Pages 1, 2 and 3 are requested in that order.
            Assert.Equal(new[] { "page=1", "page=2", "page=3" }, Api().Skip(before).Select(r => r.Split('&').Single(p => p.StartsWith("page="))));
            // With 200 per page, all 45 cats come on the first page and the maximum is 45.
            Assert.Equal(45, results[0].Split(',').Length);
            Assert.Equal("max 45", results[1]);
            // A fourth call wraps round: it repeats the first page's hit list and adds no request.
            pager.SearchRequest("cat", "pk");
            Assert.Equal(results[0], results[^2]);
            Assert.Equal(before + 3, Count());

            // A new query starts again at page 1.
            pager.SearchRequest("dog", "pk");
            Headless.Until(() => Count() == before + 4);
            Assert.Contains("page=1&", Last());
        }

        [Fact]
        public void CacheAnswersRepeatsUntilExpiryAlsoAfterRestart()
        {
            var results = new List<string>();
            var manager = OpenWebPanel(results);
            var before = Count();
            // The repeated search adds its results again but only one request is counted for both.
            manager.SearchImages("dog", 1, "pk");
            Headless.Until(() => results.Count == 2);
            manager.SearchImages("dog", 1, "pk");
            Assert.Equal(new[] { "46", "max 1", "46", "max 1" }, results);
            Assert.Equal(before + 1, Count());

            results.Clear();
            // Reopening without clearing PlayerPrefs keeps the cache, so the same search answers
            // at once with no request.
            manager = OpenWebPanel(results, false);
            before = Count();
            manager.SearchImages("dog", 1, "pk");
            Assert.Equal(new[] { "46", "max 1" }, results);
            Assert.Equal(before, Count());

            // Setting every entry's validTo to 0 expires it; the edited cache is written back
            // before reopening.
            var wrapper = JsonUtility.FromJson<PixabayCacheWrapper>(PlayerPrefs.GetString("FVSL_PIXABAY_CACHE"));
            Assert.All(wrapper.cache, entry => entry.validTo = 0);
            PlayerPrefs.SetString("FVSL_PIXABAY_CACHE", wrapper.toJson());
            results.Clear();
            manager = OpenWebPanel(results, false);
            before = Count();
            manager.SearchImages("dog", 1, "pk");
            Headless.Until(() => results.Count == 2);
            // An expired entry costs a new request.
            Assert.Equal(before + 1, Count());

            Open(true, "pk");
            OpenWindow();
            // Video search errors aren't answered from the cache: with the window manager's key
            // set to "revoked", each of two searches sends a request and gives a "Bad response"
            // warning.
            Find<PixabaySearchVideoWindow>().GetComponent<PixabayManager>().ApiKey = "revoked";
            before = Count();
            for (int i = 0; i < 2; i++)
            {
                SearchVideos("sea");
                Headless.Until(() => Alerts().Any());
                Assert.StartsWith("Warning|Bad response: ", Alerts().Single());
                Answer("Warning");
            }
            Assert.Equal(before + 2, Count());
        }

        [Fact]
        public void VideoSearchShowsOneCellPerHitWithThumbnailAndSizes()
        {
            // The thumbnail is removed from storage first so that its download can be seen below.
            Configuration.PixabayStorage.Remove<Texture2D>("thumb-video-48");
            // Counts every request from here on, picture downloads included.
            var before = Server.Requests.Length;
            Open(true, "pk");
            OpenWindow();
            SearchVideos("sea");
            Headless.Until(() => Cells().Length == 2);
            // Both "sea" clips show, as cells named after ids 48 and 49.
            Assert.Equal(new[] { "48", "49" }, Cells());
            // Defaults sent: popular order, safe search off, all video types.
            Assert.Contains("&order=popular&page=1&per_page=200&q=sea&safesearch=False&video_type=all", Last());
            var image = Find<PixabaySearchVideoListView>().transform.Find("ScrollView/Content/48/ImageFrame/Image").GetComponent<RawImage>();
            Headless.Until(() => image.texture != null && Configuration.PixabayStorage.Contains<Texture2D>("thumb-video-48"));
            Assert.Equal(200, image.texture.width);
            var cell = image.transform.parent.parent;
            // The still is requested at 200x150.
            Assert.Contains("GET /video/still1_200x150.jpg", Server.Requests.Skip(before));
            // The cell shows only the 1280x720 size label; labels under the dropdown's option
            // template are left out.
            Assert.Equal(new[] { "1280x720" }, cell.GetComponentsInChildren<Text>(true).Where(t => t.gameObject.name == "Label" && t.transform.parent.name != "OptionTemplate").Select(t => t.text));

            // Only clip1 is tagged "wave", so one cell remains.
            SearchVideos("wave");
            Headless.Until(() => Cells().Length == 1);
            Assert.Equal(new[] { "48" }, Cells());
        }

        [Fact]
        public void FilterEditsACloneThatTheNextSearchSends()
        {
            Open(true, "pk");
            OpenWindow();
            var list = Find<PixabaySearchVideoListView>();
            // The filter view takes the list's place while it is open.
            list.OpenFilter();
            var filter = Find<PixabaySearchVideoFilterView>();
            Assert.True(filter.gameObject.activeSelf);
            Assert.False(list.gameObject.activeSelf);
            // Selects a dropdown option by its text.
            void Choose(string name, string option)
            {
                var dropdown = filter.transform.Find(name).GetComponent<Dropdown>();
                dropdown.value = dropdown.options.FindIndex(o => o.text == option);
            }
            Choose("Language", "German");
            Choose("VideoType", "animation");
            Choose("Category", "science");
            Choose("Order", "latest");
            filter.transform.Find("MinWidth").GetComponent<InputField>().text = "600";
            filter.transform.Find("MinHeight").GetComponent<InputField>().text = "300";
            filter.transform.Find("SafeSearch").GetComponent<Toggle>().isOn = true;
            // Going back shows the list; the filter values are sent with the next search.
            filter.GoBack();
            Assert.True(list.gameObject.activeSelf);

            SearchVideos("sea");
            // Only 49 (animation, science, 640 × 360) passes, and the request carries every filter
            // field in alphabetical order, with German sent as lang=de.
            Headless.Until(() => Cells().Length == 1);
            Assert.Equal(new[] { "49" }, Cells());
            Assert.EndsWith("/api/videos/?category=science&editors_choice=False&key=pk&lang=de&min_height=300&min_width=600" +
                            "&order=latest&page=1&per_page=200&q=sea&safesearch=True&video_type=animation", Last());
        }

        [Fact]
        public void DownloadImportsOrSavesTheVideoAndWarnsOnFailure()
        {
            Open(true, "pk");
            var received = OpenWindow();
            SearchVideos("sea");
            Headless.Until(() => Cells().Length == 2);
            // The full-screen progress overlay has to be hidden again once each download ends.
            var overlay = Find<FullScreenProgressbarController>().transform.Find("Overlay").gameObject;
            // Presses the cell's option button, checks the choice alert, and answers 0 for Import
            // or 1 for Save As.
            void Choose(string cell, string answer)
            {
                Find<PixabaySearchVideoListView>().transform.Find("ScrollView/Content/" + cell).GetComponentsInChildren<Button>(true)
                    .Single(b => b.transform.parent.name == "Options" && b.name != "OptionTemplate").onClick.Invoke();
                Assert.Contains("Choose action|Would you like to import the video or save it to your drive?", Alerts());
                Answer("Choose action", answer == "Import" ? 0 : 1);
            }

            Choose("48", "Import");
            // Import hands the downloaded file to the callback; its bytes match clip1.mp4, and the
            // request carries id=48 and download=1.
            Headless.Until(() => received.Count == 1);
            Assert.False(overlay.activeSelf);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Catalogue, "clip1.mp4")), Convert.FromBase64String(received[0]));
            Assert.Contains("GET /videos/get/clip1.mp4?id=48&download=1", Server.Requests);
            // Removes a clip1.mp4 the import may have left in the temp folder; File.Delete does
            // nothing when it is absent.
            File.Delete(Path.Combine(Path.GetTempPath(), "clip1.mp4"));

            var saveTo = Path.Combine(Headless.DataFolder, "saved.mp4");
            // Save As writes to the queued path, and the bytes match clip2.mp4.
            StandaloneFileBrowser.Answers.Enqueue(saveTo);
            Choose("49", "Save As…");
            Headless.Until(() => !overlay.activeSelf && File.Exists(saveTo));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Catalogue, "clip2.mp4")), File.ReadAllBytes(saveTo));

            // Renaming the source makes the next download of 49 fail; the finally block renames it
            // back for later tests.
            File.Move(Path.Combine(Catalogue, "clip2.mp4"), Path.Combine(Catalogue, "clip2.bak"));
            try
            {
                Choose("49", "Import");
                Headless.Until(() => Alerts().Any());
                // Two more frames show that no second alert comes and the callback received
                // nothing new.
                Headless.Frames(2);
                Assert.Equal(new[] { "Warning|Failed to download video" }, Alerts());
                Assert.Single(received);
            }
            finally
            {
                File.Move(Path.Combine(Catalogue, "clip2.bak"), Path.Combine(Catalogue, "clip2.mp4"));
            }
        }
    }
}
