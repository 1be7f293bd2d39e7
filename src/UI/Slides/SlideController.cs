/*
 * Drives one slide of a Unity UI presentation: SlideController owns the slide's element objects,
 * its background and its watermark layer, while SlideData holds the slide's settings and its font
 * overrides. InitializeData must run first, because Initialize, ChangeTemplate and the text-effect
 * code all read Data. AddImage, AddText and AddWatermark create elements under a layer transform
 * and track them in one list, keeping each Data.Order equal to the element's sibling index. Adding
 * or removing an element refreshes the layers accordion and raises a SlidesManager event. Element
 * edits route to RequestThumbnailRender, which marks HasChanges so that UpdateThumbnail re-renders
 * lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneMex.Audio;
using TelneMex.Core.Data;
using TelneMex.DesignTemplates;
using TelneMex.DesignTemplates.v2;
using TelneMex.EditingFrame;
using TelneMex.Models.Audio;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.SlideElements.Datas;
using TelneMex.Templates;
using TelneMex.UI.Alerts;
using TelneMex.UI.Layers;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using WebSocketSharp;
using Object = UnityEngine.Object;

namespace TelneMex.UI.Slides
{
    public class SlideController : MonoBehaviour
    {
        public const string SLIDE_DATA_PROPERTY_NAME = "SlideData";
        public const string ELEMENT_LIST_PROPERTY_NAME = "ElementList";
        
        /// <summary>
        /// Created on first use by PlayAudioFrom, so StopAudio and PauseAudio must tolerate null.
        /// </summary>
        private AudioSource _audioSource;
        
        [SerializeField]
        [FormerlySerializedAs("background")]
        private RawImage _background;

        [SerializeField]
        [FormerlySerializedAs("elementsLayer")]
        private Transform _elementsLayer;

        [SerializeField]
        [FormerlySerializedAs("gradient")]
        private UIGradient _gradient;

        [SerializeField]
        [FormerlySerializedAs("watermarkLayer")]
        private Transform _watermarkLayer;
        
        /// <summary>
        /// Holds every element the add methods create, in creation order rather than stacking
        /// order. Image and text elements sit under _elementsLayer and watermarks under
        /// _watermarkLayer, but all of them are tracked here.
        /// </summary>
        private readonly List<BaseSlideElementController> _elementList = new List<BaseSlideElementController>();
        
        private SelectableObject _selectedObjectWhenePlayAnimation;
        
        [NotNull]
        public SlideData Data { get; private set; }
        [NotNull]
        public ICollection<BaseSlideElementController> ElementList { get { return _elementList; } }
        /// <summary>
        /// Set by AddWatermark and cleared by RemoveElement; UpdateWatermark dereferences it
        /// without a check, so a watermark must have been added first.
        /// </summary>
        public WatermarkElement Watermark { get; private set; }
        /// <summary>
        /// Allocated once by UpdateThumbnail and then reused for every later render.
        /// </summary>
        [CanBeNull]
        public Texture2D Thumbnail { get; private set; }
        /// <summary>
        /// Dirty flag for the thumbnail: RequestThumbnailRender sets it and UpdateThumbnail clears
        /// it before rendering.
        /// </summary>
        public bool HasChanges { get; set; }
        public GameObject BackgroundObject { get; private set; }
        public Transform WatermarkLayer => _watermarkLayer;

        private void Awake()
        {
            // Starting dirty makes the first UpdateThumbnail call render even if no edit has
            // happened yet.
            HasChanges = true;
        }

        private void Initialize()
        {
            // Applies the background from the stored template id first, then assigns text effects
            // to any elements already in the list.
            ChangeTemplate(Data.TemplateId);
            ApplyTextEffects();
        }

        public void InitializeData([NotNull] SlideData data)
        {
            Data = data;
            Initialize();
        }

        /// <summary>
        /// Chooses the effect source by mode. In kinetic mode each text element keeps an effect it
        /// already has, or else takes the TextFx from its own data. In other modes every text
        /// element gets the same effect loaded from the slide's TextAnimationName, which overwrites
        /// any effect it had.
        /// </summary>
        public void ApplyTextEffects()
        {
            if (_elementList == null || _elementList.Count == 0)
                return;

            if (Presentation.Current.IsKineticModeEnabled)
            {
                _elementList.ForEach(item =>
                {
                    var txtElement = item as TextElementController;
                    // Only empty effects are filled, so an effect already assigned in kinetic mode
                    // survives a re-run.
                    if (txtElement != null && txtElement.EffectJson.IsNullOrEmpty())
                        txtElement.EffectJson = ((TextElementData) txtElement.Data).TextFx;
                });
            }
            else
            {
                // Can return null, which clears the effects, or throw FileNotFoundException when
                // the resource is missing.
                var txt = LoadTextFromResourse(Data.TextAnimationName);
                foreach (var item in _elementList)
                {
                    var txtElement = item as TextElementController;
                    if (txtElement != null)
                        txtElement.EffectJson = txt;
                }
            }
            // Runs after the effects change, because speed depends on each element's animation
            // duration.
            UpdateTextAnimationSpeed();
        }
        /// <summary>
        /// Loads a TextAsset under the SlideTextEffects resources folder. An empty or null name
        /// yields null rather than an error, while a name with no matching asset throws.
        /// </summary>
        private static string LoadTextFromResourse(string path)
        {
            if (path.IsNullOrEmpty())
                return null;
            var fullPath = "SlideTextEffects/" + path;
            var txtFile = Resources.Load<TextAsset>(fullPath);
            if (txtFile == null)
                throw new FileNotFoundException("Failed to load text effect: " + fullPath);
            return txtFile.text;
        }

        /// <summary>
        /// Marks the thumbnail dirty and asks SlidesManager to refresh this slide; every element's
        /// OnHaveChages callback points here.
        /// </summary>
        public void RequestThumbnailRender()
        {
            HasChanges = true;
            
            SlidesManager.Instance.ForceUpdateSlide(Data);
        }

        public void UpdateThumbnail()
        {
            // Skips the work only when nothing changed and a texture already exists, so the first
            // call always renders.
            if (!HasChanges && Thumbnail != null)
                return;

            // The flag is cleared before rendering, so an edit made during MakeThumbnail marks the
            // slide dirty again instead of being lost.
            HasChanges = false;
            if (Thumbnail == null)
                Thumbnail = new Texture2D(Constants.THUMBNAIL_WIDTH, Constants.THUMBNAIL_HEIGHT, TextureFormat.RGB24, false);
                
            ThumbnailRenderer.Instance.MakeThumbnail(this, Thumbnail);
        }

        /// <summary>
        /// Throws when the id is unknown rather than ignoring it. On success the order of steps
        /// matters: the element leaves the list, the Watermark and selection references are
        /// cleared, and only then is the object destroyed.
        /// </summary>
        public void RemoveElement(string id)
        {
            var element = GetElement(id);
            if (element == null)
                throw new NullReferenceException(
                    "Try remove element with id " + id + " from slide " + Data.Order);
            
            _elementList.Remove(element);
            if (element is WatermarkElement)
                Watermark = null;
            if (SlidesManager.Instance.SelectedObject == element)
                SlidesManager.Instance.SelectedObject = null;
            // DestroyImmediate removes the object at once, so the sibling indices read by
            // UpdateElementsOrder just below already close the gap. A deferred Destroy would leave
            // the object counted until the end of the frame.
            DestroyImmediate(element.gameObject);

            UpdateElementsOrder();
            LayersControler.Instance.UpdateElementOrderAccordition();

            RequestThumbnailRender();

            if (SlidesManager.OnElementRemovedFromSlide != null)
                SlidesManager.OnElementRemovedFromSlide();
        }

        /// <summary>
        /// Returns the first element whose UniqueIdentifier equals the id, or null when there is
        /// none.
        /// </summary>
        private BaseSlideElementController GetElement(string id)
        {
            return _elementList.FirstOrDefault(element => element.Data.UniqueIdentifier.Equals(id));
        }

        /// <summary>
        /// Instantiates the prefab under the common elements layer, places it in the stacking order
        /// and wires its callbacks before adding it to the list.
        /// </summary>
        internal ImageElement AddImage(GameObject prefab, ImageElementData elementData, TransformData transformData)
        {
            var imageElement = Object.Instantiate(prefab, _elementsLayer, false);
            imageElement.name = "Image";
            var goController = imageElement.GetComponent<ImageElement>();
            goController.ParentSlideController = this;
            goController.ApplyData(transformData);
            // A negative Order means no saved position, so the element goes on top; otherwise it
            // is moved to the saved index.
            if (elementData.Order < 0)
                goController.transform.SetAsLastSibling();
            else
                goController.transform.SetSiblingIndex(elementData.Order);

            // Reads the index back so Order holds the position the transform actually took, rather
            // than the requested one.
            elementData.Order = goController.transform.GetSiblingIndex();
			goController.OnHaveChages = RequestThumbnailRender;
            goController.Data = elementData;
            // Removal first unregisters the element from the SlidesManager list of all elements,
            // then goes through RemoveElement, which destroys the object and renumbers the rest.
            goController.OnRemove = () =>
            {
                SlidesManager.Instance.RemoveElementFromListOfAllElements(goController);
                RemoveElement(elementData.UniqueIdentifier);
                UpdateElementsOrder();
                LayersControler.Instance.UpdateElementOrderAccordition();
            };
            _elementList.Add(goController);
            UpdateElementsOrder();
            
            LayersControler.Instance.UpdateElementOrderAccordition();

            RequestThumbnailRender();

            if (SlidesManager.OnElementAddedToSlide != null)
                SlidesManager.OnElementAddedToSlide();

            return goController;
        }

        /// <summary>
        /// Serializes elements sorted by Order, so the array index follows the stacking order. For
        /// example, elements with Order 2, 0 and 1 come out as Order 0, 1, 2. An empty slide gives
        /// an empty array.
        /// </summary>
        [NotNull]
        public Hashtable[] ToJson()
        {
            var result = new Hashtable[_elementList.Count];
            var elementList = _elementList.OrderBy(item => item.Data.Order).ToArray();
            for (var i = 0; i < elementList.Length; i++)
            {
                result[i] = elementList[i].ToJson();
            }
            return result;
        }

        /// <summary>
        /// Records the template id on Data before resolving it, so it is stored even when the type
        /// falls to the default branch. It then sets the texture or gradient for the template type
        /// and finally sizes the background RawImage.
        /// </summary>
        public void ChangeTemplate([CanBeNull] string templateId)
        {
            var container = Presentation.Current.Container;
            var templateData = container.Get<DesignTemplate>(templateId);
            Data.TemplateId = templateId;

            // Default placement stretches the background over the whole canvas; only the Image
            // case replaces it with the template's own Size.
            var imageTransform = new ImageTransform
            {
                anchorMin = Vector2.zero,
                anchorMax = Vector2.one,
                normolizedWidth = 1f,
                normolizedHeight = 1f
            };

            switch (templateData.Type)
            {
                case PatternType.Image:
                    // The gradient is switched off so the texture shows without a color overlay.
                    _gradient.enabled = false;

                    var imageData = (ImageDesignTemplate) templateData;
                    _background.texture = container.Get<Texture2D>(imageData.ImageId);
                    imageTransform = imageData.Size;
                    break;
                case PatternType.Solid:
                    _background.texture = null;

                    // The gradient is switched off while its properties change and on again
                    // afterwards, so it is re-enabled with the new values; the Gradient and
                    // Kinetic cases do the same.
                    _gradient.enabled = false;
                    _gradient.Offset = -1;
                    _gradient.StartColor = ((SolidDesignTemplate) templateData).Color;
                    _gradient.enabled = true;
                    break;
                case PatternType.Gradient:
                    _background.texture = null;

                    _gradient.enabled = false;
                    _gradient.Offset = 0;
                    _gradient.StartColor = ((GradientDesignTemplate) templateData).StartColor;
                    _gradient.EndColor = ((GradientDesignTemplate) templateData).FinishColor;
                    _gradient.enabled = true;
                    break;
				// Preset templates only swap the texture and keep full-stretch placement.
				case PatternType.Preset:
                    _gradient.enabled = false;
                    _background.texture = container.Get<Texture2D>(((PresetDesignTemplate)templateData).ImageId);
                    break;

				case PatternType.Kinetic:
					var designTemplate = (KineticDesignTemplate)templateData;
					// Kinetic templates cycle their slide list by this slide's Order: with Order 7
					// and 3 template slides, index 7 % 3 = 1 supplies the color.
					var slideIndex = Data.Order % designTemplate.Slides.Count;
                    var slide = designTemplate.Slides[slideIndex];

                    _background.texture = null;

                    _gradient.enabled = false;
                    _gradient.Offset = -1;
                    _gradient.StartColor = slide.BackgroundColor;
                    _gradient.enabled = true;
                    break;
                default:
                    // An unknown type only shows an alert; the sizing below still runs with the
                    // full-stretch default.
                    Alert.ShowErrorMessage("Unknown template was selected");
                    break;
            }

            _background.rectTransform.anchorMin = imageTransform.anchorMin;
            _background.rectTransform.anchorMax = imageTransform.anchorMax;
            // The normalized size scales the render canvas: with normolizedWidth 0.5 the width
            // becomes half of RENDER_CANVAS_WIDTH, measured against the current anchors.
            _background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, imageTransform.normolizedWidth * Constants.RENDER_CANVAS_WIDTH);
            _background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, imageTransform.normolizedHeight * Constants.RENDER_CANVAS_HEIGHT);
        }

        /// <summary>
        /// Does nothing unless the layers accordion is open. A LayoutElement preferredHeight of -1
        /// is ignored by Unity's layout, so the height is recomputed when OnAccorditionOpen runs.
        /// </summary>
        public static void UpdateElementOrderAccordition()
        {
            if (!LayersControler.Instance.AccordionElement.isOn)
                return;
            LayersControler.Instance.LayoutElementOfLayers.preferredHeight = -1;
            LayersControler.Instance.OnAccorditionOpen();
        }

        /// <summary>
        /// Keeps each Data.Order equal to the element's sibling index within its own parent layer.
        /// It must run after any insert, move or destroy, because ToJson and the add methods rely
        /// on Order.
        /// </summary>
        public void UpdateElementsOrder()
        {
            foreach (var element in ElementList)
            {
                element.Data.Order = element.transform.GetSiblingIndex();
            }
        }

        /// <summary>
        /// Play and Stop reach only text elements; other element types are untouched.
        /// </summary>
        public void Play()
        {
            foreach (var item in ElementList)
            {
                var txtElement = item as TextElementController;
                if (txtElement != null)
                    txtElement.Play();
            }
        }

        public void Stop()
        {

            foreach (var item in ElementList)
            {
                var txtElement = item as TextElementController;
                if (txtElement != null)
                    txtElement.Stop();
            }
        }

        /// <summary>
        /// Seeks all animation to the given second in two passes. Text elements get SetAnimationOn,
        /// then every element that implements ITimeControlled gets SetTime with the slide's
        /// Duration.
        /// </summary>
        public void SetAnimationOn(float second)
        {
            var textControllers = _elementList.Where(item => item is TextElementController);
            foreach (var textController in textControllers)
            {
                var txtElement = (TextElementController) textController;
                txtElement.SetAnimationOn(second);
            }
            
            foreach (var item in _elementList)
            {
                var controller = item as ITimeControlled;
                if (controller == null)
                    continue;
                controller.SetTime(second, Data.Duration);
            }
        }

        /// <summary>
        /// Seeks the slide's transition audio to the given second. Nothing happens when no audio id
        /// is set, or when second is negative or NaN, because !(second &gt;= 0f) also rejects NaN.
        /// </summary>
        public void PlayAudioFrom(float second)
        {
            if (string.IsNullOrEmpty(Data.TransitionAudioId) || !(second >= 0f))
                return;

            if (_audioSource == null)
            {
                // The AudioSource is added to this GameObject once and then reused by later calls.
                _audioSource = gameObject.AddComponent<AudioSource>();
            }
            var description = Presentation.Current.AudioManager.GetAudioDescription(Data.TransitionAudioId);
            if (description == null)
            {
                Debug.LogErrorFormat("Audio with id {0} is missed, please investigate it.", Data.TransitionAudioId);
                return;
            }
            // The clip loads asynchronously, so the seek happens inside the callback; a null clip
            // is ignored.
            CommonAudioManager.LoadStream(description, item =>
            {
                if (item.Clip == null)
                    return;
                _audioSource.clip = item.Clip;
                // Seeking past the end stops playback: with a 4 s clip, second 5 stops it instead
                // of setting time.
                if (second >= _audioSource.clip.length)
                {
                    _audioSource.Stop();
                    return;
                }
                
                // Pausing before setting time and calling Play again restarts playback from the
                // requested offset.
                _audioSource.Pause();
                _audioSource.time = second;
                _audioSource.Play();
            });
        }

        public void StopAudio()
        {
            if (_audioSource != null)
                _audioSource.Stop();
        }

        public void PauseAudio()
        {
            if (_audioSource != null && _audioSource.isPlaying)
                _audioSource.Pause();
        }

        /// <summary>
        /// Activates the slide and moves it to the last sibling position, which Unity UI draws over
        /// earlier siblings.
        /// </summary>
        public void SetVisible()
        {
            SetVisible(true);
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// activeSelf only reflects this object. If a parent is inactive, activeInHierarchy stays
        /// false after activation and the slide still cannot show, so that case is logged.
        /// </summary>
        public void EnsureVisible()
        {
            if (!gameObject.activeSelf)
                SetVisible();
            
            if (!gameObject.activeInHierarchy)
                Debug.LogWarning("Can't display a slide because it's dissabled in hierarchy.");
        }

        /// <summary>
        /// Replaces the serialized background and gradient with components from the given object;
        /// later calls to ChangeTemplate and SetVisible act on the new object.
        /// </summary>
        public void SetBackgroundObject(GameObject backgroundObject)
        {
            BackgroundObject = backgroundObject;
            _background = backgroundObject.GetComponent<RawImage>();
            _gradient = backgroundObject.GetComponent<UIGradient>();
        }

        public void SetWatermarkLayer(GameObject watermarkObject)
        {
            _watermarkLayer = watermarkObject.transform;
        }

        /// <summary>
        /// The background and watermark layer are toggled along with the slide, since
        /// SetBackgroundObject and SetWatermarkLayer may place them outside this object's
        /// hierarchy.
        /// </summary>
        public void SetVisible(bool value)
        {
            _background.gameObject.SetActive(value);
            _watermarkLayer.gameObject.SetActive(value);
            gameObject.SetActive(value);
        }

        /// <summary>
        /// Follows the same placement steps as AddImage, and adds kinetic height handling, an
        /// end-edit callback and effect loading.
        /// </summary>
        internal TextElementController AddText(GameObject prefab, TextElementData data, TransformData transformData)
        {
            var txtElement = Object.Instantiate(prefab, _elementsLayer, false);
            txtElement.name = "Text";
            var goController = txtElement.GetComponent<TextElementController>();
            goController.ParentSlideController = this;
            
            goController.ApplyData(transformData);
            if (data.Order < 0)
                goController.transform.SetAsLastSibling();
            else
                goController.transform.SetSiblingIndex(data.Order);

            data.Order = goController.transform.GetSiblingIndex();
            goController.OnHaveChages = RequestThumbnailRender;
            goController.Data = data;
            // ApplyData runs again here, after Data is assigned.
            goController.ApplyData(transformData);
            if (Presentation.Current.IsKineticModeEnabled)
            {
                goController.UpdateHeightForKinetic();
            }
            
            goController.OnEndEditTextCallback = SlidesManager.Instance.OnEndEditText;

            _elementList.Add(goController);
            UpdateElementsOrder();
            LayersControler.Instance.UpdateElementOrderAccordition();

            // A missing effect resource is logged and the text element is still kept and
            // announced.
            try
            {
                // Kinetic mode takes the element's own TextFx, while other modes load the
                // slide-wide effect from resources.
                goController.EffectJson = Presentation.Current.IsKineticModeEnabled ? data.TextFx : LoadTextFromResourse(Data.TextAnimationName);
                UpdateTextAnimationSpeed();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            if (SlidesManager.OnElementAddedToSlide != null)
                SlidesManager.OnElementAddedToSlide();
            return goController;
        }

        /// <summary>
        /// Applies only to slides on the timeline that have text. It slows every text animation so
        /// that the longest one fits the slide duration. With Duration 5 and a longest animation of
        /// 10, speed is 0.5; with Duration 20, the ratio 2 is clamped to 1, so text never plays
        /// faster than normal.
        /// </summary>
        public void UpdateTextAnimationSpeed()
        {
            if (!Data.IsOnTimeline)
                return;
            var textElements = _elementList.OfType<TextElementController>().ToArray();
            if (textElements.Length == 0)
                return;
            var maxTextDuration = textElements.Max(item => item.TextAnimationDuration);
            var speed = Mathf.Clamp(Data.Duration / maxTextDuration, 0f, 1f);
            foreach (var textElement in textElements)
            {
                textElement.ChangeAnimationSpeed(speed);
            }
        }

        /// <summary>
        /// Instantiates under the watermark layer rather than the common elements layer, so the
        /// watermark's Order counts positions inside that layer.
        /// </summary>
        internal WatermarkElement AddWatermark(WatermarkElement prefab, WatermarkElementData data, TransformData transformData)
        {
            var goController = Object.Instantiate(prefab, _watermarkLayer, false);
            
            goController.ParentSlideController = this;
            goController.name = "Watermark";
            // Assigned before the element joins the list, so the Watermark property already refers
            // to it while it is being set up.
            Watermark = goController;
            goController.ApplyData(transformData);
            if (data.Order < 0)
                goController.transform.SetAsLastSibling();
            else
                goController.transform.SetSiblingIndex(data.Order);

            data.Order = goController.transform.GetSiblingIndex();
            goController.OnHaveChages = RequestThumbnailRender;
            goController.Data = data;
            goController.OnRemove = () =>
            {
                SlidesManager.Instance.RemoveElementFromListOfAllElements(goController);
                RemoveElement(data.UniqueIdentifier);
                UpdateElementsOrder();
                LayersControler.Instance.UpdateElementOrderAccordition();
            };
            _elementList.Add(goController);
            UpdateElementsOrder();
            
            LayersControler.Instance.UpdateElementOrderAccordition();

            if (SlidesManager.OnElementAddedToSlide != null)
                SlidesManager.OnElementAddedToSlide();

            RequestThumbnailRender();
            return goController;
        }

        /// <summary>
        /// Reuses the existing watermark object and only swaps its data and transform; no ordering,
        /// list or thumbnail update happens here.
        /// </summary>
        internal WatermarkElement UpdateWatermark(WatermarkElementData data, TransformData transformData)
        {
            Watermark.Data = data;
            Watermark.ApplyData(transformData);
            return Watermark;
        }

        /// <summary>
        /// Exposes the parent transform under which image and text elements are created.
        /// </summary>
        public Transform CommonElementLayer
        {
            get { return _elementsLayer; }
        }
    }
	
    /// <summary>
    /// Holds one slide's settings. Properties marked XmlIgnore, such as Order, StartTime and the
    /// BulkData sets, are runtime-only, while ToObject and FromObject carry the id and the font
    /// overrides.
    /// </summary>
    [Serializable]
    public class SlideData
    {
        private const string _ID_PROPERTY_NAME = "ID";
        /// <summary>
        /// TransitionAnimationName defaults to this in every constructor.
        /// </summary>
        private const string _DEFAULT_TRANSITION_ANIMATION = "None";

        [NotNull, System.Xml.Serialization.XmlIgnore]
        public string Id { get; private set; }
        [CanBeNull]
        public string TemplateId { get; set; }
        [CanBeNull]
        public string TextAnimationName { get; set; }
        public float Duration { get; set; }
        public bool IsOnTimeline { get; set; }
        [CanBeNull]
        public string TransitionAudioId { get; set; }
        [CanBeNull]
        public string TransitionAnimationName { get; set; }
        [NotNull]
        public string[] TextPattern { get; [UsedImplicitly] set; }

        /// <summary>
        /// Private setter: it changes only through DidChangeOrder, and the Kinetic template lookup
        /// depends on it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Order { get; private set; }
        [System.Xml.Serialization.XmlIgnore]
        public float StartTime { get; set; }
        /// <summary>
        /// Computed, never stored: StartTime 2 and Duration 3 give EndTime 5.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public float EndTime { get { return StartTime + Duration; } }
        /// <summary>
        /// FromObject writes the font values it parses into RestoredData, while ToObject reads
        /// BackupData, so the two sets stay separate.
        /// </summary>
        [NotNull, System.Xml.Serialization.XmlIgnore]
        public BulkData RestoredData { get; private set; }
        [NotNull, System.Xml.Serialization.XmlIgnore]
        public BulkData BackupData { get; private set; }
        [CanBeNull, System.Xml.Serialization.XmlIgnore]
        public Hashtable[] ElementJson { get; set; }

        /// <summary>
        /// Leaves Id unassigned; FromObject sets Id itself after fetching an instance from the
        /// container.
        /// </summary>
        internal SlideData()
        {
            RestoredData = new BulkData();
            BackupData = new BulkData();
            TextPattern = new string[0];
            TransitionAnimationName = _DEFAULT_TRANSITION_ANIMATION;
        }

        public SlideData([NotNull] string uniqueIdentifier)
            : this(uniqueIdentifier, new string[0])
        {
        }
        
        public SlideData([NotNull] string uniqueIdentifier, string[] textPattern)
        {
            Id = uniqueIdentifier;
            Duration = 0f;
            StartTime = 0f;
            IsOnTimeline = false;
            TransitionAnimationName = _DEFAULT_TRANSITION_ANIMATION;
            TextPattern = textPattern;
            RestoredData = new BulkData();
            BackupData = new BulkData();
        }

        /// <summary>
        /// MemberwiseClone copies the fields shallowly, so arrays such as TextPattern and
        /// ElementJson are shared with the source. The two BulkData sets are cloned so the copies
        /// can change them independently.
        /// </summary>
        public SlideData Clone([NotNull] string newId)
        {
            var newSlideData = (SlideData)MemberwiseClone();
            newSlideData.Id = newId;
            newSlideData.RestoredData = RestoredData.Clone();
            newSlideData.BackupData = BackupData.Clone();
            return newSlideData;
        }

        /// <summary>
        /// Calls Flush first, so the container holds this instance under Id; the hashtable then
        /// carries only the Id and whichever BackupData font fields are set.
        /// </summary>
        [NotNull]
        public Hashtable ToObject()
        {
            Flush();
            var result = new Hashtable {{_ID_PROPERTY_NAME, Id}};

            if (BackupData.FontName != null)
                result.Add("FontName", BackupData.FontName);
            if (BackupData.FontSize != null)
                result.Add("FontSize", BackupData.FontSize.Value);
            if (BackupData.FontStyle != null)
                result.Add("Style", BackupData.FontStyle.Value.ToString());
            if (BackupData.TextAnchor != null)
                result.Add("Alignment", BackupData.TextAnchor.Value.ToString());
            // The color is written as four 0-255 integers: a color of (1, 0.2, 0, 1) becomes
            // "255,51,0,255".
            if (BackupData.FontColor != null)
                result.Add("FontColor",
                    string.Format("{0},{1},{2},{3}",
                        Mathf.RoundToInt(BackupData.FontColor.Value.r * 255),
                        Mathf.RoundToInt(BackupData.FontColor.Value.g * 255),
                        Mathf.RoundToInt(BackupData.FontColor.Value.b * 255),
                        Mathf.RoundToInt(BackupData.FontColor.Value.a * 255)));
            return result;
        }

        private void Flush()
        {
            Presentation.Current.Container.Put(this, Id);
        }

        /// <summary>
        /// Rebuilds a slide by fetching the instance stored under the hashtable's id from the
        /// container. Font fields found in the hashtable are copied into that instance's
        /// RestoredData.
        /// </summary>
        public static SlideData FromObject([NotNull] Hashtable value)
        {
            var id = (string)value[_ID_PROPERTY_NAME];
            var result = Presentation.Current.Container.Get<SlideData>(id);
            result.Id = id;

            if (value.ContainsKey("FontName"))
                result.RestoredData.FontName = (string)value["FontName"];
            if (value.ContainsKey("FontSize"))
                result.RestoredData.FontSize = Convert.ToInt32(value["FontSize"]);
            if (value.ContainsKey("Style"))
                result.RestoredData.FontStyle =
                    (FontStyle) Enum.Parse(typeof(FontStyle), (string) value["Style"]);
            if (value.ContainsKey("Alignment"))
                result.RestoredData.TextAnchor =
                    (TextAnchor) Enum.Parse(typeof(TextAnchor), (string) value["Alignment"]);
            if (value.ContainsKey("FontColor"))
            {
                var colorString = (string)value["FontColor"];
                // Expects exactly four comma-separated byte values in r,g,b,a order:
                // "255,51,0,255" gives 51 / 255 = 0.2 for green.
                var colorParts = colorString.Split(',');
                result.RestoredData.FontColor = new Color(
                    Convert.ToByte(colorParts[0]) / 255f,
                    Convert.ToByte(colorParts[1]) / 255f,
                    Convert.ToByte(colorParts[2]) / 255f,
                    Convert.ToByte(colorParts[3]) / 255f);
            }

            return result;
        }

        public void DidChangeOrder(int order)
        {
            Order = order;
        }

        /// <summary>
        /// Optional font overrides in which null means not set; ToObject and FromObject write only
        /// the fields that have values.
        /// </summary>
        public class BulkData
        {
            [CanBeNull, System.Xml.Serialization.XmlIgnore]
            public string FontName { get; set; }
            [CanBeNull, System.Xml.Serialization.XmlIgnore]
            public int? FontSize { get; set; }
            [CanBeNull, System.Xml.Serialization.XmlIgnore]
            public Color? FontColor { get; set; }
            [CanBeNull, System.Xml.Serialization.XmlIgnore]
            public FontStyle? FontStyle { get; set; }
            [CanBeNull, System.Xml.Serialization.XmlIgnore]
            public TextAnchor? TextAnchor { get; set; }

            /// <summary>
            /// A shallow copy is enough because every field is a string or a nullable value type.
            /// </summary>
            public BulkData Clone()
            {
                return (BulkData)MemberwiseClone();
            }
        }
    }
}
