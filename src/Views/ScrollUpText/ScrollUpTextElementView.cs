/*
 * Controls a slide element that shows scrolling text inside a ScrollRect, driven by playback time.
 * Assigning Data type-checks the model and pushes it to each IScrollUpProcessor found on the
 * object and its children. The same refresh runs again when the object is enabled or its rect
 * changes size. Content and transform updates raise a flag that LateUpdate consumes to ask the
 * parent slide controller for one thumbnail render. SetTime turns playback progress into a
 * vertical scroll position, and a double click hands the stored data to the callback set through
 * SetEditAction.
 */
using System;
using TelneMex.EditingFrame;
using TelneMex.Models.ScrollUpText;
using TelneMex.SlideElements;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TelneMex.Views.ScrollUpText
{
	[RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof (ScrollRect))]
    public class ScrollUpTextElementView : BaseSlideElementController, IDoubleClickHandler, IEditable, ITimeControlled
    {
        #region fields

        [CanBeNull] private Action<object> _callback;

        private BaseSlideElement _data;

        private bool _isNeedRefresh;

        [SerializeField]
        private ScrollRect _scrollRect;

        /// <summary>
        /// Normalized vertical scroll, where 1 is the top of the content in ScrollRect terms, so
        /// the text starts shown from its top.
        /// </summary>
        private float _scrollPosition = 1;

        #endregion

        #region properties

        public override BaseSlideElement Data
        {
			get
            {
                if (_data != null)
                {
	                return _data;
                }

	            // A lazily created default model is stored but is not pushed to the child
	            // processors.
	            _data = new ScrollUpTextElementData();
                return _data;

            }
            set
			{
                var typedModel = value as IScrollUpTextElementData;
                // A value that does not implement IScrollUpTextElementData throws before
                // assignment, so _data keeps its previous value.
                if (typedModel == null)
                {
                    throw new ArgumentException("The specified object has an invalid type. Please specify an object derived from 'IScrollUpTextElementData'.", "value");
                }

                _data = value;
                UpdateContent(typedModel);
            }
        }

        #endregion

        #region public methods

        public void OnDoubleClick(PointerEventData eventData)
        {
			if(_callback == null)
            {
                return;
            }

            // Passes the stored field rather than the Data getter, so no default model is created
            // here.
            _callback.Invoke(_data);
        }

        public void SetEditAction(Action<object> callback)
        {
            _callback = callback;
        }

        #endregion

        public void SetTime(float relativeTime, float totalTime)
        {
            // For example, relativeTime 2 of totalTime 8 gives 1 - 0.25 = 0.75, a quarter of the
            // way down; at the end the position reaches 0, the bottom.
            _scrollPosition = 1f - relativeTime / totalTime;
            UpdateScrollPosition();
        }
		
        private void OnEnable()
        {
            if (_data == null)
            {
                return;
            }

            UpdateContent(_data as IScrollUpTextElementData);
        }

        public override void ApplyData(TransformData transformData)
        {
            base.ApplyData(transformData);
            // Marks the thumbnail for re-rendering in the next LateUpdate.
            _isNeedRefresh = true;
        }

        [UsedImplicitly]
        private void OnRectTransformDimensionsChange()
        {
            // Rect changes can arrive while inactive or before data exists; in those cases the
            // children are left untouched.
            if (!isActiveAndEnabled || _data == null)
            {
                return;
            }

            UpdateContent(_data as IScrollUpTextElementData);
        }

        private void LateUpdate()
        {
            if (!_isNeedRefresh)
            {
                return;
            }

            // Clearing the flag before the request means several updates in one frame cause a
            // single thumbnail render.
            _isNeedRefresh = false;
            ParentSlideController.RequestThumbnailRender();
        }

        #region private methods

        private void UpdateContent(IScrollUpTextElementData data)
        {
            // GetComponentsInChildren also searches this object itself, and by default only active
            // objects.
            var components = GetComponentsInChildren<IScrollUpProcessor>();
            foreach (var component in components)
            {
                component.SetData(data);
            }

            _isNeedRefresh = true;
        }

        private void UpdateScrollPosition()
        { 
            _scrollRect.verticalNormalizedPosition = _scrollPosition;
        }

        #endregion
    }
}
