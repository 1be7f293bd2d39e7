/*
 * Exercises the audio features end to end with real media: the ffmpeg command-line tool writes
 * test files into a folder under the per-process data folder, and the tests then import, load,
 * draw as a waveform, place as tracks, record from the microphone and mix them. The Media helpers
 * wrap launching programs, reading durations with ffprobe, finding scene objects by path and
 * sending typed UI calls. Each test resets the engine first, either through Headless.Reset or by
 * opening a new editor presentation. Asynchronous results are awaited with Headless.Until, which
 * steps frames while wall-clock time passes for worker threads and external programs, and throws
 * once its timeout runs out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using TelneMex.Audio;
using TelneMex.Core.Data;
using TelneMex.Models.Audio;
using TelneMex.Models.AudioTrack;
using TelneMex.Models.Track;
using TelneMex.Presentations;
using Svelto.Tasks;
using UnityEngine;
using Xunit;

namespace TelneMex.Tests
{
    /// <summary>Media the tests make with ffmpeg, and what they read back.</summary>
    internal static class Media
    {
        /// <summary>
        /// Sits inside Headless.DataFolder, which carries a new GUID per test process, so files
        /// from other runs cannot collide with these.
        /// </summary>
        public static readonly string Folder = Path.Combine(Headless.DataFolder, "media");

        /// <summary>Runs ffmpeg with the arguments (output last) and returns the output's path.</summary>
        public static string Make(string name, string arguments)
        {
            // CreateDirectory returns quietly when the folder already exists, so calling it on
            // every make is harmless.
            Directory.CreateDirectory(Folder);
            var path = Path.Combine(Folder, name);
            // -v error limits ffmpeg's log to errors and -y overwrites an existing file, so a
            // reused name is regenerated; the path is quoted so a temp folder containing spaces
            // still works.
            Run("ffmpeg", $"-v error -y {arguments} \"{path}\"");
            return path;
        }

        public static string Run(string program, string arguments)
        {
            // UseShellExecute must be false for the streams to be redirected; standard output is
            // captured so ffprobe's answer can be returned.
            var info = new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false };
            using var process = Process.Start(info);
            // Output is read to the end before WaitForExit, so a child that fills the pipe buffer
            // cannot block while the test waits for it to exit.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        /// <summary>
        /// ffprobe prints only the container duration in seconds as a bare value (csv=p=0 drops the
        /// key), for example 3.000000; the invariant culture keeps the dot parsing correctly while
        /// MixIsWrittenInACommaDecimalCulture has switched the current culture to de-DE.
        /// </summary>
        public static float Duration(string path) =>
            float.Parse(Run("ffprobe", $"-v error -show_entries format=duration -of csv=p=0 \"{path}\"").Trim(), CultureInfo.InvariantCulture);

        /// <summary>The text of the alert on screen, or null.</summary>
        public static string Alert() =>
            Engine.RootObjects.Where(go => go.name == "Alert").Select(go => go.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text).LastOrDefault();

        /// <summary>A fresh current presentation, as the dashboard opens one.</summary>
        public static Presentation NewPresentation()
        {
            // A fresh GUID as id gives each presentation its own root folder, so files from
            // earlier tests do not show up in a later test's library.
            var presentation = new Presentation(Guid.NewGuid().ToString());
            Presentation.SetCurrentPresentation(presentation);
            return presentation;
        }

        /// <summary>
        /// Folder where an imported sound is expected as &lt;AudioIdentifier&gt;.ogg; tests check
        /// it for that file, or for emptiness after a failed import.
        /// </summary>
        public static string Library(Presentation presentation) => Path.Combine(PresentationManager.GetPresentationRootPath(presentation.Id), "AudioLibrary");

        public static GameObject Find(string path) => Player.Commands.Find(path, false);

        /// <summary>A typed "call PATH METHOD": a handler, "click" or a pointer event.</summary>
        public static void Call(string path, string method) => new Player.Commands().Call(Find(path), method, new List<string>());

        /// <summary>
        /// Overload for an object already in hand, such as a slider found through a cell, so no
        /// path lookup is needed; the empty argument list suits the argumentless methods and events
        /// sent here.
        /// </summary>
        public static void Call(GameObject go, string method) => new Player.Commands().Call(go, method, new List<string>());

        /// <summary>Runs frames while real time passes (the microphone's clock).</summary>
        public static void RealTime(double seconds)
        {
            // Measured against UTC wall time rather than frames because the microphone advances
            // with real time; Until's default 20 s timeout caps the wait.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            Headless.Until(() => DateTime.UtcNow >= end);
        }
    }

    public class AudioTests
    {
        /// <summary>
        /// The callback sets either the description or the error, and the wait ends on whichever
        /// arrives first; asserting a null error makes a failed import fail the test with its
        /// exception instead of returning null.
        /// </summary>
        private static AudioFileDescription Import(string path)
        {
            AudioFileDescription result = null;
            Exception error = null;
            Presentation.Current.AudioManager.Import(new Uri(path), (description, e) => { result = description; error = e; });
            Headless.Until(() => result != null || error != null);
            Assert.Null(error);
            return result;
        }

        [Fact]
        public void ImportOfANonAudioFileAlertsWithFfmpegsMessageAndAddsNothing()
        {
            Headless.Reset();
            var presentation = Media.NewPresentation();
            var path = Path.Combine(Media.Folder, "not-audio.wav");
            Directory.CreateDirectory(Media.Folder);
            // A .wav name over plain text content, so the import reaches ffmpeg and the alert is
            // expected to carry its "Invalid data found" message.
            File.WriteAllText(path, "just text");

            // AudioTrackHelper.DidImportAudio is the callback here, so the alert and any track
            // come from it rather than from the test.
            presentation.AudioManager.Import(new Uri(path), AudioTrackHelper.DidImportAudio);
            Headless.Until(() => Media.Alert() != null);

            Assert.Contains("Invalid data found", Media.Alert());
            // Directory.GetFiles throws when the folder is missing, so this also requires the
            // library folder to exist while holding no file.
            Assert.Empty(Directory.GetFiles(Media.Library(presentation)));
            Assert.Empty(presentation.Container.Query<AudioFileDescription>());
            Assert.Equal(0, presentation.AudioTracks.Count);
        }

        [Fact]
        public void ClipLoadsFromTheLibraryOncePerMode()
        {
            Headless.Reset();
            Media.NewPresentation();
            // A 1.5 s two-channel Vorbis tone, so the clip's name, channel count and length can
            // each be checked against known values.
            var description = Import(Media.Make("load.ogg", "-f lavfi -i sine=frequency=330:duration=1.5 -ac 2 -c:a libvorbis"));

            var items = new List<AudioItem>();
            CommonAudioManager.LoadNonStraem(description, items.Add);
            // Waiting for the first load to finish before the second request means the second one
            // is answered with the same clip, while LoadStream must produce a separate clip.
            Headless.Until(() => items.Count == 1);
            CommonAudioManager.LoadNonStraem(description, items.Add);
            CommonAudioManager.LoadStream(description, items.Add);
            Headless.Until(() => items.Count == 3);

            // The clip takes the file name without its extension: load.ogg gives "load".
            Assert.Equal("load", items[0].Clip.name);
            Assert.Equal(2, items[0].Clip.channels);
            Assert.InRange(items[0].Clip.length, 1.4f, 1.6f);
            Assert.Same(items[0].Clip, items[1].Clip);
            Assert.NotSame(items[0].Clip, items[2].Clip);
        }

        [Fact]
        public void FailedLoadCallsBackOnTheMainThreadAndTheNextRequestLoadsAgain()
        {
            Headless.Reset();
            var presentation = Media.NewPresentation();
            var description = Import(Media.Make("retry.ogg", "-f lavfi -i sine=duration=1 -c:a libvorbis"));
            var stored = presentation.AudioManager.GetPath(description);
            // Moving the stored file away makes the first load fail; it is moved back before the
            // second request, which must read the disk again rather than repeat the failure.
            File.Move(stored, stored + ".away");

            var calls = new List<(bool main, AudioClip clip)>();
            // Records whether each callback ran on the main thread along with its clip; the failed
            // load is expected to report (true, null).
            CommonAudioManager.LoadNonStraem(description, item => calls.Add((Engine.IsMainThread, item.Clip)));
            Headless.Until(() => calls.Count == 1);
            File.Move(stored + ".away", stored);
            CommonAudioManager.LoadNonStraem(description, item => calls.Add((Engine.IsMainThread, item.Clip)));
            Headless.Until(() => calls.Count == 2);

            Assert.Equal((true, null), calls[0]);
            Assert.Equal("retry", calls[1].clip.name);
        }

        [Fact]
        public void WaveformShowsBarsWhereAStereoClipIsLoud()
        {
            Headless.Reset();
            Media.NewPresentation();
            // aevalsrc expression with commas escaped for ffmpeg's filter parser: a 440 Hz sine of
            // amplitude 0.9 between 1.0 s and 1.4 s and silence elsewhere; it is given twice,
            // split by |, for two channels of 2 s at 44100 Hz, 88200 frames each.
            const string loud = "if(between(t\\,1.0\\,1.4)\\,0.9*sin(2*PI*440*t)\\,0)";
            var description = Import(Media.Make("wave.ogg", $"-f lavfi -i \"aevalsrc={loud}|{loud}:s=44100:d=2\" -c:a libvorbis"));

            // 2 s over 100 columns is 20 ms per column, so the loud 1.0 to 1.4 s span lands near
            // columns 50 to 70.
            var graph = new AudioGraphGenerator(100, description.UniqueIdentifier, StandardSchedulers.coroutineScheduler);
            // Counts green pixels in rows 0 to 15 of one column; a silent column still shows
            // exactly one, the baseline.
            int Green(int x) => Enumerable.Range(0, 16).Count(y => graph.AudioTexture.GetPixel(x, y) == Color.green);
            // Column 99 is the last, so a green pixel there means drawing has reached the full
            // width.
            Headless.Until(() => Green(99) > 0);

            // Only columns 52 to 68 must be full bars and only 0 to 47 and 72 to 99 must be
            // baseline; the edge columns between are left unchecked.
            Assert.All(Enumerable.Range(52, 17), x => Assert.Equal(15, Green(x)));
            Assert.All(Enumerable.Range(0, 48).Concat(Enumerable.Range(72, 28)), x => Assert.Equal(1, Green(x)));

            // 88200 frames over 1000 columns: no column past the width wraps into the next row.
            var wide = new AudioGraphGenerator(1000, description.UniqueIdentifier, StandardSchedulers.coroutineScheduler);
            // Column 990 falls at about 1.98 s, in silence, so its baseline pixel at row 7 shows
            // drawing got that far; a column past the width would land at the start of the next
            // row, which (0, 8) checks stays black.
            Headless.Until(() => wide.AudioTexture.GetPixel(990, 7) == Color.green);
            Assert.Equal(Color.black, wide.AudioTexture.GetPixel(0, 8));
        }

        [Fact]
        public void ImportedFileBecomesAnUndoableTrackThatLengthensThePresentation()
        {
            var presentation = SlideEditorTests.OpenNew();
            // A length of 1 s is set so the 2 s import has to lengthen the presentation.
            presentation.PresentationLength = 1;
            presentation.AudioManager.Import(new Uri(Media.Make("import.wav", "-f lavfi -i sine=frequency=550:duration=2")), AudioTrackHelper.DidImportAudio);
            Headless.Until(() => presentation.AudioTracks.Count == 1);

            var track = presentation.AudioTracks[0];
            Assert.Equal("import", presentation.Container.Get<AudioFileDescription>(track.AudioIdentifier).Name);
            // The library holds an .ogg under the track's identifier even though the source was a
            // .wav.
            Assert.True(File.Exists(Path.Combine(Media.Library(presentation), track.AudioIdentifier + ".ogg")));
            Assert.Equal((0f, "import"), (track.Offset, track.ObjectName));
            Assert.InRange(track.Duration, 1.9f, 2.1f);
            Assert.Equal(track.Duration, presentation.PresentationLength);
            // A single undo removes the track and restores the 1 s length together, and redo
            // brings back both.
            UndoController.Singleton.Undo();
            Assert.Equal((0, 1f), (presentation.AudioTracks.Count, presentation.PresentationLength));
            UndoController.Singleton.Redo();
            Assert.Equal((1, track.Duration), (presentation.AudioTracks.Count, presentation.PresentationLength));
        }

        [Fact]
        public void TrackRowFollowsItsTrackAndUndoesLoudnessAndRemoval()
        {
            var presentation = SlideEditorTests.OpenNew();
            presentation.AudioManager.Import(new Uri(Media.Make("row.wav", "-f lavfi -i sine=frequency=660:duration=1")), AudioTrackHelper.DidImportAudio);
            Headless.Until(() => presentation.AudioTracks.Count == 1);
            var track = presentation.AudioTracks[0];
            var content = Media.Find("Canvas/Audio/AudioTracks/Scroll/Content").transform;
            var cell = content.GetComponentsInChildren<AudioViewCell>().Single();
            Assert.Equal("row", cell.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text);

            var slider = cell.transform.Find("Loudness").GetComponent<UnityEngine.UI.Slider>();
            // The slider gets the full pointer and drag sequence a user would produce, so the
            // volume popup opens and the change is committed on release.
            Media.Call(slider.gameObject, "pointerdown");
            Media.Call(slider.gameObject, "begindrag");
            slider.value = 0.3f;
            // The popup shows the value as a whole percentage: 0.3 reads "30%".
            Assert.Equal("30%", cell.GetComponentInChildren<VolumePopup>().GetComponentInChildren<UnityEngine.UI.Text>().text);
            Media.Call(slider.gameObject, "enddrag");
            Media.Call(slider.gameObject, "pointerup");
            Headless.Frames(1);
            Assert.Null(cell.GetComponentInChildren<VolumePopup>());
            Assert.Equal(0.3f, track.Loudness);
            UndoController.Singleton.Undo();
            // Undo restores loudness 1 on the track and moves the slider back too, so the row
            // follows the model.
            Assert.Equal((1f, 1f), (track.Loudness, slider.value));

            // Removal takes effect without stepping a frame; undo then yields a row bound to the
            // very same track object.
            Media.Call(cell.transform.Find("Remove").gameObject, "click");
            Assert.Equal(0, presentation.AudioTracks.Count);
            Assert.Empty(content.GetComponentsInChildren<AudioViewCell>());
            UndoController.Singleton.Undo();
            Assert.Same(track, content.GetComponentsInChildren<AudioViewCell>().Single().ReactiveTrack.Value);
        }

        private static void Record(double unpausedSeconds)
        {
            // The click followed by Return starts the countdown, which shows "3" one frame later;
            // after 95 frames the recording panel must be active before real time is captured.
            Media.Call("Canvas/Audio/RecordAudio", "click");
            Input.PressKey("Return");
            Headless.Frames(1);
            Assert.Equal("3", Media.Find("Canvas/Audio/StartRecordAnimation/AnimationPanel/Count").GetComponent<UnityEngine.UI.Text>().text);
            Headless.Frames(95);
            Assert.True(Media.Find("Canvas/Audio/RecordAudioPanel/Panel").activeInHierarchy);
            Media.RealTime(unpausedSeconds);
        }

        [Fact]
        public void RecordingKeepsOnlyTheUnpausedAudio()
        {
            SlideEditorTests.OpenNew();
            var label = Media.Find("Canvas/Audio/RecordAudioPanel/Panel/Pause/Label").GetComponent<UnityEngine.UI.Text>();
            Record(0.6);
            // Exactly one microphone is expected; the dropdown lists it as "Microphone #0: " plus
            // its name, and the choice is stored under microphoneName.
            var device = Microphone.devices.Single();
            Assert.Equal("Microphone #0: " + device, Media.Find("Canvas/Audio/MicrophonePanel/Panel/Microphones").GetComponent<UnityEngine.UI.Dropdown>().options.Single().text);
            Assert.Equal(device, PlayerPrefs.GetString("microphoneName"));
            // Each pass pauses with Space and lets 1 s of unrecorded time go by; the first resumes
            // and records 0.6 s more, the second stops while paused. Kept audio is 0.6 + 0.6 = 1.2
            // s, within the 1.1 to 1.6 s checked below, while 2 s of pause stays out.
            foreach (var (pause, resume) in new[] { ("Record", "Pause"), ("Record", null) })
            {
                Input.PressKey("Space");
                Headless.Frames(1);
                Assert.Equal(pause, label.text);
                Media.RealTime(1);
                if (resume == null) break;
                Input.PressKey("Space");
                Headless.Frames(1);
                Assert.Equal(resume, label.text);
                Media.RealTime(0.6);
            }
            Media.Call("Canvas/Audio/RecordAudioPanel", "StopRecord");

            var clip = Audio.Record.MicrophoneInput.Instance.MicrophoneSource.clip;
            // The recorded clip is mono and its name starts with MICROPHONE.
            Assert.StartsWith("MICROPHONE", clip.name);
            Assert.Equal(1, clip.channels);
            Assert.InRange(clip.length, 1.1f, 1.6f);
            Assert.True(Media.Find("Canvas/Audio/PlayerOfRecordedAudio/Panel").activeInHierarchy);
        }

        [Fact]
        public void RecordingPlaysBackAndImportsAsAMicrophoneTrack()
        {
            var presentation = SlideEditorTests.OpenNew();
            Record(1.2);
            Media.Call("Canvas/Audio/RecordAudioPanel", "StopRecord");
            var label = Media.Find("Canvas/Audio/PlayerOfRecordedAudio/Panel/PlayStop/Label").GetComponent<UnityEngine.UI.Text>();
            Media.Call("Canvas/Audio/PlayerOfRecordedAudio", "PlayStopAudio");
            Assert.Equal("Stop", label.text);
            // Playback switches the label to Stop, and it must be back at Play after 75 frames.
            Headless.Frames(75);
            Assert.Equal("Play", label.text);

            Media.Call("Canvas/Audio/PlayerOfRecordedAudio", "ImportAudio");
            Headless.Until(() => presentation.AudioTracks.Count == 1);
            var track = presentation.AudioTracks[0];
            Assert.StartsWith("MICROPHONE", track.ObjectName);
            Assert.InRange(track.Duration, 1.1f, 1.5f);
            Assert.True(File.Exists(Path.Combine(Media.Library(presentation), track.AudioIdentifier + ".ogg")));
            Assert.False(Media.Find("Canvas/Audio/PlayerOfRecordedAudio/Panel").activeSelf);
            // After the import, Return and the same 95 frames that opened the recording panel in
            // Record leave it closed.
            Input.PressKey("Return");
            Headless.Frames(95);
            Assert.False(Media.Find("Canvas/Audio/RecordAudioPanel/Panel").activeSelf);
        }

        /// <summary>
        /// Implements ITrack and ILoudness with settable properties, so the mixer can take a track
        /// without a presentation behind it.
        /// </summary>
        private class Placed : ITrack, ILoudness
        {
            public float Offset { get; set; }
            public float Duration { get; set; }
            public float Loudness { get; set; }
        }

        [Fact]
        public void MixIsWrittenInACommaDecimalCulture()
        {
            Headless.Reset();
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so a value formatted with the current culture,
            // such as the 1.5 offset, would read 1,5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var tone = Media.Make("mix.ogg", "-f lavfi -i sine=duration=1 -c:a libvorbis");
                var final = Path.Combine(Media.Folder, "final.mp3");
                var files = new[] { new KeyValuePair<string, ITrack>(tone, new Placed { Offset = 1.5f, Duration = 1, Loudness = 0.5f }) };
                var host = new GameObject("Host").AddComponent<AudioManager>();
                bool done = false;
                // The mixer's iterator runs as a coroutine on a new AudioManager host, and Run
                // wraps it to set a flag once it ends.
                host.StartCoroutine(Run(new AudioMixer().StartProcessAsync(3, files, final), () => done = true));
                Headless.Until(() => done);

                Assert.True(File.Exists(final));
                // The 1 s tone placed at offset 1.5 ends at 2.5 s, inside the accepted 2.4 to 3.2
                // s.
                Assert.InRange(Media.Duration(final), 2.4, 3.2);
            }
            finally
            {
                // Restored in finally so later tests in this process, which run one at a time,
                // keep the original culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        private static System.Collections.IEnumerator Run(System.Collections.IEnumerator inner, Action done)
        {
            // Yielding an IEnumerator from a Unity coroutine runs it as a nested coroutine, so
            // done is called only after the inner routine has finished.
            yield return inner;
            done();
        }
    }
}
