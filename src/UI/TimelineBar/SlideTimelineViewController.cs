/*
 * Drives a recycling horizontal list of the installed slides, one cell per slide, each sized as
 * its duration times the current scale. Enabling sizes the list from SlidesManager and subscribes
 * to its slide events, and disabling unsubscribes and clears the cells. On a slide event it
 * compares the changed slides' Order values with the range shown by the first and last child
 * cells, and refreshes only when a change falls inside that range. The parent timeline pushes
 * scale and scroll in through SetScale and SetNormalizedScroll.
 */
using System.Linq;
using TelneMex.UI.Common.LoopScrollView;
using TelneMex.UI.Slides;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.TimelineBar
{
    public class SlideTimelineViewController : LoopScrollViewController, ILoopScrollViewDataSource, SlideBarViewCell.ISlideBarCellListener, IScalable, IScrollable
    {
        [SerializeField] private LoopScrollRect _managedScrollRect;
        [SerializeField] private GameObject _slideItemTemplate;

        protected override LoopScrollRect ScrollRect => _managedScrollRect;

        protected override ILoopScrollViewDataSource DataSource => this;

        private float _scale;

        private void OnEnable()
        {
            SetCellCount(SlidesManager.Instance.Collection.InstalledData.Length);
            SlidesManager.OnSlideEvent += DidSlideChanged;
        }

        private void OnDisable()
        {
            SlidesManager.OnSlideEvent -= DidSlideChanged;
            ClearCells();
        }

        private void DidSlideChanged([NotNull] SlideEvent slideEvent)
        {
            // With no cells yet there is no visible range to compare against, so only the count is
            // set.
            if (ScrollRect.content.childCount == 0)
            {
                SetCellCount(SlidesManager.Instance.Collection.InstalledData.Length);
                return;
            }

            BeginUpdate();

            bool removed = false;
            // These are read before SetCellCount, so the range is that of the cells on screen
            // before the list changed. A slide whose Order lies between the first and last visible
            // Order counts as visible.
            var leftSlideData = LeftSlideData;
            var rightSlideData = RightSlideData;

            if (slideEvent.IsInstalledListChanged)
            {
                SetCellCount(SlidesManager.Instance.Collection.InstalledData.Length);
                
                if (slideEvent.ListOfUninstalledSlides != null &&
                    slideEvent.ListOfUninstalledSlides.Any(slideData => slideData.Order >= leftSlideData.Order &&
                                                                        slideData.Order <= rightSlideData.Order))
                {
                    // Records that a refresh already ran, so the installed and updated checks
                    // below skip a second one.
                    removed = true;
                    RefreshCells();
                }

                if (!removed && slideEvent.ListOfInstalledSlides != null &&
                    slideEvent.ListOfInstalledSlides.Any(slideData => slideData.Order >= leftSlideData.Order &&
                                                                      slideData.Order <= rightSlideData.Order))
                {
                    RefreshCells();
                }
            }

            if (!removed && slideEvent.IsSlideUpdated && slideEvent.ListOfUpdatedSlides != null
                && slideEvent.ListOfUpdatedSlides.Any(slideData => slideData.Order >= leftSlideData.Order &&
                                                                   slideData.Order <= rightSlideData.Order))
            {
                RefreshCells();
            }

            FinishUpdate();
        }

        /// <summary>
        /// Takes content child 0 as the leftmost cell, so it needs at least one child;
        /// DidSlideChanged checks the count before reading it.
        /// </summary>
        private SlideData LeftSlideData => ScrollRect.content.GetChild(0).GetComponent<SlideBarViewCell>().Data;

        private SlideData RightSlideData
        {
            get
            {
                int count = ScrollRect.content.childCount;
                return ScrollRect.content.GetChild(count - 1).GetComponent<SlideBarViewCell>().Data;
            }
        }

        public void DoClick(SlideBarViewCell sender)
        {
        }

        public void SetScale(float scale)
        {
            // ProvideData multiplies each slide's Duration by this stored scale, so the cells are
            // refreshed after it changes.
            _scale = scale;

            BeginUpdate();
            RefreshCells();
            UpdateScroll();
            FinishUpdate();
        }

        public void SetNormalizedScroll(float normalizedPosition)
        {
            _managedScrollRect.horizontalNormalizedPosition = normalizedPosition;
        }

        public ILoopScrollViewCell ProvideCell(LoopScrollViewController loopScroll, int index)
        {
            // A reused cell is returned as is; only a freshly instantiated cell gets this
            // controller assigned as its listener.
            var reuseCell = loopScroll.DequeueReusableCell(null);
            if (reuseCell != null)
            {
                return reuseCell;
            }

            var item = Instantiate(_slideItemTemplate);
            var slideBarViewCell = item.GetComponent<SlideBarViewCell>();
            slideBarViewCell.Listener = this;

            return slideBarViewCell;
        }

        public void ProvideData(ILoopScrollViewCell sender, int index)
        {
            var infos = SlidesManager.Instance.Collection.InstalledData;
            // The index goes straight into InstalledData, so it must stay below the count last
            // passed to SetCellCount.
            var slideData = infos[index];
            var slideViewCell = (SlideBarViewCell)sender;
            slideViewCell.Data = slideData;
            slideViewCell.Sibling = index;

            slideViewCell.SlideNumber = slideData.Order;
            // For example, a slide of Duration 5 at scale 10 gets a size of 50.
            slideViewCell.SetSize(slideData.Duration * _scale);
        }
    }
}
