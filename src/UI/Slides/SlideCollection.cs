/*
 * Owns the slide controllers in display order and creates or destroys each slide's scene objects
 * (controller, background and watermark layer) from the manager's prefabs and layers. Every change
 * to the list renumbers the slides through DidChangeOrder and records installs, uninstalls and
 * updates on the manager's current SlideEvent, which the manager sends out later. When a slide is
 * added, its elements are rebuilt from its stored ElementJson with undo recording turned off. When
 * a slide is removed or cloned, its elements are serialized back into ElementJson, so removed data
 * can be inserted again with its elements. Lookups by id throw when the id is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelneMex.EditingFrame;
using TelneMex.Models.ScrollUpText;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.SlideElements.Datas;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TelneMex.UI.Slides
{
    /// <summary>
    /// The slides in their order, each built (its controller, background, watermark layer and elements)
    /// when it enters the collection.
    /// </summary>
    public class SlideCollection : ISlideCollection
    {
        private readonly SlidesManager _owner;
        private readonly List<SlideController> _slides = new List<SlideController>();

        internal SlideCollection(SlidesManager owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Built fresh on each read, so it is a snapshot in the current slide order.
        /// </summary>
        public SlideData[] OrderedData => _slides.Select(slide => slide.Data).ToArray();

        /// <summary>
        /// The getter also writes to the data. Slides on the timeline are laid end to end in order,
        /// each starting where the previous one ended, and the last one is stretched or shrunk to
        /// end at the presentation length. For example, durations 3 and 4 with a length of 10 give
        /// start times 0 and 3, and the last duration becomes 7.
        /// </summary>
        public SlideData[] InstalledData
        {
            get
            {
                var installed = OrderedData.Where(data => data.IsOnTimeline).ToArray();
                var startTime = 0f;
                foreach (var data in installed)
                {
                    data.StartTime = startTime;
                    startTime += data.Duration;
                }
                if (installed.Length > 0)
                {
                    var last = installed[installed.Length - 1];
                    last.Duration = Presentation.Current.PresentationLength - last.StartTime;
                }
                return installed;
            }
        }

        /// <summary>
        /// Returns a copy, so callers may change the collection while iterating over it.
        /// </summary>
        public IEnumerable<SlideController> AllSlideControllers => _slides.ToArray();

        public int Count => _slides.Count;

        public void PushBack(SlideData data)
        {
            Add(data, _slides.Count);
        }

        public void PushBack(SlideData[] dataList)
        {
            foreach (var data in dataList)
                PushBack(data);
        }

        /// <summary>
        /// The stored order is clamped, so an order beyond the end appends and a negative one
        /// inserts first. Undoing a deletion in SlidesManager inserts the data back here, at the
        /// position its Order still holds.
        /// </summary>
        public void Insert(SlideData data)
        {
            Add(data, Mathf.Clamp(data.Order, 0, _slides.Count));
        }

        private void Add(SlideData data, int position)
        {
            // The slide keeps references to its background and watermark layer, so Remove and
            // Clear can destroy them along with it.
            var slide = Object.Instantiate(_owner.SlidePrefab, _owner.SlidesLayer, false).GetComponent<SlideController>();
            var background = Object.Instantiate(_owner.BackgroundPrefab, _owner.BackgroundsLayer, false);
            background.name = "Background";
            var watermarkLayer = Object.Instantiate(_owner.WatermarkLayerPrefab, _owner.WatermarksLayer, false);
            watermarkLayer.name = "WatermarkLayer";
            slide.SetBackgroundObject(background);
            slide.SetWatermarkLayer(watermarkLayer);

            // The new slide's Data is still null at this point, so DidChangeOrder skips it through
            // ?. and the explicit data.DidChangeOrder(position) is what gives the new data its
            // order.
            _slides.Insert(position, slide);
            data.DidChangeOrder(position);
            DidChangeOrder();
            slide.InitializeData(data);
            // New slides start hidden. SetSelectedSlideIdentifier is what shows one.
            slide.SetVisible(false);
            RestoreElements(slide);

            if (data.IsOnTimeline)
                _owner.LastSlideEvent.DidInstall(data);
            // Queues a thumbnail render and an update entry for the new slide. The manager sends
            // the event itself later.
            _owner.ForceUpdateSlide(data);
        }

        private void RestoreElements(SlideController slide)
        {
            var data = slide.Data;
            if (data.ElementJson == null)
                return;

            // Undo recording is off while the elements are rebuilt. The finally block turns it
            // back on even when an entry fails.
            UndoController.Singleton.SetEnabled(false);
            try
            {
                foreach (var element in data.ElementJson)
                {
                    var elementData = (Hashtable) element["ElementData"];
                    var transformData = TransformData.FromObject((IDictionary) element["ElementTransform"]);
                    switch ((string) elementData[BaseSlideElement.TYPE_PROPERTY_NAME])
                    {
                        case nameof(SlideElementType.Text):
                            _owner.AllElements.Add(slide.AddText(_owner.TextPrefab, new TextElementData(elementData), transformData));
                            break;
                        case nameof(SlideElementType.Image):
                            _owner.AllElements.Add(slide.AddImage(_owner.ImagePrefab, new ImageElementData(elementData), transformData));
                            break;
                        case nameof(SlideElementType.Watermark):
                            _owner.AllElements.Add(slide.AddWatermark(_owner.WatermarkPrefab, new WatermarkElementData(elementData), transformData));
                            break;
                        // Scroll-up text is created through its data class by slide id, rather
                        // than being added to the slide and the all-elements list.
                        case nameof(SlideElementType.ScrollUpText):
                            ScrollUpTextElementData.Create(data.Id, elementData, transformData);
                            break;
                        default:
                            Debug.LogError(Constants.UNKNOWN_ELEMENT_TYPE);
                            break;
                    }
                }
            }
            finally
            {
                UndoController.Singleton.SetEnabled(true);
            }
            // Cleared so that a later Add of the same data does not rebuild the elements a second
            // time. Remove and CloneSlide fill it again.
            data.ElementJson = null;
        }

        public void Remove(string uniqueIdentifier)
        {
            var slide = GetSlideController(uniqueIdentifier);
            // Elements are serialized into the slide's data before the slide is destroyed, so
            // inserting the same data again restores them.
            slide.Data.ElementJson = slide.ToJson();
            foreach (var element in slide.ElementList)
                _owner.RemoveElementFromListOfAllElements(element);
            // A selected element that belongs to this slide is deselected, so the selection does
            // not point at a destroyed object.
            if (_owner.SelectedObject != null && slide.ElementList.Contains(_owner.SelectedObject as BaseSlideElementController))
                _owner.SelectedObject = null;

            var position = _slides.IndexOf(slide);
            _slides.RemoveAt(position);
            Object.Destroy(slide.BackgroundObject);
            Object.Destroy(slide.WatermarkLayer.gameObject);
            Object.Destroy(slide.gameObject);
            DidChangeOrder();

            if (slide.Data.IsOnTimeline)
                _owner.LastSlideEvent.DidUninstall(slide.Data);
            _owner.LastSlideEvent.DidUpdate(slide.Data);
            // When the removed slide was selected, the slide that took its place is selected, or
            // the new last slide if the removed one was last. For example, removing index 2 of 3
            // leaves 2 slides and selects min(2, 1) = 1. When no slide remains, the selection is
            // left unchanged.
            if (_owner.SelectedSlideIdentifier == uniqueIdentifier && _slides.Count > 0)
                _owner.SetSelectedSlideIdentifier(_slides[Mathf.Min(position, _slides.Count - 1)].Data.Id);
        }

        public void Move(string uniqueIdentifier, int toPosition)
        {
            // Both bounds refer to the current list, so the last valid target is Count - 1.
            if (toPosition < 0 || toPosition >= _slides.Count)
                throw new ArgumentOutOfRangeException(nameof(toPosition), toPosition, "The slide can't be moved outside the list.");

            var slide = GetSlideController(uniqueIdentifier);
            _slides.Remove(slide);
            _slides.Insert(toPosition, slide);
            DidChangeOrder();

            // Moving an installed slide records it as installed again, and every slide is marked
            // as updated.
            if (slide.Data.IsOnTimeline)
                _owner.LastSlideEvent.DidInstall(slide.Data);
            foreach (var data in OrderedData)
                _owner.LastSlideEvent.DidUpdate(data);
        }

        /// <summary>
        /// Only the flag and the duration change here. Start times are recomputed by InstalledData
        /// on its next read.
        /// </summary>
        public void Install(string uniqueIdentifier, float withDuration)
        {
            var data = GetSlideData(uniqueIdentifier);
            data.IsOnTimeline = true;
            data.Duration = withDuration;
            _owner.LastSlideEvent.DidInstall(data);
        }

        public void Uninstall(string uniqueIdentifier)
        {
            var data = GetSlideData(uniqueIdentifier);
            data.IsOnTimeline = false;
            data.Duration = 0f;
            _owner.LastSlideEvent.DidUninstall(data);
        }

        public SlideData CloneSlide(string uniqueIdentifier)
        {
            var source = GetSlideController(uniqueIdentifier);
            // Returns data only. Adding it through PushBack or Insert is what builds the slide and
            // rebuilds its elements from ElementJson, where each element has been given a new ID
            // so it is not shared with the source.
            var clone = source.Data.Clone(Guid.NewGuid().ToString());
            clone.ElementJson = source.ToJson();
            foreach (var element in clone.ElementJson)
                ((Hashtable) element["ElementData"])["ID"] = Guid.NewGuid().ToString();
            return clone;
        }

        public SlideData GetSlideData(string uniqueIdentifier)
        {
            return GetSlideController(uniqueIdentifier).Data;
        }

        public SlideController GetSlideController(string uniqueIdentifier)
        {
            return _slides.First(slide => slide.Data.Id == uniqueIdentifier);
        }

        public bool Contains(string uniqueIdentifier)
        {
            return _slides.Any(slide => slide.Data.Id == uniqueIdentifier);
        }

        public void Perform(Action<SlideController> action, string slideWithId)
        {
            action(GetSlideController(slideWithId));
        }

        /// <summary>
        /// Runs the action at once and always reports true.
        /// </summary>
        public bool Schedule(Action<SlideController> action, string slideWithId)
        {
            Perform(action, slideWithId);
            return true;
        }

        public void Cancel(Action<SlideController> action, string slideWithId)
        {
        }

        /// <summary>
        /// Each entry pairs the slide's data object with its serialized elements, in slide order.
        /// </summary>
        public Hashtable[] ToJson()
        {
            return _slides.Select(slide => new Hashtable
            {
                { SlideController.SLIDE_DATA_PROPERTY_NAME, slide.Data.ToObject() },
                { SlideController.ELEMENT_LIST_PROPERTY_NAME, slide.ToJson() }
            }).ToArray();
        }

        /// <summary>
        /// Only the scene objects and the list are dropped; no slide events are recorded.
        /// </summary>
        internal void Clear()
        {
            foreach (var slide in _slides)
            {
                Object.Destroy(slide.BackgroundObject);
                Object.Destroy(slide.WatermarkLayer.gameObject);
                Object.Destroy(slide.gameObject);
            }
            _slides.Clear();
        }

        private void DidChangeOrder()
        {
            for (var i = 0; i < _slides.Count; i++)
            {
                // Slide objects are renamed Slide1, Slide2 and so on after their new positions.
                // Slides whose data is still null are skipped.
                _slides[i].Data?.DidChangeOrder(i);
                _slides[i].name = "Slide" + (i + 1);
            }
        }
    }
}
