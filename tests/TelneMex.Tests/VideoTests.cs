using System;
using System.IO;
using System.Linq;
using TelneMex.Video;
using TelneMex.ViewModels;
using TelneMex.Views.Video;
using TelneMex.Views.VideoTrack;
using TelneMex.Models.Video;
using TelneMex.Models.VideoTrack;
using TelneMex.Core.Data;
using TelneMex.Player;
using TelneMex.Presentations;
using TelneMex.UI.Alerts;
using SFB;
using UniRx;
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
    
        private static (Presentation, VideoTrackModel) ImportInEditor(string name, string arguments = Clip)
        {
            var presentation = SlideEditorTests.OpenNew();
            Commands.Find("Canvas/Video/VideoManager", false).GetComponent<VideoManager>().ImportVideo(new Uri(Media.Make(name, arguments)));
            Headless.Until(() => presentation.Container.Query<VideoTrackModel>().Any());
            return (presentation, presentation.Container.Get<VideoTrackModel>(presentation.Container.Query<VideoTrackModel>().Single()));
        }

        [Fact]
        public void LocalImportAddsTheVideoAndAnUndoableTrackThatLengthensThePresentation()
        {
            var presentation = SlideEditorTests.OpenNew();
            presentation.PresentationLength = 1;
            var clip = Media.Make("local.mp4", Clip);
            Media.Call("Canvas/Video/AddVideo", "click");
            Click("Canvas/Video/AddVideoPanel/Local", clip);
            Assert.False(Commands.Find("Canvas/Video/AddVideoPanel", false).activeSelf);
            Assert.Equal("Video importing", Get<Text>("Canvas/ProgressBar/Overlay/Title").text);
            Assert.True(Commands.Find("Canvas/ProgressBar/Overlay", false).activeSelf);
            Headless.Until(() => presentation.Container.Query<VideoTrackModel>().Any());

            Assert.Equal(Media.Folder, PlayerPrefs.GetString("VideoImportPath"));
            Assert.False(Commands.Find("Canvas/ProgressBar/Overlay", false).activeSelf);
            var guid = presentation.Container.Query<VideoBrief>().Single();
            var brief = presentation.Container.Get<VideoBrief>(guid);
            Assert.Equal(new[] { brief.VideoId + ".mp4", brief.AudioTrackId + ".ogg" }.OrderBy(n => n),
                Directory.GetFiles(VideoFolder(presentation)).Select(Path.GetFileName).OrderBy(n => n));
            var track = presentation.Container.Get<VideoTrackModel>(presentation.Container.Query<VideoTrackModel>().Single());
            Assert.Equal((guid, "local"), (track.VideoIdentifier, track.ObjectName));
            Assert.Equal(brief.Duration, presentation.PresentationLength);
            UndoController.Singleton.Undo();
            Assert.Empty(presentation.Container.Query<VideoTrackModel>());
            Assert.Equal(1f, presentation.PresentationLength);
            UndoController.Singleton.Redo();
            Assert.Single(presentation.Container.Query<VideoTrackModel>());
            Assert.Equal(brief.Duration, presentation.PresentationLength);
        }

        [Fact]
        public void VideoRowUndoesLoudnessBehindAndRemoval()
        {
            var (presentation, track) = ImportInEditor("row.mp4");
            var content = Commands.Find("Canvas/Video/VideoTracks/Scroll/Content", false).transform;
            var cell = content.GetComponentsInChildren<VideoTrackViewCell>().Single();
            Assert.Equal("row", cell.transform.Find("Name").GetComponent<Text>().text);

            var slider = cell.transform.Find("Loudness").GetComponent<Slider>();
            Media.Call(slider.gameObject, "begindrag");
            slider.value = 0.4f;
            Media.Call(slider.gameObject, "enddrag");
            Assert.Equal(0.4f, track.Loudness);
            UndoController.Singleton.Undo();
            Assert.Equal((1f, 1f), (track.Loudness, slider.value));

            var behind = cell.transform.Find("Behind").gameObject;
            Media.Call(behind, "pointerdown");
            Headless.Frames(1);
            Media.Call(behind, "pointerup");
            Media.Call(behind, "pointerclick");
            Assert.True(track.IsBehind);
            UndoController.Singleton.Undo();
            Assert.Equal((false, false), (track.IsBehind, behind.GetComponent<Toggle>().isOn));

            Media.Call(cell.transform.Find("Remove").gameObject, "click");
            Assert.Empty(presentation.Container.Query<VideoTrackModel>());
            Assert.Empty(content.GetComponentsInChildren<VideoTrackViewCell>());
            UndoController.Singleton.Undo();
            Assert.Equal(track.UniqueIdentifier, ((VideoTrackModel)content.GetComponentsInChildren<VideoTrackViewCell>().Single().ReactiveTrack.Value).UniqueIdentifier);
        }

        [Fact]
        public void SaveAfterRemovingTheTrackDeletesTheVideoFiles()
        {
            var (presentation, track) = ImportInEditor("purge.mp4");
            Assert.Equal(2, Directory.GetFiles(VideoFolder(presentation)).Length);
            Media.Call(Commands.Find("Canvas/Video/VideoTracks/Scroll/Content", false).GetComponentInChildren<VideoTrackViewCell>().transform.Find("Remove").gameObject, "click");
            Media.Call("Canvas/SaveButton", "click");

            Assert.Empty(Directory.GetFiles(VideoFolder(presentation)));
            Assert.Empty(presentation.Container.Query<VideoBrief>());
        }

        [Fact]
        public void VideoLayerGivesTheExportTheSoundOfEachVideoTrack()
        {
            var (presentation, track) = ImportInEditor("sound.mp4");
            Get<VideoManager>("Canvas/Video/VideoManager").ImportVideo(new Uri(Media.Make("silent.mp4", "-f lavfi -i testsrc=size=64x48:rate=10:duration=1 -c:v libx264")));
            Headless.Until(() => presentation.Container.Query<VideoTrackModel>().Count() == 2);

            var view = PreviewPlayerProxy.Mediator.PlayableComponents.OfType<VideoTrackPlayerView>().Single();
            var audio = view.GetAudio().Single();
            Assert.Same(track, audio.Value);
            Assert.Equal(Path.Combine(VideoFolder(presentation), presentation.Container.Get<VideoBrief>(track.VideoIdentifier).AudioTrackId + ".ogg"), audio.Key);
            Assert.True(File.Exists(audio.Key));
            view.Hide();
            Assert.False(view.IsVisible());
            Assert.Contains(view, PreviewPlayerProxy.Mediator.PlayableComponents);
            var prepared = false;
            view.Prepare(1).Subscribe(_ => prepared = true);
            Assert.True(prepared);
        }
    }
}
