// The WorkingRegion scene's part for timeline: rows, zoom, ruler, playhead, preview player, duration window.
// The timeline's left edge sits at x = 0 of the pointer positions (`call ... pointerclick 300 10` is 300 px in).
using TelneMex.UI.TimelineBar;
using TelneMex.Views.Track;
using TelneMex.Views.VideoTrack;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>
    /// Builds the timeline: a ruler, playhead, track rows, slide row, zoom slider, horizontal
    /// scrollbar and a change-duration window. Zoom and scroll changes are fanned out to the rows,
    /// playhead and ruler.
    /// </summary>
    public static class WorkingRegionTimeline
    {
        /// <summary>
        /// The one width used for the timeline, the slide row, every track bar cell and their
        /// contents, so their horizontal positions line up.
        /// </summary>
        private const float _WIDTH = 1600;

        public static void Build(Transform root)
        {
            // Both anchors are at the bottom centre of root. Setting the pivot to zero afterwards
            // puts the timeline's bottom-left corner on that point, so its 1600 by 300 rect spans
            // from the centre of root to 1600 px to the right.
            var timeline = Rect("Timeline", root, new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(_WIDTH, 300));
            timeline.pivot = Vector2.zero;
            timeline.gameObject.AddComponent<LayoutElement>().minHeight = 100;
            timeline.gameObject.AddComponent<TimelineVerticalScaler>();
            var prefabs = Node("Prefabs", timeline, false).transform;

            var player = Add<PreviewPlayer>("PreviewPlayer", timeline);
            Add<Button>("Play", timeline).onClick.Wire(player, nameof(PreviewPlayer.Play));
            Add<Button>("Pause", timeline).onClick.Wire(player, nameof(PreviewPlayer.Pause));

            // The ruler is a 30 px strip across the top. Its click event is wired to the property
            // setter by its compiled name set_CurrentTime, so a click on the ruler assigns
            // PreviewPlayer.CurrentTime.
            var ruler = Stretched("Ruler", timeline, 30).gameObject.AddComponent<TimelineScaleRenderer>();
            // The time label template lives under the inactive Prefabs node. The ruler receives it
            // together with a Labels strip and an inactive Pool node for its labels.
            var label = Add<Text>("TimeLabel", prefabs);
            label.gameObject.AddComponent<TimelineTimeLabel>();
            ruler.Set("_lineRenderer", Add<UILineRenderer>("Ticks", ruler.transform)).Set("_labelsRoot", Stretched("Labels", ruler.transform, 30))
                .Set("_timeLabelPrefab", label.gameObject).Set("_poolRoot", Node("Pool", ruler.transform, false).transform)
                .Set("_rootCanvas", root.GetComponent<Canvas>());
            ((UnityEngine.Events.UnityEventBase) ruler.Get("_clickEvent")).Wire(player, "set_" + nameof(PreviewPlayer.CurrentTime));

            // The playhead area is a 270 px strip from the top, and the TimelineHandler in it is
            // given the preview player.
            var playheadArea = Stretched("PlayheadArea", timeline, 270);
            var handler = Add<TimelineHandler>("Playhead", playheadArea).Set("_player", player);

            // The track rows fill a 240 px strip, inside a LoopVerticalScrollRect whose content is
            // another 240 px strip.
            var rows = Stretched("Rows", timeline, 240).gameObject.AddComponent<TimelineViewController>();
            var scroll = Scroll<LoopVerticalScrollRect>(rows.transform);
            scroll.content = Stretched("Content", scroll.viewport, 240);
            // The horizontal scrollbar belongs to the timeline, not to a scroll rect. Its value is
            // passed on to the rows, playhead and ruler in the loop below.
            var scrollbar = Add<Scrollbar>("HorizontalScrollbar", timeline);

            // The slide row is inactive and fixed at 1600 by 52. Its scroll only moves sideways,
            // and its content is sized to its preferred width by the layout group and size fitter,
            // so it grows with the slide bars added to it.
            var slideRow = Node("SlideRow", rows.transform, false);
            slideRow.AddComponent<TrackListStaticRow>();
            ((RectTransform) slideRow.transform).sizeDelta = new Vector2(_WIDTH, 52);
            var slideScroll = Scroll<LoopVerticalScrollRect>(slideRow.transform);
            slideScroll.vertical = false;
            slideScroll.content = Rect("Content", slideScroll.viewport, Vector2.zero, Vector2.up, new Vector2(_WIDTH, 0));
            slideScroll.content.gameObject.AddComponent<HorizontalLayoutGroup>();
            slideScroll.content.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            // The slide bar template has drag and size holder children and a number label. It is
            // handed to SlideTimelineViewController as _slideItemTemplate.
            var slideBar = Add<SlideBarViewCell>("SlideBar", prefabs);
            Add<SlideDragHolder>("SlideDragHolder", slideBar.transform);
            Add<SlideSizeHolder>("SlideSizeHolder", slideBar.transform);
            slideBar.Set("_slideNumberLabel", Add<Text>("Number", slideBar.transform));
            slideRow.AddComponent<SlideTimelineViewController>().Set("_managedScrollRect", slideScroll).Set("_slideItemTemplate", slideBar.gameObject);

            // The waveform is parented to the bar that TrackBar stored in _trackRect, so TrackBar
            // must run before Get reads that field.
            var audioBar = TrackBar<AudioBarViewCell>("AudioBar", prefabs);
            audioBar.Set("_audioGraph", Add<RawImage>("Waveform", (Transform) audioBar.Get("_trackRect")));
            rows.Set("_scrollRect", scroll).Set("_staticViewCell", slideRow).Set("_audioCellTemplate", audioBar.gameObject)
                .Set("_videoCellPrefabSource", TrackBar<VideoTrackTimelineViewCell>("VideoBar", prefabs).gameObject)
                .Set("_horizontalScrollbar", scrollbar);

            // Zoom runs from 10 to 400 and starts at 100.
            var zoom = Add<Slider>("Zoom", timeline);
            zoom.minValue = 10;
            zoom.maxValue = 400;
            zoom.value = 100;
            var zoomer = timeline.gameObject.AddComponent<TimelineZoomer>().Set("_zoomSlider", zoom).Set("_viewport", scroll.viewport);
            var zoomEvent = (UnityEngine.Events.UnityEventBase) zoomer.Get("_zoomEvent");
            var scrollEvent = scrollbar.onValueChanged;
            // Wiring is by method name, so the playhead handler and the ruler must have methods
            // with the same names as TimelineViewController's SetScale and
            // OnHorizontalScrollValueChanged. Each of the three targets receives both events.
            foreach (var target in new Object[] { rows, handler, ruler })
            {
                zoomEvent.Wire(target, nameof(TimelineViewController.SetScale));
                scrollEvent.Wire(target, nameof(TimelineViewController.OnHorizontalScrollValueChanged));
            }

            BuildChangeDurationWindow(timeline);
        }

        private static void BuildChangeDurationWindow(Transform parent)
        {
            // The ChangeDuration button sits on the timeline and opens the window. The inputs and
            // the Apply and Close buttons sit under BlockingMask, which is created inactive.
            var window = Add<ChangeDurationWindow>("ChangeDurationWindow", parent);
            Add<Button>("ChangeDuration", parent).onClick.Wire(window, nameof(ChangeDurationWindow.Open));
            var mask = Node("BlockingMask", window.transform, false).transform;
            window.Set("_blockingMask", mask.gameObject).Set("_hourField", Add<InputField>("Hours", mask).NonNegative())
                .Set("_minuteField", Add<InputField>("Minutes", mask).NonNegative()).Set("_secondField", Add<InputField>("Seconds", mask).NonNegative())
                .Set("_minDurationLabel", Add<Text>("MinDuration", mask));
            Add<Button>("Apply", mask).onClick.Wire(window, nameof(ChangeDurationWindow.Apply));
            Add<Button>("Close", mask).onClick.Wire(window, nameof(ChangeDurationWindow.Close));
        }

        /// <summary>A track bar template: a row-wide scroll whose content holds the bar with the track's name.</summary>
        private static T TrackBar<T>(string name, Transform prefabs) where T : TrackBarCell
        {
            var cell = Add<T>(name, prefabs);
            ((RectTransform) cell.transform).sizeDelta = new Vector2(_WIDTH, 52);
            var scroll = Scroll<ScrollRect>(cell.transform);
            scroll.content = Rect("Content", scroll.viewport, Vector2.zero, Vector2.up, new Vector2(_WIDTH, 0));
            // The bar is 100 px wide, stretched over the content's full height, with its left edge
            // on the content's left edge.
            var bar = Rect("Bar", scroll.content, Vector2.zero, Vector2.up, new Vector2(100, 0));
            // The track bar gets a new blank 32 by 32 texture as its _cursor.
            return cell.Set("_cursor", new Texture2D(32, 32)).Set("_scrollRect", scroll).Set("_trackRect", bar)
                .Set("_nameLabel", Add<Text>("Name", bar));
        }

        /// <summary>A child with those anchors, its pivot on the left edge.</summary>
        private static RectTransform Rect(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 size)
        {
            // With the pivot at (0, 0.5), the size grows rightward from the left edge. When the
            // anchors differ vertically, as zero and up do, a size of (100, 0) means 100 px wide
            // at the parent's full height.
            var rect = Add<RectTransform>(name, parent);
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.pivot = new Vector2(0, 0.5f);
            rect.sizeDelta = size;
            return rect;
        }

        /// <summary>A full-width strip of that height along the top of its parent.</summary>
        private static RectTransform Stretched(string name, Transform parent, float height)
        {
            // The anchors run along the top edge and the pivot is the top-left corner, so the
            // strip hangs down from the top. For example, a height of 30 gives a strip the
            // parent's full width and 30 px tall.
            var rect = Rect(name, parent, Vector2.up, Vector2.one, new Vector2(0, height));
            rect.pivot = Vector2.up;
            return rect;
        }

        /// <summary>A scroll rect filling its parent, with a viewport filling it; the caller adds the content.</summary>
        private static T Scroll<T>(Transform parent) where T : Component
        {
            var scroll = Add<T>("Scroll", parent);
            var viewport = Add<RectTransform>("Viewport", scroll.transform);
            // With anchors from zero to one and a zero sizeDelta, both the scroll and its viewport
            // take exactly the size of the parent.
            foreach (var rect in new[] { (RectTransform) scroll.transform, viewport })
            {
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.sizeDelta = Vector2.zero;
            }
            return scroll.Set("viewport", viewport);
        }
    }
}
