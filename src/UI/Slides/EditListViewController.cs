/*
 * Drives the slide list in the edit view and acts as the listener for its cells. Awake picks the
 * classic or kinetic cell prefab from the current presentation and turns off drag and drop in
 * kinetic mode. Adding, moving and duplicating slides go through UndoController with a do action
 * and an undo action. Selection and removal call SlidesManager directly. ProvideCell reuses or
 * builds cells and wires them to this controller, and ProvideData sets each cell's selection and
 * whether it may be removed.
 */
namespace TelneMex.UI.Slides
{
    using System;
    using System.Collections;
    using UI.Common.LoopScrollView;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI.Extensions;
    using Svelto.Tasks;
    using JetBrains.Annotations;

    public class EditListViewController : SlideListViewController, IAbstractEditSlideListViewCellListener
    {
        [SerializeField]
        private GameObject _basicPrefabSource;
        [SerializeField]
        private GameObject _kineticPrefabSource;
        [SerializeField]
        private ReorderableList _reorderableList;
        private GameObject _prefabSource;

        protected override void Awake()
        {
            base.Awake();

            var currentPresentation = Presentations.Presentation.Current;
            var isKineticModeEnabled = currentPresentation.IsKineticModeEnabled;

            // Kinetic presentations use the kinetic prefab and cannot be reordered by dragging.
            _prefabSource = !isKineticModeEnabled
                ? _basicPrefabSource
                : _kineticPrefabSource;

            _reorderableList.IsDraggable = !isKineticModeEnabled;
            _reorderableList.IsDropable = !isKineticModeEnabled;
        }

        [UsedImplicitly]
        public void AddSlideWithTemplate()
        {
            var collection = SlidesManager.Instance.Collection;
            // Created once outside the lambdas, so the do and undo actions refer to the same slide
            // and id.
            var slideData = new SlideData(Guid.NewGuid().ToString());
            UndoController.Singleton.ExecuteAction(
                () =>
                    {
                        collection.PushBack(slideData);

                    },

                () =>
                    {
                        collection.Remove(slideData.Id);
                    });
        }

        [UsedImplicitly]
        public void ElementDropped(ReorderableList.ReorderableListEventStruct droppedStruct)
        {
            var sourceCell = droppedStruct.SourceObject.GetComponent<AbstractEditSlideListViewCell>();
            var slideCollection = SlidesManager.Instance.Collection;
            var slideId = sourceCell.Content.Id;
            var fromPosition = sourceCell.Content.Order;
            // The move is taken as the difference between the drop and source indexes, then
            // applied to the slide's own Order rather than used as an absolute index.
            var toPositionWithoutOffset = droppedStruct.ToIndex - droppedStruct.FromIndex;
            // For a cloned drag, a forward move counts one less and the dropped clone is
            // destroyed; e.g. from index 2 to 5 gives offset 3, reduced to 2.
            if (droppedStruct.IsAClone)
            {
                if (toPositionWithoutOffset > 0)
                    --toPositionWithoutOffset;
                Destroy(droppedStruct.DroppedObject);
            }
            // Example: a slide at Order 4 dragged back by 2 moves to 2, and fromPosition 4 is
            // where undo moves it back.
            var toPosition = sourceCell.Content.Order + toPositionWithoutOffset;
            UndoController.Singleton.ExecuteAction(() =>
            {
                slideCollection.Move(slideId, toPosition);
            },
                () =>
                {
                    slideCollection.Move(slideId, fromPosition);
                },
                (e) =>
                {
                    SheduleRefreshCells().ThreadSafeRunOnSchedule(StandardSchedulers.lateScheduler);
                    Debug.LogException(e);
                });
        }

        private IEnumerator SheduleRefreshCells()
        {
            yield return new WaitForEndOfFrame();
            ScrollRect.RefreshCells();
        }

        public void DoSelect(AbstractEditSlideListViewCell sender)
        {
            var slidesManager = SlidesManager.Instance;
            slidesManager.SetSelectedSlideIdentifier(sender.Content.Id);
            // Refreshing lets ProvideData recompute each visible cell's selection state.
            ScrollRect.RefreshCells();
        }

        public void DoDublicate(AbstractEditSlideListViewCell sender)
        {
            var collection = SlidesManager.Instance.Collection;
            // The clone's order is set one past the source's, and the same clone object serves
            // both the insert and its undo.
            var cloneSlide = collection.CloneSlide(sender.Content.Id);
            cloneSlide.DidChangeOrder(cloneSlide.Order + 1);
            UndoController.Singleton.ExecuteAction(
                () =>
                    {
                        collection.Insert(cloneSlide);
                    },

                () =>
                    {
                        collection.Remove(cloneSlide.Id);
                    });
        }

        public void DoRemove(AbstractEditSlideListViewCell sender)
        {
            var slidesManager = SlidesManager.Instance;
            // Deletion goes through SlidesManager's request rather than through UndoController
            // here.
            slidesManager.RequestDeleteSlide(slidesManager.Collection.GetSlideController(sender.Content.Id));
        }

        public override ILoopScrollViewCell ProvideCell(LoopScrollViewController loopScroll, int index)
        {
            var cell = loopScroll.DequeueReusableCell() as AbstractEditSlideListViewCell;
            // Recycled cells already have their listener and thumbnails from when they were built.
            if (cell != null)
                return cell;
            var cellObject = Instantiate<GameObject>(_prefabSource);
            cell = cellObject.GetComponent<AbstractEditSlideListViewCell>();
            if (cell == null)
                throw new InvalidOperationException("The prefab of EditSlideListViewCell is broken.");
            // New cells start unselected and report their events to this controller.
            cell.SetSelected(false);
            cell.Init(DefaultThumbnails);
            cell.Listener = this;
            return cell;
        }

        public override void ProvideData(ILoopScrollViewCell sender, int index)
        {
            base.ProvideData(sender, index);
            var cell = (AbstractEditSlideListViewCell) sender;
            var content = cell.Content;
            var slidesManager = SlidesManager.Instance;
            // Selection is decided by reference against the selected slide data object.
            cell.SetSelected(ReferenceEquals(slidesManager.SelectedSlideData, content));

            // The slide at Order 0 cannot be removed. In kinetic cells only the last slide can be
            // removed, e.g. with 5 slides only Order 4.
            var canBeRemoved = content.Order > 0;
            if (sender is KineticSlideListViewCell)
                canBeRemoved = (canBeRemoved && content.Order == SlidesManager.Instance.Collection.Count - 1);
            cell.SetActiveRemoveButton(canBeRemoved);
        }
    }
}
