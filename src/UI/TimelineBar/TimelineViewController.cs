/*
 * Controls the timeline's rows: a static slide row at index 0 plus the audio and video rows from
 * the base list controller, all sharing one horizontal scale and scrollbar. Changes to scale,
 * presentation length and viewport size recompute the scrollbar's handle size as viewport width
 * over content width. Provided cells receive the current scale and scroll through IScalable and
 * IScrollable. Scrollbar moves are forwarded to every current child that implements IScrollable.
 */
using System.Collections.Generic;
using TelneMex.Audio;
using TelneMex.UI.Common.LoopScrollView;
using TelneMex.UI.Slides;
using TelneMex.Presentations;
using TelneMex.Views.VideoTrack;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Svelto.Tasks;

namespace TelneMex.UI.TimelineBar
{
    public class TimelineViewController : VideoAudioListViewController
    {
        [SerializeField]
        private Scrollbar _horizontalScrollbar;

        private float _scale;

        private IRunner _scheduler;

        /// <summary>
        /// Shared with every audio cell through Init, together with the coroutine scheduler, and
        /// cleared on disable.
        /// </summary>
        private readonly IDictionary<string, AudioGraphGenerator> _trackTextureList = new Dictionary<string, AudioGraphGenerator>();

        protected override void Awake()
        {
            base.Awake();

            _scheduler = StandardSchedulers.coroutineScheduler;
        }

        protected override void OnEnable()
        {
            // Reset before base.OnEnable so any cells that ProvideData fills during it read a
            // scroll of 0.
            _horizontalScrollbar.value = 0.0f;
            base.OnEnable();
            Presentation.Current.OnPresentationLengthWasChanged += DidChangePresentationLength;
        }

        protected override void OnDisable()
        {
            Presentation.Current.OnPresentationLengthWasChanged -= DidChangePresentationLength;
            base.OnDisable();

            _trackTextureList.Clear();
        }

        public override ILoopScrollViewCell ProvideCell(LoopScrollViewController loopScroll, int index)
        {
            var cell = base.ProvideCell(loopScroll, index);

            var audioTrackCell = cell as AudioBarViewCell;
            if (audioTrackCell == null)
                return cell;

            audioTrackCell.Init(_trackTextureList, _scheduler);

            return cell;
        }

        public override void ProvideData(ILoopScrollViewCell sender, int index)
        {
            base.ProvideData(sender, index);

            // Index 0 is the slide row, held by StaticViewCell rather than the sender. It is
            // activated and given the scale and scroll directly.
            if (index == 0)
            {
                var slideTimelineViewController = StaticViewCell.GetComponent<SlideTimelineViewController>();
                slideTimelineViewController.gameObject.SetActive(true);

                slideTimelineViewController.SetScale(_scale);
                slideTimelineViewController.SetNormalizedScroll(_horizontalScrollbar.value);
                return;
            }

            // Cells that implement neither interface are left unscaled and unscrolled.
            var scalable = sender as IScalable;
            scalable?.SetScale(_scale);

            var scrollable = sender as IScrollable;
            scrollable?.SetNormalizedScroll(_horizontalScrollbar.value);
        }

        [UsedImplicitly]
        public void SetScale(TimelineZoomer.TimelineZoomData scaleData)
        {
            SetScale(scaleData.Scale);
        }
        private void SetScale(float scale)
        {
            if (Mathf.Approximately(_scale, scale))
            {
                return;
            }

            _scale = scale;

            // The handle size is the visible fraction: a viewport 500 wide over 100 s at scale 10
            // (1000 wide) gives 0.5. RefreshCells then lets each row take the new scale.
            float barWidth = ScrollRect.viewport.rect.width;
            float barContentWidth = Presentation.Current.PresentationLength * scale;
            _horizontalScrollbar.size = barWidth / barContentWidth;

            RefreshCells();
        }

        private void DidChangePresentationLength(float length)
        {
            // Same ratio as SetScale, but using the new length.
            _horizontalScrollbar.size = ScrollRect.viewport.rect.width / (length * _scale);
            RefreshCells();
        }

        [UsedImplicitly]
        public void OnHorizontalScrollValueChanged(float normalizedPosition)
        {
            // Only children currently in the content are updated here; cells provided later get
            // the value in ProvideData.
            var content = ScrollRect.content;
            int childCount = content.childCount;
            for (int childIndex = 0; childIndex < childCount; childIndex++)
            {
                var cell = content.GetChild(childIndex).GetComponent<IScrollable>();
                cell?.SetNormalizedScroll(normalizedPosition);
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            // Recomputes the handle size whenever the viewport width changes.
            float barWidth = ScrollRect.viewport.rect.width;
            float barContentWidth = Presentation.Current.PresentationLength * _scale;
            _horizontalScrollbar.size = barWidth / barContentWidth;
        }
    }
}
