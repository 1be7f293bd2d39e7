/*
 * Runs the publish wizard and video export end to end, headlessly. Each test opens a new
 * presentation through SlideEditorTests.OpenNew and drives the Canvas/Export views by hierarchy
 * path. It checks alerts, stored publish settings, the progress overlay, and the finished MP4 read
 * back with ffprobe. The static constructor prepends an Opener folder to PATH once per process.
 * The instance constructor recreates the output folder, removes opened.txt and clears queued
 * file-browser answers before each test. Sharing one xUnit collection keeps these tests from
 * running in parallel with each other.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using SFB;
using TelneMex.ExportVideo;
using TelneMex.Models.PublishSettings;
using TelneMex.Player;
using TelneMex.Presentations;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.UI.Publish;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TelneMex.Tests
{
    /// <summary>Exports share fixed temp names (frames, final_audio.mp3): one collection.</summary>
    [Collection("Export")]
    public class ExportTests
    {
        private const string Settings = "Canvas/Export/PublishSettingsView";
        private const string Resolution = "Canvas/Export/PublishResolutionView";
        /// <summary>
        /// Folder every export writes to; it is emptied before each test.
        /// </summary>
        private static readonly string Out = Path.Combine(Headless.DataFolder, "out");
        /// <summary>
        /// File read by the last test, which expects it to hold one line per path handed to the
        /// opener.
        /// </summary>
        private static readonly string Opened = Path.Combine(Headless.DataFolder, "opened.txt");

        /// <summary>
        /// PATH is changed for the whole process, so child processes started later see the Opener
        /// folder first. GetFullPath resolves the ".." so the entry is absolute.
        /// </summary>
        static ExportTests()
        {
            // As the player's start: the opener stand-in first on PATH.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "..", "stubs", "Opener"))
                                                       + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public ExportTests()
        {
            if (Directory.Exists(Out)) Directory.Delete(Out, true);
            Directory.CreateDirectory(Out);
            // File.Delete does not throw when opened.txt is absent.
            File.Delete(Opened);
            StandaloneFileBrowser.Answers.Clear();
        }

        private static GameObject Find(string path) => Commands.Find(path, false);
        private static void Call(string path, string method) => new Commands().Call(Find(path), method, new System.Collections.Generic.List<string>());
        private static void Set(string path, string value) => Commands.Set(Find(path), value);
        /// <summary>
        /// Returns the alert text only while the Alert object is active in the hierarchy, and null
        /// otherwise. The ?. also covers a missing Alert object.
        /// </summary>
        private static string Alert() => Find("Alert")?.activeInHierarchy == true ? Find("Alert/Text").GetComponent<Text>().text : null;
        private static void CloseAlert()
        {
            Call("Alert", "OnFirstButtonClick");
            Headless.Frames(1);
        }

        private static PublishPanel Panel => SceneKit.Find<PublishPanel>(Find("Canvas").transform);
        private static FullScreenProgressbarController Progress => SceneKit.Find<FullScreenProgressbarController>(Find("Canvas").transform);
        /// <summary>
        /// The progress controller counts as busy while its Overlay child is active.
        /// </summary>
        private static bool Busy => Progress.transform.Find("Overlay").gameObject.activeSelf;

        private static void Open(float length)
        {
            // PresentationLength sets the length of the exported video; 1 yields a file of about
            // one second.
            SlideEditorTests.OpenNew().PresentationLength = length;
        }

        /// <summary>The wizard's first window, filled in as a user would.</summary>
        private static void FirstWindow(string name, bool meta = true)
        {
            // Fills the settings window: file name, output folder chosen by queuing Out for the
            // folder dialog, and metadata on or off. It then moves to the resolution window.
            Call("Canvas/Export/PublishButton", "click");
            Headless.Frames(1);
            Set(Settings + "/QualityPanel/FileName", name);
            StandaloneFileBrowser.Answers.Enqueue(Out);
            Call(Settings, "OnSelectFolder");
            Set(Settings + "/MetadataTab", "true");
            Set(Settings + "/MetadataPanel/EnableMetadata", meta.ToString());
            Call(Settings + "/Next", "click");
            Headless.Frames(1);
        }

        private static string Export(string name, bool meta)
        {
            FirstWindow(name, meta);
            // Chooses a custom 320×180 size. It then waits up to 60 on Headless.Until for the
            // result panel and returns the video path that panel shows.
            Set(Resolution + "/Presets", "Custom");
            Set(Resolution + "/Width", "320");
            Set(Resolution + "/Height", "180");
            Call(Resolution + "/Next", "click");
            Headless.Until(() => Panel.gameObject.activeSelf, 60);
            return Panel.PresentationVideoPath;
        }

        private static string Probe(string file)
        {
            // Prints one key=value line per field with no section wrappers (nw=1): codec_type,
            // width, height, duration and the title tag.
            var process = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries stream=codec_type,width,height:format=duration:format_tags=title -of default=nw=1 \"" + file + "\"")
                { RedirectStandardOutput = true });
            // Standard output is read to the end before WaitForExit; waiting first could block if
            // ffprobe fills the pipe.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        [Fact]
        public void WizardStores1080pChosenFromPresets()
        {
            Open(1);
            FirstWindow("wizard");
            // Choosing the preset fills Width with 1920, and Next stores 1920×1080 and the file
            // name in the settings.
            Set(Resolution + "/Presets", "1080p HD");
            Assert.Equal("1920", Find(Resolution + "/Width").GetComponent<InputField>().text);
            Call(Resolution + "/Next", "click");
            var data = (IPublishResolutionSettings) PublishSettingsStorage.Singleton.Data;
            Assert.Equal((1920, 1080), (data.Width, data.Height));
            Assert.Equal("wizard", PublishSettingsStorage.Singleton.Data.FileName);
            Headless.Frames(2);
            // Next also starts an export, so it is cancelled, and the test waits until the overlay
            // is gone before ending.
            Progress.OnCancel();
            Headless.Until(() => !Busy);
        }

        [Fact]
        public void WizardRefusesBadInputAndEndsOnCloseOrEsc()
        {
            Open(1);
            Call("Canvas/Export/PublishButton", "click");
            Headless.Frames(1);
            var fileName = Settings + "/QualityPanel/FileName";
            // Each bad file name must raise its own alert.
            foreach (var (value, alert) in new[] { (" ", "Field with filename cannot be empty"), ("a/b", "invalid characters in a filename") })
            {
                // Setting "good" first lets the check see that a rejected value reverts the field
                // to the last accepted one.
                Set(fileName, "good");
                Set(fileName, value);
                Assert.Equal(alert, Alert());
                Assert.Equal("good", Find(fileName).GetComponent<InputField>().text);
                CloseAlert();
            }
            // No folder is queued, so the dialog returns nothing and an alert follows.
            Call(Settings, "OnSelectFolder");
            Assert.Equal("There are no selected folders", Alert());
            CloseAlert();

            // An existing file asks before it is overwritten.
            StandaloneFileBrowser.Answers.Enqueue(Out);
            Call(Settings, "OnSelectFolder");
            // The empty file is created after the folder is chosen, so Next meets an existing
            // good.mp4. The resolution window opens only once that alert is closed.
            File.WriteAllText(Path.Combine(Out, "good.mp4"), "");
            Call(Settings + "/Next", "click");
            Assert.StartsWith("Video file already exsists", Alert());
            Assert.False(Find(Resolution).activeInHierarchy);
            CloseAlert();
            Assert.True(Find(Resolution).activeInHierarchy);

            // Without agency the sides are clamped to 1920 and 4k is not offered.
            Assert.DoesNotContain("4k Ultra HD", Find(Resolution + "/Presets").GetComponent<Dropdown>().options.Select(o => o.text));
            // 5000 is clamped to 1920.
            Set(Resolution + "/Width", "5000");
            Assert.Equal("1920", Find(Resolution + "/Width").GetComponent<InputField>().text);

            // Escape closes both the wizard and the resolution view. Reopening and pressing Close
            // then ends the wizard without leaving the overlay busy.
            Input.PressKey("Escape");
            Headless.Frames(2);
            Assert.False(Find("Canvas/Export/PublishWizard").activeSelf);
            Assert.False(Find(Resolution).activeSelf);
            Call("Canvas/Export/PublishButton", "click");
            Headless.Frames(1);
            Call(Settings + "/Close", "click");
            Headless.Frames(2);
            Assert.False(Find(Settings).activeSelf);
            Assert.False(Busy);
        }

        [Fact]
        public void ExportWritesTheSizeLengthAudioAndTitleOnlyWhenMetaIsOn()
        {
            Open(1);
            // The first export has metadata on and must yield Out/withMeta.mp4 at 320×180, with an
            // audio stream and the title tag.
            var path = Export("withMeta", true);
            Assert.Equal(Path.Combine(Out, "withMeta.mp4"), path);
            var probe = Probe(path);
            Assert.Contains("width=320\nheight=180", probe);
            Assert.Contains("codec_type=audio", probe);
            Assert.Contains("TAG:title=EditorProject", probe);
            // Substring(9) skips the nine characters of "duration=". The invariant culture parses
            // ffprobe's dot decimal, and a length of 1 must give between 0.9 and 1.2.
            var duration = float.Parse(probe.Split('\n').First(l => l.StartsWith("duration=")).Substring(9), CultureInfo.InvariantCulture);
            Assert.InRange(duration, 0.9f, 1.2f);
            // Afterwards the temp frames folder and final_audio.mp3 are gone, and the slides are
            // back at scale 1.
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "frames")));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "final_audio.mp3")));
            Assert.Equal(1, SlidesManagerScale());

            // Hiding the result panel makes Export's wait watch for the second run. Otherwise the
            // panel left active by the first run would end the wait at once.
            Panel.gameObject.SetActive(false);
            Assert.DoesNotContain("TAG:title", Probe(Export("noMeta", false)));
        }

        private static float SlidesManagerScale() => Find("Canvas/SlideArea/Slides").transform.localScale.x;

        [Fact]
        public void CancelInFramesStageRunsTheCancelCallbackAndWritesNothing()
        {
            // A three-second export is cancelled once the status reads "2/3". The cancel callback
            // must run while the success and failure callbacks do not, and nothing may be left in
            // Out or the temp frames folder.
            Open(3);
            var settings = (PublishSettingsData) ((PublishSettingsData) PublishSettingsStorage.Singleton.Data).Clone();
            (settings.DestPath, settings.FileName, settings.Width, settings.Height) = (Out, "cancelled", 320, 180);
            bool cancelled = false, done = false;
            // Success and failure both set done, so one flag shows that neither ran.
            SceneKit.Find<VideoCreator>(Find("Canvas").transform).CreateVideo(settings, _ => done = true, _ => done = true, () => cancelled = true);
            Headless.Until(() => Find("Canvas/ProgressBar/Overlay/Status")?.GetComponent<Text>().text.StartsWith("2/3") == true);
            Headless.Frames(3);
            Call("Canvas/ProgressBar/Overlay/Cancel", "click");
            Headless.Until(() => !Busy);
            Headless.Frames(5);
            Assert.True(cancelled);
            Assert.False(done);
            Assert.Empty(Directory.GetFiles(Out));
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "frames")));
            Assert.Equal(1, SlidesManagerScale());
        }

        [Fact]
        public void ExportWithAnUnknownTransitionEndsAndDestroysItsRenderTexture()
        {
            // Adds a second slide and installs each slide at 0.5. The second gets the transition
            // name "Gone", which no shown animation has, and the export must still finish with the
            // path.
            Open(1);
            var manager = TelneMex.UI.Slides.SlidesManager.Instance;
            Call("Canvas/SlideList", "AddSlideWithTemplate");
            var ids = manager.Collection.OrderedData.Select(data => data.Id).ToArray();
            manager.Collection.Install(ids[0], 0.5f);
            manager.Collection.Install(ids[1], 0.5f);
            manager.Collection.InstalledData[1].TransitionAnimationName = "Gone";
            var settings = (PublishSettingsData) ((PublishSettingsData) PublishSettingsStorage.Singleton.Data).Clone();
            (settings.DestPath, settings.FileName, settings.Width, settings.Height) = (Out, "unknown", 320, 180);
            var camera = Find("Canvas/RenderCamera").GetComponent<Camera>();
            string result = null;
            SceneKit.Find<VideoCreator>(Find("Canvas").transform).CreateVideo(settings, path => result = path, message => result = message, () => result = "cancelled");
            // The camera's render texture is captured once it is 320 wide. Unity's == reports a
            // destroyed object as null, so comparing it to null shows it was destroyed after the
            // export.
            Headless.Until(() => camera.targetTexture.width == 320);
            var texture = camera.targetTexture;
            Headless.Until(() => result != null, 60);
            Headless.Frames(1);
            Assert.Equal(Path.Combine(Out, "unknown.mp4"), result);
            Assert.True(texture == null);
        }

        [Fact]
        public void CancelWhileFramesArePreparedStopsTheFrames()
        {
            // A 60-second export is cancelled during the "2/3" stage. Console output is captured
            // across the cancel and ten further frames, and must contain neither "Exception" nor
            // "Error".
            Open(60);
            FirstWindow("cancelled");
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                Call(Resolution + "/Next", "click");
                Headless.Until(() => Progress.transform.Find("Overlay/Status").GetComponent<Text>().text.StartsWith("2/3"), 60);
                Headless.Frames(5);
                Progress.OnCancel();
                Headless.Until(() => !Busy);
                Headless.Frames(10);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.DoesNotContain("Exception", log.ToString());
            Assert.DoesNotContain("Error", log.ToString());
        }

        [Fact]
        public void StopDuringFfmpegGivesNoResultAndTheNextExportSucceeds()
        {
            Open(1);
            // A sound track that never delivers keeps ffmpeg running until it is stopped.
            var fifo = Path.Combine(Out, "never.mp3");
            // mkfifo creates a named pipe, which is then given to ffmpeg as the audio track.
            Process.Start("mkfifo", "\"" + fifo + "\"").WaitForExit();
            var frames = Directory.CreateDirectory(Path.Combine(Out, "frames")).FullName;
            // One JPEG named to match frame%06d.jpg (frame000000.jpg) is enough for ffmpeg to
            // start.
            File.WriteAllBytes(Path.Combine(frames, "frame000000.jpg"), new Texture2D(32, 32).EncodeToJPG());
            var exporter = PublishSettingsStorage.Singleton.Data.Exporter;
            var model = new VideoSettingsModel
            {
                PathToFrames = frames, FrameFileFormat = "frame%06d.jpg", PathToAudioTrack = fifo, DestinationFolder = Out,
                OutputFileName = "stopped", PresentationLength = 1, TargetFps = 25, VideoQuality = 23
            };
            string result = null;
            var running = true;
            SceneKit.Find<VideoCreator>(Find("Canvas").transform).StartCoroutine(Run());
            // Wraps ExportVideo so that running turns false only once the exporter's coroutine has
            // ended.
            System.Collections.IEnumerator Run()
            {
                yield return exporter.ExportVideo(model, path => result = path, message => result = message);
                running = false;
            }
            Headless.Frames(3);
            // After a stop request neither callback may run, so result stays null. A normal export
            // afterwards must still produce next.mp4.
            exporter.RequestStopExport();
            Headless.Until(() => !running);
            Assert.Null(result);

            Assert.Equal(Path.Combine(Out, "next.mp4"), Export("next", true));
        }

        [Fact]
        public void ExportTakesAFractionalLengthUnderACommaDecimalLocale()
        {
            Open(1);
            var frames = Directory.CreateDirectory(Path.Combine(Out, "frames")).FullName;
            File.WriteAllBytes(Path.Combine(frames, "frame000000.jpg"), new Texture2D(32, 32).EncodeToJPG());
            var model = new VideoSettingsModel
            {
                PathToFrames = frames, FrameFileFormat = "frame%06d.jpg", DestinationFolder = Out,
                OutputFileName = "comma", PresentationLength = 0.5f, TargetFps = 25, VideoQuality = 23
            };
            string result = null;
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes 0.5 as "0,5", so the whole export runs under it to catch
            // culture-dependent number formatting. The old culture is restored in finally.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                SceneKit.Find<VideoCreator>(Find("Canvas").transform)
                    .StartCoroutine(PublishSettingsStorage.Singleton.Data.Exporter.ExportVideo(model, path => result = path, message => result = message));
                Headless.Until(() => result != null);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(Path.Combine(Out, "comma.mp4"), result);
        }

        [Fact]
        public void OpenVideoAndShowInFolderHandThePathToTheDesktopOpener()
        {
            Open(1);
            var path = Path.Combine(Out, "shown.mp4");
            // The panel is shown with a path set directly, without exporting. Both buttons hand a
            // path to the opener, which leads to two lines in opened.txt.
            Panel.PresentationVideoPath = path;
            Panel.gameObject.SetActive(true);
            Call("Canvas/Export/PublishPanel/OpenVideo", "click");
            Call("Canvas/Export/PublishPanel/ShowInFolder", "click");
            Headless.Until(() => File.Exists(Opened) && File.ReadAllLines(Opened).Length == 2);
            // The lines may arrive in either order. Sorting by length puts the file path before
            // its shorter folder, Out.
            Assert.Equal(new[] { path, Out }, File.ReadAllLines(Opened).OrderByDescending(l => l.Length));
        }
    }
}
