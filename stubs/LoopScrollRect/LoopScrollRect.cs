// Stand-in for the LoopScrollRect library (namespace UnityEngine.UI: LoopScrollRect, LoopScrollDataSource,
// LoopScrollPrefabSource), headless: instead of keeping only the visible cells, it keeps a cell for every
// index 0..totalCount-1 under content, in index order. RefillCells returns every cell and provides them
// anew (prefabSource.GetObject, then dataSource.ProvideData); RefreshCells and a scroll first add or drop
// cells at the end to match totalCount, RefreshCells then provides the data of every cell again. After each
// change of the cells the content's HorizontalLayoutGroup lays them out at once (Unity does it at the frame's end).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LoopScrollDataSource
    {
        public abstract void ProvideData(Transform transform, int idx);
    }

    public abstract class LoopScrollPrefabSource
    {
        public abstract GameObject GetObject(int index);

        public abstract void ReturnObject(Transform trans);
    }

    public abstract class LoopScrollRect : UIBehaviour, IScrollHandler
    {
        [NonSerialized] public LoopScrollPrefabSource prefabSource;
        [NonSerialized] public LoopScrollDataSource dataSource;
        public int totalCount;
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public float scrollSensitivity = 1f;

        protected float threshold;
        protected int directionSign;
        protected GridLayoutGroup m_GridLayout;
        private int _itemTypeStart, _itemTypeEnd;

        /// <summary>Index of the first cell under content.</summary>
        public int ItemTypeStart => _itemTypeStart;

        /// <summary>Index after the last cell under content.</summary>
        public int ItemTypeEnd => _itemTypeEnd;

        protected float contentSpacing => m_GridLayout != null ? Mathf.Abs(GetDimension(m_GridLayout.spacing)) : 0;

        protected abstract float GetSize(RectTransform item);

        protected abstract float GetDimension(Vector2 vector);

        protected abstract Vector2 GetVector(float value);

        /// <summary>The library's viewport-driven item update; the headless list keeps every cell and does not call it.</summary>
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected override void Awake()
        {
            base.Awake();
            m_GridLayout = content != null ? content.GetComponent<GridLayoutGroup>() : null;
        }

        private RectTransform View => viewport != null ? viewport : (RectTransform)transform;

        public float horizontalNormalizedPosition
        {
            get => UiScroll.GetNormalized(View, content, 0);
            set
            {
                if (content != null) UiScroll.SetNormalized(View, content, 0, value);
            }
        }

        public float verticalNormalizedPosition
        {
            get => UiScroll.GetNormalized(View, content, 1);
            set
            {
                if (content != null) UiScroll.SetNormalized(View, content, 1, value);
            }
        }

        public void ClearCells()
        {
            RemoveCells();
            totalCount = 0;
        }

        public void RefillCells()
        {
            RemoveCells();
            FillCells();
        }

        private void RemoveCells()
        {
            while (_itemTypeEnd > _itemTypeStart) DeleteItemAtEnd();
            _itemTypeStart = _itemTypeEnd = 0;
        }

        public void RefreshCells()
        {
            FillCells();
            for (int i = 0; i < _itemTypeEnd - _itemTypeStart; i++) dataSource.ProvideData(content.GetChild(i), _itemTypeStart + i);
            LayOut();
        }

        /// <summary>Scrolls so that the cell of <paramref name="index"/> is in view (at once, whatever the speed).</summary>
        public void SrollToCell(int index, float speed)
        {
            if (totalCount <= 1) return;
            float p = Mathf.Clamp01((float)index / (totalCount - 1));
            if (vertical) verticalNormalizedPosition = 1 - p;
            else horizontalNormalizedPosition = p;
        }

        /// <summary>The layout follows each change of the cells at once: nothing to rebuild.</summary>
        public void EnsureLayoutHasRebuilt() { }

        public void UpdateBoundsDirty(bool updateItems)
        {
            if (updateItems) FillCells();
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null) return;
            UiScroll.Scroll(content, data, horizontal, vertical, scrollSensitivity);
            FillCells();
        }

        private void FillCells()
        {
            if (content == null || prefabSource == null || dataSource == null) return;
            int count = Math.Max(totalCount, 0);
            while (_itemTypeStart > 0) NewItemAtStart();
            while (_itemTypeEnd < count) NewItemAtEnd();
            while (_itemTypeEnd > count) DeleteItemAtEnd();
            LayOut();
        }

        private void LayOut() => content.GetComponent<HorizontalLayoutGroup>()?.SetLayoutHorizontal();

        protected float NewItemAtStart()
        {
            if (_itemTypeStart <= 0) return 0;
            _itemTypeStart--;
            return GetSize(ProvideItem(_itemTypeStart));
        }

        protected float NewItemAtEnd()
        {
            if (totalCount >= 0 && _itemTypeEnd >= totalCount) return 0;
            var item = ProvideItem(_itemTypeEnd);
            _itemTypeEnd++;
            return GetSize(item);
        }

        protected float DeleteItemAtStart()
        {
            if (_itemTypeEnd <= _itemTypeStart) return 0;
            var item = (RectTransform)content.GetChild(0);
            float size = GetSize(item);
            prefabSource.ReturnObject(item);
            _itemTypeStart++;
            return size;
        }

        protected float DeleteItemAtEnd()
        {
            if (_itemTypeEnd <= _itemTypeStart) return 0;
            var item = (RectTransform)content.GetChild(_itemTypeEnd - _itemTypeStart - 1);
            float size = GetSize(item);
            prefabSource.ReturnObject(item);
            _itemTypeEnd--;
            return size;
        }

        private RectTransform ProvideItem(int index)
        {
            var item = (RectTransform)prefabSource.GetObject(index).transform;
            item.SetParent(content, false);
            item.SetSiblingIndex(index - _itemTypeStart);
            dataSource.ProvideData(item, index);
            return item;
        }
    }
}
