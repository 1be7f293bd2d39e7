/*
 * Drives the watermark settings panel, which has an opacity slider and an all-watermarks toggle.
 * With the toggle on, moves, rotations and resizes of the edited watermark are copied to every
 * slide whose watermark shows the same image, and opacity goes to every slide's watermark.
 * Initialize must be called with the edited element; it hooks the selected object's transform
 * events and the element's change event. Dragging the slider only previews; releasing it records
 * undoable opacity changes, grouped when applied to all slides. A storage listener disables both
 * controls while a bulk action runs.
 */
using System;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.SlideElements.Datas;
using TelneMex.UI.Slides;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.SlideElements
{
    public class WatermarkElementConfiguration : MonoBehaviour
    {
        /// <summary>
        /// Notified about BulkStatus objects in the main storage. An addition disables both
        /// controls and a removal re-enables them; keys and values are ignored.
        /// </summary>
        private class BulkActionListener : BasicContainerListener
        {
            private readonly WatermarkElementConfiguration _parent;

            public BulkActionListener([NotNull] WatermarkElementConfiguration parent)
            {
                _parent = parent;
            }

            public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
            {
                _parent.EnableAllWatermarksToggle(false);
                _parent.EnableOpacitySlider(false);
            }

            public override void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
            {
                _parent.EnableAllWatermarksToggle(true);
                _parent.EnableOpacitySlider(true);
            }
        }

        [SerializeField]
        private Toggle _allWatermarksToggle;

        protected Slider WatermarkOpacitySlider { get { return _watermarkOpacitySlider; } }

        protected Toggle AllWatermarksToggle { get { return _allWatermarksToggle; } }

        [SerializeField]
        private Slider _watermarkOpacitySlider;

        protected WatermarkElement Element { get; private set; }

        /// <summary>
        /// Created in Awake, subscribed in OnEnable and unsubscribed in OnDisable.
        /// </summary>
        protected IContainerListener BulkListener;

        protected virtual void Awake()
        {
            BulkListener = new BulkActionListener(this);
        }

        /// <summary>
        /// Sets both controls from the current bulk flag before subscribing, so they start right
        /// even if no addition or removal follows.
        /// </summary>
        private void OnEnable()
        {
            var bulkAction = SlidesManager.Instance.BulkAction;
            EnableAllWatermarksToggle(!bulkAction);
            EnableOpacitySlider(!bulkAction);
            Configuration.MainStorage.SubscriberManager.Subscribe<BulkStatus>(BulkListener);
        }

        /// <summary>
        /// Detaches from the element's change event and the bulk listener; the transform listeners
        /// added in Initialize stay attached.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (Element != null)
            {
                Element.OnHaveChages -= ElementWasChanged;
            }
            Configuration.MainStorage.SubscriberManager.Unsubcribe<BulkStatus>(BulkListener);
        }

        /// <summary>
        /// Handlers are removed from the previous Element but added to the currently selected
        /// object. Removal only detaches them if the previous element was the selected object when
        /// it was initialized.
        /// </summary>
        public void Initialize(WatermarkElement watermarkElement)
        {
            if (Element != null)
            {
                Element.MoveToEvent.RemoveListener(SelectableObjectMoves);
                Element.AlignmentSelectableObjectEvent.RemoveListener(SelectableObjectMoves);
                Element.RotateEvent.RemoveListener(SelectableObjectRotate);
                Element.ResizeEvent.RemoveListener(SelectableObjectResize);
            }
            SlidesManager.Instance.SelectedObject.MoveToEvent.AddListener(SelectableObjectMoves);
            SlidesManager.Instance.SelectedObject.AlignmentSelectableObjectEvent.AddListener(SelectableObjectMoves);
            SlidesManager.Instance.SelectedObject.RotateEvent.AddListener(SelectableObjectRotate);
            SlidesManager.Instance.SelectedObject.ResizeEvent.AddListener(SelectableObjectResize);
            Element = watermarkElement;
            WatermarkOpacitySlider.value = ((WatermarkElementData)Element.Data).Opacity;
            Element.OnHaveChages += ElementWasChanged;
        }

        /// <summary>
        /// With the toggle on, copies the edited watermark's local position to every slide whose
        /// watermark uses the same image, its own included, and refreshes those thumbnails.
        /// Otherwise only the selected slide's thumbnail is refreshed.
        /// </summary>
        private void SelectableObjectMoves(Vector3 position)
        {
            if (AllWatermarksToggle.isOn)
            {
                foreach (var slide in SlidesManager.Instance.Collection.AllSlideControllers.Where(item => item.Watermark != null && item.Watermark.Image == Element.Image))
                {
                    slide.Watermark.transform.localPosition = Element.transform.localPosition;
                    slide.RequestThumbnailRender();
                }
            }
            else
            {
                SlidesManager.Instance.SelectedSlide.RequestThumbnailRender();
            }
        }

        /// <summary>
        /// Overwrites only the Z Euler angle of each matching watermark, keeping its X and Y.
        /// </summary>
        private void SelectableObjectRotate(float rotationAngleZ)
        {
            if (AllWatermarksToggle.isOn)
            {
                foreach (var slide in SlidesManager.Instance.Collection.AllSlideControllers.Where(item => item.Watermark != null && item.Watermark.Image == Element.Image))
                {
                    var rot = slide.Watermark.transform.localRotation;
                    var rotAngle = rot.eulerAngles;
                    rotAngle.z = rotationAngleZ;
                    rot.eulerAngles = rotAngle;
                    slide.Watermark.transform.localRotation = rot;
                    slide.RequestThumbnailRender();
                }
            }
            else
            {
                SlidesManager.Instance.SelectedSlide.RequestThumbnailRender();
            }
        }

        /// <summary>
        /// Anchors are set before the size because SetSizeWithCurrentAnchors measures against the
        /// anchors in place; the position is applied last.
        /// </summary>
        private void SelectableObjectResize(Vector2 minAnchor, Vector2 maxAnchor, Vector2 size, Vector3 position)
        {
            if (AllWatermarksToggle.isOn)
            {
                foreach (var slide in SlidesManager.Instance.Collection.AllSlideControllers.Where(item => item.Watermark != null && item.Watermark.Image == Element.Image))
                {
                    var rt = (RectTransform) slide.Watermark.transform;
                    rt.anchorMin = minAnchor;
                    rt.anchorMax = maxAnchor;
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
                    rt.localPosition = position;
                    slide.RequestThumbnailRender();
                }
            }
            else
            {
                SlidesManager.Instance.SelectedSlide.RequestThumbnailRender();
            }
        }

        [UsedImplicitly]
        public void OnOpacitySliderValueChanged()
        {
            if (Element == null)
            {
               return;
            }

            if (AllWatermarksToggle.isOn)
            {
                foreach (var slide in SlidesManager.Instance.Collection.AllSlideControllers)
                {
                    if (slide.Watermark == null)
                    {
                        continue;
                    }
                    slide.Watermark.ApplyOpacityColor(WatermarkOpacitySlider.value);
                    slide.RequestThumbnailRender();
                }
            }
            else
            {
                Element.ApplyOpacityColor(WatermarkOpacitySlider.value);
                SlidesManager.Instance.SelectedSlide.RequestThumbnailRender();
            }
        }

        [UsedImplicitly]
        public void OnPointerUpFromOpacitySlider()
        {
            float newOpacity = WatermarkOpacitySlider.value;
            // With the toggle on, every watermark in slide order joins one undo group, so a single
            // undo restores them all.
            if (AllWatermarksToggle.isOn)
            {
                UndoController.Singleton.BeginGroup();

                foreach (var slideData in SlidesManager.Instance.Collection.OrderedData)
                {
                    var slide = SlidesManager.Instance.Collection.GetSlideController(slideData.Id);

                    if (slide.Watermark == null)
                    {
                        continue;
                    }
                
                    // Read from the data, which the live preview left untouched, so it still holds
                    // the value from before the drag.
                    float bkpOpacity = ((WatermarkElementData)slide.Watermark.Data).Opacity;
                    string slideId = slideData.Id;

                    UnityEngine.Events.UnityAction redoAction = () =>
                        {
                            var _slide = SlidesManager.Instance.Collection.GetSlideController(slideId);

                            ((WatermarkElementData)_slide.Watermark.Data).Opacity = newOpacity;

                            // Only the slide holding the edited watermark moves the slider,
                            // keeping the panel in step on undo and redo.
                            if (Element.Data.UniqueIdentifier.Equals(_slide.Watermark.Data.UniqueIdentifier))
                                WatermarkOpacitySlider.value = newOpacity;

                            _slide.Watermark.ApplyOpacityColor(newOpacity);
                            _slide.RequestThumbnailRender();
                        };

                    UnityEngine.Events.UnityAction undoAction = () =>
                        {
                            var _slide = SlidesManager.Instance.Collection.GetSlideController(slideId);

                            ((WatermarkElementData)_slide.Watermark.Data).Opacity = bkpOpacity;

                            if (Element.Data.UniqueIdentifier.Equals(_slide.Watermark.Data.UniqueIdentifier))
                                WatermarkOpacitySlider.value = bkpOpacity;

                            _slide.Watermark.ApplyOpacityColor(bkpOpacity);
                            _slide.RequestThumbnailRender();
                        };

                    UndoController.Singleton.Add(undoAction, redoAction);
                    redoAction();
                }

                UndoController.Singleton.FinishGroup();
                
            }
            else
            {
                // Requires the selected slide to have a watermark.
                float bkpOpacity = ((WatermarkElementData)SlidesManager.Instance.SelectedSlide.Watermark.Data).Opacity;
                string slideId = SlidesManager.Instance.SelectedSlide.Data.Id;

                UnityEngine.Events.UnityAction redoAction = () =>
                    {
                        var _slide = SlidesManager.Instance.Collection.GetSlideController(slideId);

                        ((WatermarkElementData)_slide.Watermark.Data).Opacity = newOpacity;

                        if (Element.Data.UniqueIdentifier.Equals(_slide.Watermark.Data.UniqueIdentifier))
                            WatermarkOpacitySlider.value = newOpacity;

                        _slide.Watermark.ApplyOpacityColor(newOpacity);
                        _slide.RequestThumbnailRender();
                    };
                
                UnityEngine.Events.UnityAction undoAction = () =>
                    {
                        var _slide = SlidesManager.Instance.Collection.GetSlideController(slideId);

                        ((WatermarkElementData)_slide.Watermark.Data).Opacity = bkpOpacity;

                        if (Element.Data.UniqueIdentifier.Equals(_slide.Watermark.Data.UniqueIdentifier))
                            WatermarkOpacitySlider.value = bkpOpacity;

                        _slide.Watermark.ApplyOpacityColor(bkpOpacity);
                        _slide.RequestThumbnailRender();
                    };

                UndoController.Singleton.Add(undoAction, redoAction);
                redoAction();
            }
        }

        /// <summary>
        /// Mirrors data changes into the slider without raising its change event, so no preview or
        /// undo entry follows; nearly equal values are ignored.
        /// </summary>
        protected virtual void ElementWasChanged()
        {
            var wmData = (WatermarkElementData) Element.Data;
            if (Mathf.Approximately(WatermarkOpacitySlider.value, wmData.Opacity))
            {
               return;
            }

            WatermarkOpacitySlider.SetValueWithoutNotify(wmData.Opacity);
        }

        protected virtual void EnableAllWatermarksToggle(bool isEnabled)
        {
            AllWatermarksToggle.interactable = isEnabled;
        }

        protected virtual void EnableOpacitySlider(bool isEnabled)
        {
            WatermarkOpacitySlider.interactable = isEnabled;
        }
    }
}
