using System.IO;
using System.Linq;
using TelneMex.Models.Video;
using TelneMex.Models.VideoTrack;
using TelneMex.Core.Data;
using TelneMex.Player;
using TelneMex.Presentations;
using TelneMex.UI.Alerts;
using SFB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TelneMex.Tests
{
    public class VideoTests
    {
        private const string Clip = "-f lavfi -i testsrc=size=160x120:rate=10:duration=2 -f lavfi -i sine=duration=2 -c:v libx264 -pix_fmt yuv420p -shortest";

        private static T Get<T>(string path) => Commands.Find(path, false).GetComponent<T>();

        private static void Click(string path, string answer = null)
        {
            if (answer != null) StandaloneFileBrowser.Answers.Enqueue(answer);
            Get<Button>(path).onClick.Invoke();
        }

        private static string VideoFolder(Presentation presentation) => Path.Combine(PresentationManager.GetPresentationRootPath(presentation.Id), "VideoContainer");

        private static void CloseAlert() => Engine.RootObjects.Last(go => go.name == "Alert").GetComponent<AlertWindow>().OnFirstButtonClick();

        [Fact]
        public void DebugImportWritesMainMaskAndAudioOfAMovWithTimecodeIntoTheChosenFolder()
        {
            Media.NewPresentation();
            Headless.Load("VideoDebug");
            var mov = Media.Make("alpha.mov", "-f lavfi -i testsrc=size=64x48:rate=10:duration=1 -f lavfi -i sine=duration=1 -c:v qtrle -pix_fmt argb -c:a pcm_s16le -timecode 00:00:00:00 -shortest");
            var import = Get<Button>("VideoDebug/ImportVideoTest/Import");

            Click("VideoDebug/ImportVideoTest/SelectVideo", mov);
            Assert.False(import.interactable);
            Click("VideoDebug/ImportVideoTest/SelectDestination", Path.Combine(Media.Folder, "debug-import"));
            Assert.True(import.interactable);
            import.onClick.Invoke();
            Assert.True(Commands.Find("VideoDebug/Progressbar/Overlay", false).activeSelf);
            var result = Get<Text>("VideoDebug/ImportVideoTest/Result");
            Headless.Until(() => result.text != "");

            var paths = result.text.Split('\n').Where(line => line != "").Select(line => line.Substring(line.IndexOf(": ") + 2)).ToArray();
            Assert.Equal(3, paths.Length);
            Assert.All(paths, path => Assert.True(File.Exists(path), result.text));
            Assert.All(paths, path => Assert.StartsWith(Path.Combine(Media.Folder, "debug-import"), path));
            Assert.False(Commands.Find("VideoDebug/Progressbar/Overlay", false).activeSelf);
        }

        [Fact]
        public void StorageImportPutsTheBriefAndAnUndoableTrack()
        {
            var presentation = Media.NewPresentation();
            Headless.Load("VideoDebug");
            Click("VideoDebug/VideoStorageTest/Import", Media.Make("clip.mp4", Clip));
            Headless.Until(() => Media.Alert() != null);

            var guid = presentation.Container.Query<VideoBrief>().Single();
            Assert.Equal("Video was imported. Guid = " + guid, Media.Alert());
            var brief = presentation.Container.Get<VideoBrief>(guid);
            Assert.Equal(("clip", 160, 120, null), (brief.Name, brief.Width, brief.Height, brief.MaskId));
            Assert.InRange(brief.Duration, 1.9f, 2.1f);
            Assert.True(File.Exists(Path.Combine(VideoFolder(presentation), brief.VideoId + ".mp4")));
            Assert.True(File.Exists(Path.Combine(VideoFolder(presentation), brief.AudioTrackId + ".ogg")));
            Assert.False(Commands.Find("VideoDebug/Progressbar/Overlay", false).activeSelf);

            Headless.Frames(2);
            var trackId = presentation.Container.Query<VideoTrackModel>().Single();
            Assert.Equal(guid, presentation.Container.Get<VideoTrackModel>(trackId).VideoIdentifier);
            UndoController.Singleton.Undo();
            Assert.Empty(presentation.Container.Query<VideoTrackModel>());
            UndoController.Singleton.Redo();
            Assert.Equal(trackId, presentation.Container.Query<VideoTrackModel>().Single());
        }

        [Fact]
        public void ImportOfAnAudioOnlyOrNonMediaFileAlertsAndHidesTheOverlay()
        {
            var presentation = Media.NewPresentation();
            Headless.Load("VideoDebug");
            var text = Path.Combine(Media.Folder, "text.mp4");
            File.WriteAllText(text, "no video here");
            foreach (var file in new[] { Media.Make("tone.mp3", "-f lavfi -i sine=duration=1"), text })
            {
                Click("VideoDebug/VideoStorageTest/Import", file);
                Headless.Until(() => Media.Alert() != null);

                Assert.Equal("Failed to import file as video", Media.Alert());
                Assert.False(Commands.Find("VideoDebug/Progressbar/Overlay", false).activeSelf);
                Assert.Empty(presentation.Container.Query<VideoBrief>());
                CloseAlert();
                Headless.Frames(1);
            }
        }
    }
}
