/*
 * Base for scroll views built on LoopScrollRect that reuse cell objects, grouped by reuse
 * identifier. Awake connects the rect to two adapters: one asks the subclass DataSource for a cell
 * whenever the rect needs an object, and the other fills a cell with the data for an index. Cells
 * the rect returns are moved under a hidden pool object and queued per identifier, so
 * DequeueReusableCell can give them back to the data source. Refresh and scroll requests go
 * through ScrollRectUpdater, which applies them at once, or between BeginUpdate and FinishUpdate
 * collects them and applies them together.
 */
using System.Collections.Generic;
using TelneMex.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.Tweens;

namespace TelneMex.UI.Common.LoopScrollView
{
    public abstract class LoopScrollViewController : MonoBehaviour
    {
        /// <summary>
        /// Set only between BeginUpdate and FinishUpdate; while it is set, RefreshCells and
        /// UpdateScroll only raise its flags.
        /// </summary>
        [CanBeNull]
        private ScrollRectUpdater _scrollRectUpdater;
        
        /// <summary>
        /// Queues of returned cells keyed by reuse identifier; a null identifier is stored under
        /// the empty string.
        /// </summary>
        private readonly IDictionary<string, Queue<ILoopScrollViewCell>> _reusedCellPool = 
            new Dictionary<string, Queue<ILoopScrollViewCell>>();

        protected abstract LoopScrollRect ScrollRect { get; }
        protected abstract ILoopScrollViewDataSource DataSource { get; }

        protected virtual void Awake()
        {
            // When the application is not playing, the rect keeps the sources it already has.
            if (!Application.isPlaying)
            {
                return;
            }

            ScrollRect.dataSource = new LoopScrollViewCellDataSource(this);
            ScrollRect.prefabSource = new LoopScrollViewCellPrefabSource(this);
        }
        
        private void EnqueueReusableCell([NotNull] ILoopScrollViewCell viewCell)
        {
            Queue<ILoopScrollViewCell> reusableCellQueue;
            var key = viewCell.ReuseIdentifier ?? string.Empty;
            if (!_reusedCellPool.ContainsKey(key))
            {
                reusableCellQueue = new Queue<ILoopScrollViewCell>();
                _reusedCellPool.Add(key, reusableCellQueue);
            }
            else
            {
                reusableCellQueue = _reusedCellPool[key];
            }

            reusableCellQueue.Enqueue(viewCell);
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
            // Inactive objects skip the update; otherwise the scroll update is passed to
            // TaskUtil.RunSafeInMainThread instead of being called directly.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            TaskUtil.RunSafeInMainThread(UpdateScroll);
        }
        
        public ILoopScrollViewCell DequeueReusableCell(string withIdentifier = null)
        {
            var key = withIdentifier ?? string.Empty;
            if (!_reusedCellPool.ContainsKey(key))
            {
                return null;
            }

            var reusableCellQueue = _reusedCellPool[key];
            // Returns null both for an unknown identifier and for an empty queue, so the caller
            // must create a new cell in either case.
            return reusableCellQueue.Count == 0 ? null : reusableCellQueue.Dequeue();
        }
        
        protected void BeginUpdate()
        {
            _scrollRectUpdater = new ScrollRectUpdater(ScrollRect);
        }

        /// <summary>
        /// Requires a prior BeginUpdate. The stored updater is committed and then cleared, so later
        /// requests take effect at once again.
        /// </summary>
        protected void FinishUpdate()
        {
            _scrollRectUpdater.Commit();
            _scrollRectUpdater = null;
        }

        protected void UpdateScroll()
        {
            if (_scrollRectUpdater != null)
            {
                _scrollRectUpdater.IsNeedToUpdateScroll = true;
            }
            else
            {
                var updater = new ScrollRectUpdater(ScrollRect) {IsNeedToUpdateScroll = true};
                updater.Commit();
            }                    
        }

        protected void SetCellCount(int totalCount)
        {
            var tiledView = ScrollRect;
            // A negative count is never overwritten here, and an unchanged count does nothing.
            if (tiledView.totalCount < 0)
            {
                return;
            }
            if (tiledView.totalCount == totalCount)
            {
                return;
            }

            var previousValue = tiledView.totalCount;
            tiledView.totalCount = totalCount;

            // Going from zero items, or down to zero, refills the cells; any other change only
            // updates the scroll.
            if (previousValue == 0 || totalCount == 0)
            {
                ScrollRect.RefillCells();
            }

            UpdateScroll();
        }

        protected void DidCellRemoved(int index)
        {
            var tiledView = ScrollRect;
            // The count is decreased only while it is positive, so this never takes it below zero.
            if (tiledView.totalCount > 0)
            {
                tiledView.totalCount--;
            }

            // Cells refresh only when the removed index is inside the shown range: with cells 10
            // to 19 shown, removing index 25 only updates the scroll.
            if (index >= tiledView.ItemTypeStart && index <= tiledView.ItemTypeEnd)
            {
                RefreshCells();
            }
            UpdateScroll();
        }

        protected void DidCellInserted(int index)
        {
            var tiledView = ScrollRect;
            // Unlike removal, a count of zero is also increased here, so inserting into an empty
            // list gives 1.
            if (tiledView.totalCount >= 0)
            {
                tiledView.totalCount++;
            }

            if (index >= tiledView.ItemTypeStart && index <= tiledView.ItemTypeEnd)
            {
                RefreshCells();
            }
            UpdateScroll();
        }

        protected void RefreshCells()
        {
            if (_scrollRectUpdater != null)
            {
                _scrollRectUpdater.IsNeedToRefreshCells = true;
            }
            else
            {
                var updater = new ScrollRectUpdater(ScrollRect) {IsNeedToRefreshCells = true};
                updater.Commit();
            }
            
        }

        protected void ClearCells()
        {
            ScrollRect.ClearCells();
            ScrollRect.horizontalNormalizedPosition = 0f;
            ScrollRect.verticalNormalizedPosition = 0f;
        }
        
        /// <summary>
        /// Holds pending refresh and scroll flags, so several requests in one batch lead to a
        /// single RefreshCells and at most one synthetic scroll.
        /// </summary>
        private class ScrollRectUpdater
        {
            private const float _SCROLL_STEP_THRESHOLD = 0.1f;
            
            private readonly LoopScrollRect _scrollRect;
            
            public bool IsNeedToRefreshCells;
            
            public bool IsNeedToUpdateScroll;

            public ScrollRectUpdater([NotNull] LoopScrollRect scrollRect)
            {
                _scrollRect = scrollRect;
            }

            public void Commit()
            {
                if (IsNeedToRefreshCells)
                {
                    // The old end index is kept so the code can tell whether the refresh extended
                    // the shown range.
                    var previousItemTypeEnd = _scrollRect.ItemTypeEnd;
                    RefreshCells();
                    
                    // If the refresh moved the end index forward while the start is past zero, the
                    // view jumps to the cell before ItemTypeStart. The step is the first child's
                    // height for a vertical rect, otherwise its width, and the pending scroll
                    // update is dropped.
                    if (_scrollRect.transform.childCount > 0 && previousItemTypeEnd < _scrollRect.ItemTypeEnd &&
                        _scrollRect.ItemTypeStart > 0)
                    {
                        var cellSize = _scrollRect.transform.GetChild(0).GetComponent<RectTransform>().rect;

                        _scrollRect.SrollToCell(_scrollRect.ItemTypeStart - 1,
                            _scrollRect.vertical ? cellSize.height : cellSize.width);
                        IsNeedToUpdateScroll = false;
                    }
                }

                if (IsNeedToUpdateScroll)
                {
                    UpdateScroll();
                }
            }
            
            private void UpdateScroll()
            {
                var delta = new Vector2();
                if (_scrollRect.vertical)
                {
                    delta.y = _SCROLL_STEP_THRESHOLD;
                }

                if (_scrollRect.horizontal)
                {
                    delta.x = _SCROLL_STEP_THRESHOLD;
                }
                
                // An inactive rect is left alone; otherwise layout and bounds are brought up to
                // date first, so the synthetic scroll uses current sizes.
                if (!_scrollRect.IsActive())
                {
                    return;
                }
                
                _scrollRect.EnsureLayoutHasRebuilt();
                _scrollRect.UpdateBoundsDirty(true);
                
                // A pointer scroll event with the small delta on each enabled axis is sent to
                // OnScroll, so the rect runs its own scroll handling.
                var eventData = new PointerEventData(EventSystem.current)
                {
                    scrollDelta = delta
                };
                _scrollRect.OnScroll(eventData);
            }

            private void RefreshCells()
            {
                _scrollRect.RefreshCells();
            }
        }
        
        private class LoopScrollViewCellDataSource : LoopScrollDataSource
        {
            private readonly LoopScrollViewController _parent;
            
            public LoopScrollViewCellDataSource([NotNull] LoopScrollViewController parent)
            {
                _parent = parent;
            }

            public override void ProvideData(Transform transform, int index) 
            { 
                // The cell component is taken from the object the rect passes in, and is handed
                // with its index to the subclass DataSource.
                var viewCell = transform.gameObject.GetComponent<ILoopScrollViewCell>();
                _parent.DataSource.ProvideData(viewCell, index);
            }
        }
        
        private class LoopScrollViewCellPrefabSource : LoopScrollPrefabSource
        {
            private readonly LoopScrollViewController _parent;
            private readonly Transform _poolView;
            
            public LoopScrollViewCellPrefabSource([NotNull] LoopScrollViewController parent)
            {
                _parent = parent;
                // The pool object is inactive and placed under the controller, so cells moved into
                // it are not shown.
                var pool = new GameObject("PoolOfReusedCells");
                _poolView = pool.transform;
                _poolView.SetParent(_parent.transform);
                pool.SetActive(false);
            }

            public override GameObject GetObject(int index) 
            {
                var viewCell = _parent.DataSource.ProvideCell(_parent, index);
                // Each cell the DataSource provides, new or dequeued, gets its controller set
                // before its GameObject goes to the rect.
                viewCell.Controller = _parent;

                return viewCell.View.gameObject;
            }

            public override void ReturnObject(Transform view)
            {
                var cell = view.gameObject.GetComponent<ILoopScrollViewCell>();
                if (cell == null)
                {
                    throw new System.InvalidOperationException("Cell must inherit ILoopScrollViewCell.");
                }
                _parent.EnqueueReusableCell(cell);
                view.SetParent(_poolView, false);
            }
        }
    }
}
