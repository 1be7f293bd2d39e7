/*
 * Owns the open presentation's slides: the SlideCollection, the selected slide id and selected
 * object, a flat list of element controllers, and the static events other views subscribe to.
 * Changes made during a frame accumulate in LastSlideEvent and in the set of slides whose
 * thumbnails need rendering. LateUpdate renders those thumbnails, then hands the finished event to
 * OnSlideEvent and starts a new one. Start loads the presentation and, when it has no slides,
 * creates one from the design template, puts it on the timeline for the full length and selects
 * it. Text edits, transition changes and slide deletion register undo and redo pairs; adding an
 * image or a watermark does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.DesignTemplates;
using TelneMex.EditingFrame;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.SlideElements.Datas;
using TelneMex.UI.Alerts;
using TelneMex.UI.Layers;
using UnityEngine;

namespace TelneMex.UI.Slides
{
    /// <summary>
    /// The slides of the open presentation: the collection, the selected slide and element, the slide
    /// events gathered over a frame and the thumbnails asked for.
    /// </summary>
    public class SlidesManager : MonoBehaviour
    {
        /// <summary>
        /// Design size of a slide, used by FitToSlide to shrink imported pictures.
        /// </summary>
        private const float _SLIDE_WIDTH = 1280f;
        private const float _SLIDE_HEIGHT = 720f;

        public static SlidesManager Instance { get; private set; }

        /// <summary>
        /// Static delegates shared by all subscribers. OnSlideEvent receives one batched SlideEvent
        /// per frame in which something changed.
        /// </summary>
        public static Action<SlideEvent> OnSlideEvent;
        public static Action<SelectableObject> OnObjectSelectedEvent;
        public static Action<SelectableObject> OnObjectSelectedRepeatedlyEvent;
        public static Action OnElementAddedToSlide;
        public static Action OnElementRemovedFromSlide;

        [SerializeField] private GameObject _slidePrefab;
        [SerializeField] private GameObject _backgroundPrefab;
        [SerializeField] private GameObject _watermarkLayerPrefab;
        [SerializeField] private Transform _backgroundsLayer;
        [SerializeField] private Transform _slidesLayer;
        [SerializeField] private Transform _watermarksLayer;
        [SerializeField] private GameObject _textPrefab;
        [SerializeField] private GameObject _imagePrefab;
        [SerializeField] private WatermarkElement _watermarkPrefab;

        private readonly List<BaseSlideElementController> _allElements = new List<BaseSlideElementController>();
        private readonly List<SlideData> _slidesToRender = new List<SlideData>();
        private SlideCollection _collection;
        private string _selectedSlideIdentifier;
        private SelectableObject _selectedObject;
        private SlideEvent _lastSlideEvent = new SlideEvent();

        public ISlideCollection Collection => _collection;

        internal GameObject SlidePrefab => _slidePrefab;
        internal GameObject BackgroundPrefab => _backgroundPrefab;
        internal GameObject WatermarkLayerPrefab => _watermarkLayerPrefab;
        internal Transform BackgroundsLayer => _backgroundsLayer;
        internal Transform SlidesLayer => _slidesLayer;
        internal Transform WatermarksLayer => _watermarksLayer;
        internal GameObject TextPrefab => _textPrefab;
        internal GameObject ImagePrefab => _imagePrefab;
        internal WatermarkElement WatermarkPrefab => _watermarkPrefab;

        public string SelectedSlideIdentifier => _selectedSlideIdentifier;

        public SlideController SelectedSlide =>
            _selectedSlideIdentifier != null && _collection.Contains(_selectedSlideIdentifier)
                ? _collection.GetSlideController(_selectedSlideIdentifier)
                : null;

        public SlideData SelectedSlideData => SelectedSlide != null ? SelectedSlide.Data : null;

        public SelectableObject SelectedObject
        {
            get => _selectedObject;
            // OnObjectSelectedRepeatedlyEvent fires on every assignment, even of the same object.
            // The previous object loses focus, and OnObjectSelectedEvent fires, only when the
            // selection actually changes. Assigning null deselects.
            set
            {
                var previous = _selectedObject;
                _selectedObject = value;
                OnObjectSelectedRepeatedlyEvent?.Invoke(value);
                if (previous != value)
                {
                    if (previous != null)
                        previous.OnLostFocus();
                    OnObjectSelectedEvent?.Invoke(value);
                }
            }
        }

        public bool BulkAction
        {
            // The flag is kept in main storage as the presence of a BulkStatus entry rather than
            // in a field, so everything reading that storage sees it.
            get => Configuration.MainStorage.Contains<BulkStatus>();
            set
            {
                if (value)
                    Configuration.MainStorage.Put(new BulkStatus());
                else
                    Configuration.MainStorage.Remove<BulkStatus>();
            }
        }

        public SlideEvent LastSlideEvent => _lastSlideEvent;

        public IList<BaseSlideElementController> AllElements => _allElements;

        private void Awake()
        {
            Instance = this;
            _collection = new SlideCollection(this);
            Presentation.Current.SetSlidesManager(this);
            // Subscribed here and removed in OnDestroy, so the Delete key acts only while this
            // manager exists.
            HotKeysManager.OnDeletePressed += OnDeletePressed;
            // The bulk toggle starts off, so a bulk status left from the last run goes.
            BulkAction = false;
        }

        private void Start()
        {
            var presentation = Presentation.Current;
            presentation.Load();
            // A presentation that loads with slides needs nothing more. The default slide below is
            // created only for an empty one.
            if (_collection.Count > 0)
                return;

            var container = presentation.Container;
            // templateId is null when no design settings are stored. When the container lacks a
            // template under that id, CopyPattern is called with the id for both arguments.
            var templateId = container.Contains<DesignSettingsData>() ? container.Get<DesignSettingsData>().TemplateId : null;
            if (!container.Contains<DesignTemplate>(templateId))
                presentation.CopyPattern(templateId, templateId);

            var data = new SlideData(Guid.NewGuid().ToString()) { TemplateId = templateId };
            _collection.PushBack(data);
            // Installing with the whole presentation length makes the single slide fill the
            // timeline.
            _collection.Install(data.Id, presentation.PresentationLength);
            SetSelectedSlideIdentifier(data.Id);
        }

        private void OnDestroy()
        {
            HotKeysManager.OnDeletePressed -= OnDeletePressed;
        }

        private void LateUpdate()
        {
            // The pending list is copied and cleared before rendering, so requests added while
            // rendering go into the next frame's batch rather than the list being iterated.
            var slides = _slidesToRender.ToArray();
            _slidesToRender.Clear();
            // Slides removed since their request are skipped, because GetSlideController would
            // throw for them.
            foreach (var data in slides.Where(item => _collection.Contains(item.Id)))
                _collection.GetSlideController(data.Id).UpdateThumbnail();

            if (_lastSlideEvent.IsEmpty)
                return;
            // The event is swapped out before the handlers run, so changes the handlers make land
            // in the next frame's event.
            var slideEvent = _lastSlideEvent;
            _lastSlideEvent = new SlideEvent();
            OnSlideEvent?.Invoke(slideEvent);
        }

        public void SetPresentation(Presentation presentation)
        {
            // Drops the selection, the element list and every slide object. Slide events already
            // recorded stay pending.
            SelectedObject = null;
            _selectedSlideIdentifier = null;
            _allElements.Clear();
            _collection.Clear();
        }

        /// <summary>
        /// Shows only the chosen slide and hides every other one, clears the selected object, and
        /// marks the pending event as a selection. The id must exist, or GetSlideController throws.
        /// </summary>
        public void SetSelectedSlideIdentifier(string uniqueIdentifier)
        {
            _selectedSlideIdentifier = uniqueIdentifier;
            foreach (var slide in _collection.AllSlideControllers.Where(slide => slide.Data.Id != uniqueIdentifier))
                slide.SetVisible(false);
            _collection.GetSlideController(uniqueIdentifier).SetVisible();

            SelectedObject = null;
            _lastSlideEvent.IsSlideBecameSelected = true;
            LayersControler.Instance.UpdateElementOrderAccordition();
        }

        public void ForceUpdateSlide(SlideData data)
        {
            // A null argument marks every slide in order. Each slide is queued for at most one
            // thumbnail render per frame, however often it is requested.
            foreach (var item in data == null ? _collection.OrderedData : new[] { data })
            {
                if (!_slidesToRender.Contains(item))
                    _slidesToRender.Add(item);
                _lastSlideEvent.DidUpdate(item);
            }
        }

        public void RequestDeleteSlide(SlideController slide)
        {
            var data = slide.Data;
            // Deletion happens only when the first button of the yes/no alert is chosen. The undo
            // action inserts the captured data back, and Remove has already stored the slide's
            // elements in that data.
            Alert.Build(AlertType.YesNo)
                .SetTitle(Constants.TITLE_DELETE_SLIDE_CELL)
                .SetText(Constants.MESSAGE_DELETE_SLIDE_CELL)
                .SetFirstButtonCallback(() => UndoController.Singleton.ExecuteAction(
                    () => _collection.Remove(data.Id),
                    () => _collection.Insert(data)))
                .Display();
        }

        public void RemoveElementFromListOfAllElements(BaseSlideElementController element)
        {
            _allElements.Remove(element);
        }

        public void ScaleLayers(float factor)
        {
            var scale = new Vector3(factor, factor, 1f);
            _backgroundsLayer.localScale = scale;
            _slidesLayer.localScale = scale;
            _watermarksLayer.localScale = scale;
        }

        private void OnDeletePressed()
        {
            // Delete acts only on a selected slide element that has a removal handler; other
            // selectable objects are ignored.
            var element = SelectedObject as BaseSlideElementController;
            if (element != null && element.OnRemove != null)
                element.OnRemove();
        }

        private static BaseSlideElementController FindElement(SlideController slide, string uniqueIdentifier)
        {
            return slide.ElementList.First(item => item.Data.UniqueIdentifier == uniqueIdentifier);
        }

        public void AddText()
        {
            // The slide id, data and transform are captured once, so redo recreates the element
            // with the same unique identifier that undo looks up.
            var slideId = SelectedSlideData.Id;
            var data = new TextElementData();
            var transformData = new TransformData(_textPrefab.GetComponent<RectTransform>());
            UndoController.Singleton.Add(
                () =>
                {
                    var slide = _collection.GetSlideController(slideId);
                    // Undo takes the element off the flat list first, while FindElement can still
                    // find it on the slide.
                    RemoveElementFromListOfAllElements(FindElement(slide, data.UniqueIdentifier));
                    slide.RemoveElement(data.UniqueIdentifier);
                },
                () => AddText(slideId, data, transformData));
            AddText(slideId, data, transformData);
        }

        private void AddText(string slideId, TextElementData data, TransformData transformData)
        {
            var element = _collection.GetSlideController(slideId).AddText(_textPrefab, data, transformData);
            _allElements.Add(element);
            // The new text element becomes the selection.
            SelectedObject = element;
        }

        public void OnEndEditText(string uniqueIdentifier, string text)
        {
            var element = _allElements.OfType<TextElementController>().First(item => item.Data.UniqueIdentifier == uniqueIdentifier);
            var oldText = ((TextElementData) element.Data).Text;
            // An edit that leaves the text unchanged creates no undo entry.
            if (oldText == text)
                return;

            // Only ids are captured, and the element is looked up again on each undo or redo. The
            // change therefore still applies if the slide's objects were recreated in between, as
            // happens when a deleted slide is inserted back.
            var slideId = element.ParentSlideController.Data.Id;
            void ChangeText(string value)
            {
                var slide = _collection.GetSlideController(slideId);
                ((TextElementController) FindElement(slide, uniqueIdentifier)).ChangeText(value);
                slide.RequestThumbnailRender();
            }
            UndoController.Singleton.ExecuteAction(() => ChangeText(text), () => ChangeText(oldText));
        }

        public void ChangeListMarker(ListMarkerType markerType)
        {
            var element = SelectedObject as TextElementController;
            // Only a selected text element is affected. The old and new marker types are both
            // recorded, even when they are equal.
            if (element == null)
                return;

            var oldMarkerType = ((TextElementData) element.Data).MarkerType;
            UndoController.Singleton.ExecuteAction(() => element.ChangeListMarker(markerType), () => element.ChangeListMarker(oldMarkerType));
        }

        public void SetTransitionName(string name)
        {
            // Changes the transition of the selected slide. Undo and redo change the captured data
            // object directly.
            var data = SelectedSlideData;
            var oldName = data.TransitionAnimationName;
            if (oldName == name)
                return;

            UndoController.Singleton.ExecuteAction(() => data.TransitionAnimationName = name, () => data.TransitionAnimationName = oldName);
        }

        public void AddImage(int width, int height, string textureIdentifier)
        {
            var data = new ImageElementData { TextureIdentifier = textureIdentifier };
            // Image additions go straight to the selected slide and the flat list, without an undo
            // entry.
            _allElements.Add(SelectedSlide.AddImage(_imagePrefab, data, FitToSlide(width, height)));
        }

        public void AddWatermark(int width, int height, string textureIdentifier)
        {
            var slide = SelectedSlide;
            // When the slide already has a watermark, that element is reused with the new texture,
            // full opacity and a fitted transform.
            if (slide.Watermark != null)
            {
                var data = (WatermarkElementData) slide.Watermark.Data;
                data.TextureIdentifier = textureIdentifier;
                data.Opacity = 1f;
                slide.UpdateWatermark(data, FitToSlide(width, height));
                return;
            }

            var watermarkData = new WatermarkElementData { TextureIdentifier = textureIdentifier, Opacity = 1f };
            _allElements.Add(slide.AddWatermark(_watermarkPrefab, watermarkData, FitToSlide(width, height)));
        }

        private static TransformData FitToSlide(int width, int height)
        {
            // The scale never exceeds 1, so small pictures keep their size and larger ones shrink
            // to fit both slide dimensions. For example, 2560 x 1080 gives min(1, 0.5, 0.667) =
            // 0.5, which yields a 1280 x 540 element centred on the slide.
            var scale = Mathf.Min(1f, _SLIDE_WIDTH / width, _SLIDE_HEIGHT / height);
            var center = new Vector2(0.5f, 0.5f);
            return new TransformData
            {
                Width = width * scale,
                Height = height * scale,
                RectPosition = Vector2.zero,
                MinAnchor = center,
                MaxAnchor = center
            };
        }
    }
}
