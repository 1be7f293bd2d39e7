/*
 * Runs the editor's publish panel against UploadServers, which stores uploaded files under the
 * Hosting folder and records each request as a string beginning with its host. Open puts the host
 * mapping in an environment variable before opening the editor, writes a 700 KB video and waits
 * until the Vimeo and Wistia flags are on. Each test then presses a provider button and answers
 * the alerts it raises by title. It checks the stored bytes, the request list, the
 * FileUploadStatus records in main storage and the full-screen progress bar.
 */
using System;
using System.IO;
using System.Linq;
using StandIns;
using TelneMex.Core.Data;
using TelneMex.Models;
using TelneMex.Player;
using TelneMex.UI.Alerts;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.UI.Publish;
using TelneMex.Vidello;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace TelneMex.Tests
{
    public class UploadTests
    {
        /// <summary>
        /// One server set is shared by every test in the class. Its requests accumulate, so tests
        /// filter or count them rather than expect an empty list.
        /// </summary>
        private static readonly string Hosting = Path.Combine(Headless.DataFolder, "hosting");
        private static readonly UploadServers Servers = new UploadServers(Hosting, 3600, "good-key", TelneMex.Constants.VIDELLO_SECRET_KEY, "Demo");

        /// <summary>
        /// Requests for one host; each entry starts with the host name and a space.
        /// </summary>
        private static string[] Requests(string host) => Servers.Requests.Where(r => r.StartsWith(host + " ")).ToArray();

        /// <summary>Title and text of each alert on screen.</summary>
        internal static string[] Alerts() => Engine.RootObjects.Where(go => go.name == "Alert")
            .Select(go => go.transform.Find("Title").GetComponent<Text>().text + "|" + go.transform.Find("Text").GetComponent<Text>().text).ToArray();

        /// <summary>
        /// Finds the open alert by title and clicks one of its buttons. The buttons start at child
        /// index 2, so button 0 is the third child. A frame then lets the alert close.
        /// </summary>
        internal static void Answer(string title, int button = 0)
        {
            var alert = Engine.RootObjects.First(go => go.name == "Alert" && go.transform.Find("Title").GetComponent<Text>().text == title);
            alert.transform.GetChild(2 + button).GetComponent<Button>().onClick.Invoke();
            Headless.Frames(1);
        }

        /// <summary>The editor as the player opens it, the upload stand-in mapped, and a short video file.</summary>
        private static (PublishPanel panel, byte[] video) Open(UploadServers servers = null)
        {
            // Set before the editor opens; it uses the shared servers unless a test passes its
            // own.
            Environment.SetEnvironmentVariable("TELNEMEX_HOSTS", (servers ?? Servers).HostEntries);
            SlideEditorTests.OpenNew();
            var root = GameObject.FindWithTag("WorkingRegionCanvas").transform;
            // Reuses the scene's publish panel under the working canvas, or adds one.
            var panel = SceneKit.Find<PublishPanel>(root) ?? SceneKit.Add<PublishPanel>("PublishPanel", root);
            // 16 random bytes from a new Guid make each run's file distinct, and the 700 KiB of
            // zeros give the size that the progress text shows as 700 KB.
            var video = Guid.NewGuid().ToByteArray().Concat(new byte[700 * 1024]).ToArray();
            panel.PresentationVideoPath = Path.Combine(Headless.DataFolder, "clip.mp4");
            File.WriteAllBytes(panel.PresentationVideoPath, video);
            // Waits until both providers report available, so the first press is not refused.
            Headless.Until(() => Configuration.IsVimeoAvailable && Configuration.IsWistiaAvailable);
            return (panel, video);
        }

        /// <summary>
        /// Uploaded files of one service matching a name pattern, searched in subfolders; empty if
        /// the service has stored nothing yet.
        /// </summary>
        private static string[] Stored(string service, string name) =>
            Directory.Exists(Path.Combine(Hosting, service)) ? Directory.GetFiles(Path.Combine(Hosting, service), name, SearchOption.AllDirectories) : new string[0];

        /// <summary>
        /// Pending upload records; tests expect them removed when an upload ends or its error alert
        /// is closed.
        /// </summary>
        private static string[] Records() => Configuration.MainStorage.Query<FileUploadStatus>().ToArray();

        private static FullScreenProgressbarController Bar => Object.FindObjectOfType<FullScreenProgressbarController>();

        /// <summary>
        /// The progress bar counts as shown while its Overlay child is active.
        /// </summary>
        private static bool BarShown => Bar.transform.Find("Overlay").gameObject.activeSelf;

        [Fact]
        public void YoutubeUploadsPrivateTitledVideoAndOpensIt()
        {
            var (panel, video) = Open();
            var opened = Path.Combine(Headless.DataFolder, "opened.txt");
            // Deleted first so its lines come from this test only: the first line is the sign-in
            // address and the last is the video address.
            File.Delete(opened);
            var path = panel.PresentationVideoPath;
            // A missing file is refused with an error alert before any request reaches the sign-in
            // host.
            panel.PresentationVideoPath = path + ".gone";
            panel.OnYoutube();
            Headless.Frames(2);
            Assert.Equal(new[] { "Error|" + TelneMex.Constants.MSG_VIDEO_NOT_EXIST }, Alerts());
            Answer("Error");
            Assert.Empty(Requests("accounts.google.com"));

            panel.PresentationVideoPath = path;
            panel.OnYoutube();
            // The authorization alert shows at once and is gone by the time the upload succeeds.
            Assert.Contains("Youtube authorization|Press «dismiss» if you do not want to login", Alerts());
            Headless.Until(() => Alerts().Contains("Success|Upload success. Do you want to open video?"));
            Assert.DoesNotContain(Alerts(), a => a.StartsWith("Youtube authorization"));
            Assert.StartsWith("https://accounts.google.com/o/oauth2/auth?", File.ReadLines(opened).Single());
            var file = Stored("youtube", "clip").Single();
            Assert.Equal(video, File.ReadAllBytes(file));
            // The folder holding the stored file is named after the video id, and the same id
            // names its .json metadata.
            var id = Path.GetFileName(Path.GetDirectoryName(file));
            Assert.Contains("\"privacyStatus\":\"private\"", File.ReadAllText(Path.Combine(Hosting, "youtube", id + ".json")));

            // Button 0 of the success alert opens the watch address for that id.
            Answer("Success");
            Assert.Equal("https://www.youtube.com/watch?v=" + id, File.ReadLines(opened).Last());
        }

        [Fact]
        public void VidelloStoresKeyAndImportsVideoIntoProject()
        {
            var (panel, video) = Open();
            // Removes any saved key so the key panel shows first.
            PlayerPrefs.DeleteKey(TelneMex.Constants.VIDELLO_APIKEY_PROPERTY_NAME);
            var vidello = VidelloController.sharedInstance;
            var keyPanel = vidello.transform.Find("KeyPanel").gameObject;
            var uploadPanel = vidello.transform.Find("UploadPanel").gameObject;
            panel.OnVidello();
            Assert.True(keyPanel.activeSelf);
            vidello.OnConnect();
            // An empty key is refused locally, with no request to the API host.
            Assert.Equal(new[] { "Warning|Api Key can't be empty" }, Alerts());
            Answer("Warning");
            Assert.Empty(Requests("api.vidello.com"));

            keyPanel.GetComponentInChildren<InputField>().text = "bad-key";
            vidello.OnConnect();
            Headless.Until(() => Alerts().Any());
            // A rejected key leaves the key panel up and saves nothing.
            Assert.Equal(new[] { "Error|Unauthorized" }, Alerts());
            Answer("Error");
            Assert.True(keyPanel.activeSelf);
            Assert.False(PlayerPrefs.HasKey(TelneMex.Constants.VIDELLO_APIKEY_PROPERTY_NAME));

            keyPanel.GetComponentInChildren<InputField>().text = "good-key";
            vidello.OnConnect();
            Headless.Until(() => uploadPanel.activeSelf);
            Assert.False(keyPanel.activeSelf);
            // An accepted key is saved and the view switches to the upload panel.
            Assert.Equal("good-key", PlayerPrefs.GetString(TelneMex.Constants.VIDELLO_APIKEY_PROPERTY_NAME));
            var projects = uploadPanel.GetComponentInChildren<Dropdown>();
            // The project list starts with a blank entry at index 0, and uploading while it is
            // still chosen gives a warning.
            Assert.Equal(new[] { "", "Demo" }, projects.options.Select(o => o.text));
            vidello.OnUpload();
            Assert.Equal(new[] { "Warning|Project did not selected" }, Alerts());
            Answer("Warning");

            // Index 1 is the Demo project. The file is stored under that project's folder, and a
            // Success alert names the clip.
            projects.value = 1;
            vidello.OnUpload();
            Headless.Until(() => Alerts().Any());
            Assert.Equal(new[] { "Success|clip" }, Alerts());
            Assert.False(uploadPanel.activeSelf);
            Assert.Equal(video, File.ReadAllBytes(Stored(Path.Combine("vidello", "1"), "clip").Single()));
            Answer("Success");
        }

        [Theory]
        [InlineData(FileUploadStatus.ProviderType.Vimeo)]
        [InlineData(FileUploadStatus.ProviderType.Wistia)]
        public void VimeoAndWistiaUploadEqualBytesAndLeaveNoRecord(FileUploadStatus.ProviderType provider)
        {
            var (panel, video) = Open();
            var service = provider.ToString().ToLowerInvariant();
            Action press = provider == FileUploadStatus.ProviderType.Vimeo ? panel.OnVimeo : panel.OnWistia;
            Action<bool> available = value =>
            {
                if (provider == FileUploadStatus.ProviderType.Vimeo) Configuration.IsVimeoAvailable = value;
                else Configuration.IsWistiaAvailable = value;
            };

            // Availability is off only for the press and is switched back on at once, so the later
            // press goes ahead. The refusal leaves no record.
            available(false);
            press();
            available(true);
            Assert.Equal(new[] { $"Attention|For some reason, the {provider} service is not available. Try again later." }, Alerts());
            Answer("Attention");
            Assert.Empty(Records());

            // The bar opens titled Authorization. Once the upload finishes it is titled Upload
            // video with a 700 KB size, the record is gone and no alert is shown.
            press();
            Assert.True(BarShown);
            Assert.Equal("Authorization", Bar.transform.Find("Overlay/Title").GetComponent<Text>().text);
            Headless.Until(() => Records().Length == 0 && !BarShown);
            Assert.Equal("Upload video", Bar.transform.Find("Overlay/Title").GetComponent<Text>().text);
            Assert.EndsWith(" / 700 KB", Bar.transform.Find("Overlay/Progress").GetComponent<Text>().text);
            Assert.Equal(video, File.ReadAllBytes(Stored(service, "clip").Single()));
            Assert.Empty(Alerts());
            // Removes the stored file so the Single check of a later run finds only its own
            // upload.
            Directory.Delete(Path.Combine(Hosting, service), true);
        }

        [Fact]
        public void ExpiredTokenShowsUploadingErrorAndOkCleansUp()
        {
            // A separate server set in its own folder; using disposes it at the end of the test.
            using var expired = new UploadServers(Path.Combine(Headless.DataFolder, "expired"), 0);
            var (panel, _) = Open(expired);

            // The failed upload keeps its record until the error alert is answered; closing the
            // alert removes the record and hides the bar.
            panel.OnWistia();
            Headless.Until(() => Alerts().Any());
            Assert.Equal(new[] { "Uploading Error|Authorization error" }, Alerts());
            Assert.Single(Records());
            Answer("Uploading Error");
            Assert.Empty(Records());
            Assert.False(BarShown);

            // Vimeo reports its own message for the same failure and cleans up the same way.
            panel.OnVimeo();
            Headless.Until(() => Alerts().Any());
            Assert.Equal(new[] { "Uploading Error|A valid user token must be passed." }, Alerts());
            Answer("Uploading Error");
            Assert.Empty(Records());
            Assert.False(BarShown);
        }

        [Fact]
        public void CancelRightAfterVimeoLeavesNothing()
        {
            var (panel, _) = Open();
            // Counts earlier requests, because the shared servers keep all of them.
            var before = Requests("api.vimeo.com").Length;
            panel.OnVimeo();
            // Cancelling at once removes the record and hides the bar within a frame.
            Bar.OnCancel();
            Headless.Frames(1);
            Assert.Empty(Records());
            Assert.False(BarShown);

            // Waits for the first new request, then two more seconds, so any later requests would
            // have arrived.
            Headless.Until(() => Requests("api.vimeo.com").Length > before);
            var end = DateTime.UtcNow.AddSeconds(2);
            Headless.Until(() => DateTime.UtcNow > end);
            // Each request splits on spaces and '?' into host, method and path. The only new
            // request is the authorize GET, and nothing is stored.
            Assert.Equal(new[] { "GET /oauth/authorize" }, Requests("api.vimeo.com").Skip(before).Select(r => string.Join(" ", r.Split(' ', '?').Skip(1).Take(2))));
            Assert.Empty(Stored("vimeo", "*"));
            Assert.Empty(Records());
        }
    }
}
