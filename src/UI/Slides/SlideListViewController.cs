/*
 * Base for scrollable slide lists. It subscribes to the manager's static slide event in Awake and
 * unsubscribes in OnDestroy. On each event while it is active, it resets the cell count to the
 * number of slides and refreshes the cells. ProvideData fills a cell with the slide data at that
 * index in the collection's current order, and subclasses supply the cells themselves.
 */
using TelneMex.UI.Common.LoopScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.Slides
{
    /// <summary>
    /// A list with one cell per slide in order; it follows the slide events while enabled.
    /// </summary>
    public abstract class SlideListViewController : LoopScrollViewController, ILoopScrollViewDataSource
    {
        [SerializeField] private LoopScrollRect _scrollRect;
        [SerializeField] private Texture _defaultThumbnails;

        protected override LoopScrollRect ScrollRect => _scrollRect;

        protected override ILoopScrollViewDataSource DataSource => this;

        protected Texture DefaultThumbnails => _defaultThumbnails;

        protected override void Awake()
        {
            base.Awake();
            SlidesManager.OnSlideEvent += DidSlideEvent;
        }

        protected virtual void OnDestroy()
        {
            SlidesManager.OnSlideEvent -= DidSlideEvent;
        }

        public abstract ILoopScrollViewCell ProvideCell(LoopScrollViewController loopScroll, int index);

        public virtual void ProvideData(ILoopScrollViewCell sender, int index)
        {
            ((SlideDataListViewCell) sender).Content = SlidesManager.Instance.Collection.OrderedData[index];
        }

        private void DidSlideEvent(SlideEvent slideEvent)
        {
            // Events that arrive while the list is inactive are dropped, not queued, so the cells
            // are next resized on the first event after the list is enabled.
            if (!isActiveAndEnabled)
            {
                return;
            }
            SetCellCount(SlidesManager.Instance.Collection.Count);
            RefreshCells();
        }
    }
}
