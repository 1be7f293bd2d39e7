/*
 * Base controller for an element on a slide. It ties the element's data to its parent slide and to
 * change and removal callbacks. While IsBlocked is true, the selection and drag handlers return
 * without calling the SelectableObject base. ApplyData lets the base apply the transform and then
 * raises OnHaveChages. ToJson pairs the transform table with the data's own ToJson table.
 */
using System;
using System.Collections;
using TelneMex.EditingFrame;
using TelneMex.UI.Slides;
using UnityEngine.EventSystems;

namespace TelneMex.SlideElements
{
    /// <summary>
    /// An element on a slide: its data, its slide and how it is saved.
    /// </summary>
    public abstract class BaseSlideElementController : SelectableObject
    {
        /// <summary>
        /// Raised after every ApplyData; null means no one is listening.
        /// </summary>
        public Action OnHaveChages;

        public Action OnRemove;

        public abstract BaseSlideElement Data { get; set; }

        public SlideController ParentSlideController { get; set; }

        /// <summary>
        /// A blocked element is neither reselected nor dragged.
        /// </summary>
        public bool IsBlocked { get; set; }

        /// <summary>
        /// While blocked, the base selection handling is skipped entirely.
        /// </summary>
        public override void OnSelectElement(PointerEventData eventData)
        {
            if (!IsBlocked)
            {
                base.OnSelectElement(eventData);
            }
        }

        /// <summary>
        /// Each of the three drag phases checks IsBlocked separately, so changing the flag mid-drag
        /// affects only the later phases.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsBlocked)
            {
                base.OnBeginDrag(eventData);
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (!IsBlocked)
            {
                base.OnDrag(eventData);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (!IsBlocked)
            {
                base.OnEndDrag(eventData);
            }
        }

        public override void ApplyData(TransformData data)
        {
            // The base applies the transform first, so listeners see the new state.
            base.ApplyData(data);
            OnHaveChages?.Invoke();
        }

        /// <summary>
        /// Data must be set before this call, or Data.ToJson throws on null.
        /// </summary>
        public Hashtable ToJson()
        {
            return new Hashtable
            {
                { "ElementTransform", TransformData.ToObject() },
                { "ElementData", Data.ToJson() }
            };
        }
    }
}
