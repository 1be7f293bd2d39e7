/*
 * Drives the editor's timeline panel through scene paths and checks the pixels, labels and times
 * it shows. Most tests start from TwoSlides, which installs slides of 30 s and 90 s. The expected
 * widths follow from 100 pixels per second at the default zoom and a 1600-pixel viewport; for
 * example, at 160 s the scrollbar size is 1600 / 16000 = 0.1. Input goes in as named commands
 * (pointer events, setters, key presses), each followed by frames so layout and bindings update
 * before anything is read back. Selection, undo and preview playback are checked through the
 * shared SlidesManager and PreviewPlayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneMex.Audio;
using TelneMex.Models.AudioTrack;
using TelneMex.Presentations;
using TelneMex.UI.Slides;
using TelneMex.UI.TimelineBar;
using TelneMex.ViewModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TelneMex.Tests
{
    public class TimelineTests
    {
        /// <summary>
        /// Scene path of the timeline root; the other paths and most lookups below are built from
        /// it.
        /// </summary>
        private const string T = "Canvas/Timeline";
        private const string Rows = T + "/Rows/Scroll/Viewport/Content";
        private const string Window = T + "/ChangeDurationWindow";

        /// <summary>
        /// Shared singleton; tests read its installed slides and its selection after each action.
        /// </summary>
        private static SlidesManager Manager => SlidesManager.Instance;

        /// <summary>
        /// Looked up on each access rather than kept, so every test reaches the player of the scene
        /// currently loaded.
        /// </summary>
        private static PreviewPlayer Player => Media.Find(T + "/PreviewPlayer").GetComponent<PreviewPlayer>();

        /// <summary>The editor open on a new project whose slides 1 and 2 lie over 0-30 s and 30-120 s.</summary>
        private static Presentation TwoSlides()
        {
            // Opens a new project, then the template call adds a second slide so there are two to
            // install.
            var presentation = SlideEditorTests.OpenNew();
            Media.Call("Canvas/SlideList", "AddSlideWithTemplate");
            // Ids in slide order; Install is given 30 and then 90, so slide 2 begins at 30 s,
            // where slide 1 ends.
            var ids = Manager.Collection.OrderedData.Select(data => data.Id).ToArray();
            Manager.Collection.Install(ids[0], 30);
            Manager.Collection.Install(ids[1], 90);
            // One frame lets the rows rebuild before callers look at them.
            Headless.Frames(1);
            return presentation;
        }

        private static AudioTrack ImportTrack(Presentation presentation)
        {
            // Imports a generated tone file; Until waits for the asynchronous import to add the
            // track, and one more frame lets its row cell appear.
            presentation.AudioManager.Import(new Uri(Media.Make("bar.wav", "-f lavfi -i sine=frequency=440:duration=2")), AudioTrackHelper.DidImportAudio);
            Headless.Until(() => presentation.AudioTracks.Count == 1);
            Headless.Frames(1);
            return presentation.AudioTracks[0];
        }

        /// <summary>A typed call with its arguments, e.g. a pointer event or a handler with a pointer position.</summary>
        private static void Call(string path, string method, params object[] args) =>
            new TelneMex.Player.Commands().Call(Media.Find(path), method, args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)).ToList());

        /// <summary>
        /// Sets a control's value, then renders a frame so listeners update the rows and the ruler.
        /// </summary>
        private static void Set(string path, string value)
        {
            TelneMex.Player.Commands.Set(Media.Find(path), value);
            Headless.Frames(1);
        }

        /// <summary>
        /// Lets several frames pass, presses Ctrl+Z, then renders one frame so the undone state is
        /// drawn.
        /// </summary>
        private static void Undo()
        {
            Headless.Frames(7);
            Input.PressKey("z", EventModifiers.Control);
            Headless.Frames(1);
        }

        /// <summary>
        /// Texts of the ruler labels in child order, so index 0 is the leftmost label.
        /// </summary>
        private static string[] Labels() =>
            Media.Find(T + "/Ruler/Labels").GetComponentsInChildren<Text>().Select(text => text.text).ToArray();

        /// <summary>
        /// Layout width in pixels of the component's RectTransform; the cast throws if the
        /// transform is not a RectTransform.
        /// </summary>
        private static float Width(Component c) => ((RectTransform) c.transform).rect.width;

        [Fact]
        public void RowsShowInstalledSlidesAndTracksAtTheScale()
        {
            var presentation = TwoSlides();
            var slides = Media.Find(Rows + "/SlideRow").GetComponentsInChildren<SlideBarViewCell>();
            Assert.Equal(new[] { "1", "2" }, slides.Select(cell => cell.GetComponentInChildren<Text>().text));
            // At the default 100 px per second, 30 s gives 3000 px and 90 s gives 9000 px.
            Assert.Equal(new[] { 3000f, 9000f }, slides.Select(Width));

            var track = ImportTrack(presentation);
            // An offset of 5 s puts the bar 500 px from the row start, and both the bar and its
            // waveform texture are Duration x 100 px wide.
            track.Offset = 5;
            var bar = Media.Find(Rows).GetComponentInChildren<AudioBarViewCell>().transform.Find("Scroll/Viewport/Content/Bar");
            Assert.Equal((500f, track.Duration * 100), (((RectTransform) bar).anchoredPosition.x, Width(bar)));
            Assert.Equal(track.ObjectName, bar.Find("Name").GetComponent<Text>().text);
            Assert.Equal((int) (track.Duration * 100), bar.Find("Waveform").GetComponent<RawImage>().texture.width);
            Assert.Equal(100 + 52, Media.Find(T).GetComponent<LayoutElement>().preferredHeight);
        }

        [Fact]
        public void ZoomAndScrollMoveEveryRowAndTheRuler()
        {
            var presentation = SlideEditorTests.OpenNew();
            var track = ImportTrack(presentation);
            // Zoom 40 means 40 px per second, applied to every row.
            Set(T + "/Zoom", "40");

            var cell = Media.Find(Rows).GetComponentInChildren<AudioBarViewCell>().transform;
            Assert.Equal(track.Duration * 40, Width(cell.Find("Scroll/Viewport/Content/Bar")));
            // The new project is 120 s long, so the content is 120 x 40 = 4800 px and the
            // scrollbar shows 1600 / 4800 of it.
            Assert.Equal(1600f / (120 * 40), Media.Find(T + "/HorizontalScrollbar").GetComponent<Scrollbar>().size, 4);
            Assert.Equal(4800f, Width(Media.Find(Rows + "/SlideRow").GetComponentInChildren<SlideBarViewCell>()));

            // The scroll range is 4800 - 1600 = 3200 px, and half of it is 1600 px, which at 40
            // px/s is 40 s, the first visible ruler label. The audio row's own ScrollRect must
            // follow.
            Set(T + "/HorizontalScrollbar", "0.5");
            Assert.Equal(0.5f, cell.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition, 3);
            Assert.Equal("00:00:40", Labels()[0]);
        }

        [Fact]
        public void SlideBarsLieAlongTimeAndScrollWithTheRuler()
        {
            TwoSlides();
            // At 100 px/s the content is 12000 px. A quarter of the 10400 px scroll range is 2600
            // px (26 s), so the 30 s label and the start of slide 2 are both in view.
            Set(T + "/HorizontalScrollbar", "0.25");
            var bars = Media.Find(Rows + "/SlideRow").GetComponentsInChildren<SlideBarViewCell>();
            var corners = new Vector3[4];
            ((RectTransform) bars[1].transform).GetWorldCorners(corners);
            var label = Media.Find(T + "/Ruler/Labels").GetComponentsInChildren<Text>().First(text => text.text == "00:00:30");
            // Slide 2's left edge must sit under the 30 s label, and the slide row spans the whole
            // 120 s.
            Assert.Equal((label.transform.position.x, 12000f), (corners[0].x, Width(bars[0].transform.parent)));
        }

        [Fact]
        public void ANewLengthResizesTheScrollbarAndTheRows()
        {
            var presentation = TwoSlides();
            // No frame is rendered before the checks, so the resize is expected to happen during
            // the setter: 160 s gives 16000 px and a scrollbar size of 1600 / 16000 = 0.1.
            presentation.PresentationLength = 160;
            var bars = Media.Find(Rows + "/SlideRow").GetComponentsInChildren<SlideBarViewCell>();
            Assert.Equal(1600f / 16000, Media.Find(T + "/HorizontalScrollbar").GetComponent<Scrollbar>().size, 4);
            Assert.Equal(16000f, Width(bars[1].transform.parent));
        }

        [Fact]
        public void RulerStepFollowsTheZoomRedrawsOnLengthAndClickMovesThePlayhead()
        {
            var presentation = SlideEditorTests.OpenNew();
            // At 100 px/s the 1600 px view holds a label every second from 0 to 16 s.
            Assert.Equal(Enumerable.Range(0, 17).Select(s => $"00:00:{s:D2}"), Labels());
            // At 400 px/s the step halves to 0.5 s; at 30 px/s it widens to 4 s.
            Set(T + "/Zoom", "400");
            Assert.Equal(new[] { "00:00:00", "00:00:00.50", "00:00:01" }, Labels().Take(3));
            Set(T + "/Zoom", "30");
            Assert.Equal(new[] { "00:00:00", "00:00:04" }, Labels().Take(2));

            // Zoom stays at 30, so with its 4 s step the last label of the 20 s project is 16 s.
            presentation.PresentationLength = 20;
            Headless.Frames(1);
            Assert.Equal("00:00:16", Labels().Last());

            // A click at x 300 at 30 px/s is 10 s; x 3000 would be 100 s and is clamped to the 20
            // s length.
            Call(T + "/Ruler", "pointerclick", 300, 10);
            Assert.Equal(10f, Player.CurrentTime);
            Call(T + "/Ruler", "pointerclick", 3000, 10);
            Assert.Equal(20f, Player.CurrentTime);
        }

        [Fact]
        public void PlayheadDragScrubsClampedAndPausesAPlayingPreview()
        {
            TwoSlides();
            const string handle = T + "/PlayheadArea/Playhead";
            // A drag is begin, drag, end. 3500 px at 100 px/s is 35 s, inside slide 2 (30-120 s),
            // so slide 2 becomes selected.
            Call(handle, "begindrag", 0, 0);
            Call(handle, "drag", 3500, 0);
            Call(handle, "enddrag", 3500, 0);
            Assert.Equal(35f, Player.CurrentTime);
            Assert.Equal(Manager.Collection.InstalledData[1], Manager.SelectedSlideData);
            // The handle's position is read after a frame, once it has moved to the new time.
            Headless.Frames(1);
            Assert.Equal(3500f, Media.Find(handle).transform.localPosition.x);

            // Starting a drag pauses playback, positions outside the content clamp to 0 and 120 s,
            // and ending the drag resumes playing.
            Player.Play();
            Call(handle, "begindrag", 100, 0);
            Assert.False(Player.IsPlayedAndNotPaused);
            Call(handle, "drag", -50, 0);
            Assert.Equal(0f, Player.CurrentTime);
            Call(handle, "drag", 99999, 0);
            Assert.Equal(120f, Player.CurrentTime);
            Call(handle, "enddrag", 99999, 0);
            Assert.True(Player.IsPlayedAndNotPaused);
        }

        /// <summary>
        /// Records each call so the test can check the order in which the preview drives registered
        /// playables.
        /// </summary>
        private class Playable : IPlayable
        {
            public readonly List<string> Calls = new List<string>();
            public void Play() => Calls.Add("Play");
            public void Pause() => Calls.Add("Pause");
            public void Stop() => Calls.Add("Stop");
        }

        [Fact]
        public void PreviewPlaysThroughTheSlidesAndPausesAtTheEnd()
        {
            TwoSlides();
            var slides = Manager.Collection.InstalledData;
            var view = new Playable();
            // Registered on the shared mediator; the finally block removes it so later tests do
            // not see it.
            PreviewPlayerProxy.Mediator.PlayableComponents.Add(view);
            try
            {
                Assert.Same(Player, PreviewPlayerProxy.Mediator.Player);
                // Setting the time selects the slide under it, and 29 s is still inside slide 1.
                Player.CurrentTime = 29;
                Assert.Same(slides[0], Manager.SelectedSlideData);
                Media.Call(T + "/Play", "click");
                // Three 0.5 s engine steps move 29 s to 30.5 s, past the 30 s boundary, so slide 2
                // becomes selected.
                for (int i = 0; i < 3; i++) Engine.Step(0.5f);
                Assert.Equal(30.5f, Player.CurrentTime, 3);
                Assert.Same(slides[1], Manager.SelectedSlideData);
                Media.Call(T + "/Pause", "click");
                // While paused, a step leaves the time where it was.
                Engine.Step(0.5f);
                Assert.Equal(30.5f, Player.CurrentTime, 3);

                // Half a second from 119.8 s would pass the 120 s end, so time stops at 120 and
                // playback pauses.
                Player.CurrentTime = 119.8f;
                Player.Play();
                Engine.Step(0.5f);
                Assert.Equal((120f, false), (Player.CurrentTime, Player.IsPlayedAndNotPaused));
                // Stop rewinds to 0 and selects slide 1 again.
                Player.Stop();
                Assert.Equal(0f, Player.CurrentTime);
                Assert.Same(slides[0], Manager.SelectedSlideData);
                // Play and Pause from the buttons, then Play and the end-of-length Pause, then
                // Stop.
                Assert.Equal(new[] { "Play", "Pause", "Play", "Pause", "Stop" }, view.Calls);
            }
            finally
            {
                PreviewPlayerProxy.Mediator.PlayableComponents.Remove(view);
            }
        }

        [Fact]
        public void TrackMoveSnapsWhenEnabledClampsAndUndoesStepByStep()
        {
            var presentation = TwoSlides();
            var track = ImportTrack(presentation);
            // The cell's name is part of its scene path, so the commands below can address it.
            var bar = Media.Find(Rows).GetComponentInChildren<AudioBarViewCell>().gameObject;
            string path = Rows + "/" + bar.name;
            // One press, one move and one release, in pixels along the row; the track moves by the
            // move position minus the press position.
            void Move(float from, float to)
            {
                Call(path, "OnMouseDown", from, 0);
                Call(path, "OnMove", to, 0);
                Call(path, "OnMouseUp", to, 0);
            }

            // 19900 px is 199 s, far past the end, so the offset clamps to 120 s minus the track
            // duration.
            Move(100, 20000);
            Assert.Equal(120 - track.Duration, track.Offset, 3);
            // Snapping is a shared setting; the finally block turns it off again for other tests.
            Configuration.Snapping.IsAudioSnappingEnabled = true;
            try
            {
                // Dragging far to the left clamps the offset to 0.
                Move(0, -99999);
                // 1234.5 px is 12.345 s, and the track lands at 12.3 s.
                Move(100, 1334.5f);
                Assert.Equal(12.3f, track.Offset, 3);
                // Moves the track so it would end at 29.95 s, 0.05 s before slide 2 starts; it
                // snaps so that it ends exactly at 30 s.
                Move(100, 100 + (29.95f - track.Duration - 12.3f) * 100);
                Assert.Equal(30 - track.Duration, track.Offset, 3);
            }
            finally
            {
                Configuration.Snapping.IsAudioSnappingEnabled = false;
            }
            // The bar is drawn at the snapped offset times 100 px.
            Assert.Equal((30 - track.Duration) * 100, ((RectTransform) bar.transform.Find("Scroll/Viewport/Content/Bar")).anchoredPosition.x, 2);

            // Each undo reverts one move: first back to 12.3 s, then to 0 s, the result of the
            // move far to the left.
            Undo();
            Assert.Equal(12.3f, track.Offset, 3);
            Undo();
            Assert.Equal(0f, track.Offset);
        }

        [Fact]
        public void ChangeDurationAppliesUndoesAfterAReopenAndRefusesMistakes()
        {
            var presentation = TwoSlides();
            int changed = 0;
            // The handler keeps the last duration the window reports, so 0 means no change has
            // been applied.
            var window = Media.Find(Window).GetComponent<ChangeDurationWindow>();
            window.OnDurationChanged += duration => changed = duration;
            Media.Call(T + "/ChangeDuration", "click");
            string Field(string name) => Media.Find(Window + "/BlockingMask/" + name).GetComponent<InputField>().text;
            // The 120 s length shows as 0 h 2 min 0 s.
            Assert.Equal(("0", "2", "0"), (Field("Hours"), Field("Minutes"), Field("Seconds")));
            Assert.Equal("Minimum duration is: 00:00:31", Media.Find(Window + "/BlockingMask/MinDuration").GetComponent<Text>().text);

            // A non-digit in a field raises an alert and applies nothing.
            Set(Window + "/BlockingMask/Minutes", "1x");
            Media.Call(Window + "/BlockingMask/Apply", "click");
            Assert.Equal("One or more fields contains unsupported symbols", Media.Alert());
            Media.Call("Alert", "OnFirstButtonClick");
            Set(Window + "/BlockingMask/Minutes", "0");
            // 0 min 20 s is below the 31 s minimum, so an Information alert refuses it.
            Set(Window + "/BlockingMask/Seconds", "20");
            Media.Call(Window + "/BlockingMask/Apply", "click");
            Assert.Contains("The minimal acceptable length is 00:00:31", Media.Alert());
            Assert.Equal("Information", Media.Find("Alert/Title").GetComponent<Text>().text);
            Media.Call("Alert", "OnFirstButtonClick");
            // Both refused tries left the length and the handler untouched.
            Assert.Equal((120f, 0), (presentation.PresentationLength, changed));

            Set(Window + "/BlockingMask/Minutes", "3");
            // An empty seconds field counts as zero: 3 min gives 180 s and closes the window.
            Set(Window + "/BlockingMask/Seconds", "");
            Media.Call(Window + "/BlockingMask/Apply", "click");
            Assert.Equal((180f, 180), (presentation.PresentationLength, changed));
            Assert.False(Media.Find(Window + "/BlockingMask").activeSelf);

            // Reopening shows the applied value. Undo after the window is closed restores 120 s
            // and reports it to the handler too.
            Media.Call(T + "/ChangeDuration", "click");
            Assert.Equal("3", Field("Minutes"));
            Media.Call(Window, "Close");
            Undo();
            Assert.Equal((120f, 120), (presentation.PresentationLength, changed));
        }

        [Fact]
        public void ReopenedTrackBarFollowsAMoveBackToTheStart()
        {
            var presentation = TwoSlides();
            ImportTrack(presentation).Offset = 3;
            // Saving lets a new Presentation built from the same id load the track back.
            Media.Call("Canvas/SaveButton", "click");

            var reopened = SlideEditorTests.Open(new Presentation(presentation.Id));
            var cell = Media.Find(Rows).GetComponentInChildren<AudioBarViewCell>();
            var bar = (RectTransform) cell.transform.Find("Scroll/Viewport/Content/Bar");
            // A 3 s offset is 300 px.
            Assert.Equal(300f, bar.anchoredPosition.x);
            // Dragging 300 px left, from 400 to 100, is -3 s, back to the start; both the model
            // and the bar follow.
            Call(Rows + "/" + cell.name, "OnMouseDown", 400, 0);
            Call(Rows + "/" + cell.name, "OnMove", 100, 0);
            Call(Rows + "/" + cell.name, "OnMouseUp", 100, 0);
            Assert.Equal((0f, 0f), (reopened.AudioTracks[0].Offset, bar.anchoredPosition.x));
        }
    }
}
