/*
 * Keeps the slides in step with the stored scroll-up text elements. An added
 * ScrollUpTextElementData creates a slide element from a prefab inside an undo group, a modified
 * one replaces the matching element's data, and errors for this type are logged. The public
 * AddScrollUpText builds default data from the presentation font and the prefab's transform and
 * hands it to ScrollUpTextElementData.Create. Each created element gets EditAction as its edit
 * callback, and EditAction publishes a ScrollUpDataToEdit, which is the type the editor view model
 * listens for.
 */
#region

using System.Linq;
using TelneMex.Core.Data;
using TelneMex.EditingFrame;
using TelneMex.Models.ScrollUpText;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using TelneMex.UI.Layers;
using TelneMex.UI.Slides;
using TelneMex.Views.ScrollUpText;
using UnityEngine;

#endregion

namespace TelneMex.ViewModels.ScrollUpText
{
    public class ScrollUpTextViewModel : MonoBehaviour, IContainerListener
    {
        /// <summary>
        /// Template for each element. It must have a BaseSlideElementController and a
        /// RectTransform, and its IEditable components get the edit callback.
        /// </summary>
        [SerializeField] private GameObject _prefab;

        private void OnEnable()
        {
            Configuration.MainStorage.SubscriberManager.Subscribe<ScrollUpTextElementData>(this);
        }

        private void OnDisable()
        {
            Configuration.MainStorage.SubscriberManager.Unsubcribe<ScrollUpTextElementData>(this);
        }

        public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
        {
            var data = value as ScrollUpTextElementData;
            if (data == null)
            {
                return;
            }


            AddScrollUpText(data.SlideId, data, data.ElementTransformData);
        }

        public void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value)
        {
            var data = value as ScrollUpTextElementData;
            if (data == null)
            {
                return;
            }


            // The key is expected to be the element's unique id. A key of another type becomes
            // null and matches no element.
            var id = key as string;

            var slidesManager = SlidesManager.Instance;
            var slideController = slidesManager.Collection.GetSlideController(data.SlideId);
            // Only ScrollUpTextElementView elements with that id are considered. Single throws
            // when none or several match.
            var element = slideController.ElementList
                                         .Single(item => item is ScrollUpTextElementView && string.Equals(item.Data.UniqueIdentifier, id));

            // Assigns the incoming object itself, so later id lookups by the editor actions reach
            // this instance.
            element.Data = data;
        }

        public void ObjectWasRemoved<TKey>(object sender, TKey key, System.Type type)
        {
        }

        public void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, System.Type type)
        {
            if (type != typeof(ScrollUpTextElementData))
            {
                return;
            }


            // Exceptions are logged with their stack trace. Any other error is passed to LogError
            // as a string, and a non-string error arrives there as null.
            if (error is System.Exception exception)
            {
                Debug.LogException(exception);
                return;
            }

            var description = error as string;
            Debug.LogError(description);
        }

        private BaseSlideElementController InitScrollUpTextElement(SlideController slide, BaseSlideElement data, TransformData transformData)
        {
            // worldPositionStays is false, so the prefab keeps its local layout under the slide's
            // element layer.
            var elementObject = Instantiate(_prefab, slide.CommonElementLayer, false);
            elementObject.name = "ScrollUpText";

            var scrollUpTextView = elementObject.GetComponent<BaseSlideElementController>();
            scrollUpTextView.ParentSlideController = slide;

            // A negative Order means the element has no saved position, so it goes on top.
            // Otherwise it is placed at its saved index.
            if (data.Order < 0)
            {
                scrollUpTextView.transform.SetAsLastSibling();
            }
            else
            {
                scrollUpTextView.transform.SetSiblingIndex(data.Order);
            }

            // Order is written back from the real index. For example, with three existing children
            // and Order -1, the element lands at index 3 and Order becomes 3.
            data.Order = scrollUpTextView.transform.GetSiblingIndex();
            scrollUpTextView.Data = data;
            // Data is assigned before ApplyData so the controller has its data when the transform
            // is applied.
            scrollUpTextView.ApplyData(transformData);

            slide.ElementList.Add(scrollUpTextView);
            slide.UpdateElementsOrder();

            LayersControler.Instance.UpdateElementOrderAccordition();
            if (SlidesManager.OnElementAddedToSlide != null)
            {
                SlidesManager.OnElementAddedToSlide
                             .Invoke();
            }

            var editClasses = elementObject.GetComponents<IEditable>();
            foreach (var editClass in editClasses)
            {
                // Each editable part calls EditAction with the element's data, which opens the
                // editor.
                editClass.SetEditAction(EditAction);
            }

            return scrollUpTextView;
        }

        private void AddScrollUpText(string slideId, ScrollUpTextElementData data, TransformData transformData)
        {
            var slidesManager = SlidesManager.Instance;
            // The transform and data are copied once, and both closures share these copies, so
            // redo recreates the same element id that undo removes.
            var transformDataCopy = new TransformData(transformData);
            var textData = new ScrollUpTextElementData(data);

            UnityEngine.Events.UnityAction action = () =>
            {
                slidesManager.SelectedObject = null;
                var slideController = slidesManager.Collection.GetSlideController(slideId);

                var scrollUpTextController = InitScrollUpTextElement(slideController, textData, transformDataCopy);
                if (scrollUpTextController == null)
                {
                    // A null controller is turned into an exception so that the catch below logs
                    // it.
                    throw new System.NullReferenceException();
                }

                slidesManager.AllElements
                             .Add(scrollUpTextController);

                slideController.RequestThumbnailRender();
            };

            UnityEngine.Events.UnityAction undo = () =>
            {
                slidesManager.SelectedObject = null;

                var slideController = slidesManager.Collection.GetSlideController(slideId);
                // Undo looks the element up by the copied data's id, removes it from the global
                // element list, and then removes it from the slide.
                var element = slideController.ElementList.Single(item => string.Equals(item.Data.UniqueIdentifier, textData.UniqueIdentifier));
                slidesManager.RemoveElementFromListOfAllElements(element);

                slideController.RemoveElement(textData.UniqueIdentifier);
                slideController.RequestThumbnailRender();
            };

            try
            {
                UndoController.Singleton.BeginGroup();

                // The undo entry is registered before the first run of action, and the whole add
                // is one group.
                UndoController.Singleton.Add(undo, action);
                action.Invoke();

                UndoController.Singleton.FinishGroup();
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);

                // The group is finished on failure too, so the controller is not left with an open
                // group.
                UndoController.Singleton.FinishGroup();
            }
        }

        public void AddScrollUpText()
        {
            var presentationFont = Presentation.Current.Container.Get<TextFontAndColor>();
            var selectedSlideData = SlidesManager.Instance
                                                 .SelectedSlide
                                                 .Data;

            // Only the font is set here; every other field keeps the ScrollUpTextElementData
            // defaults.
            var textData = new ScrollUpTextElementData
            {
                FontName = presentationFont.FontName
            };
            var transformData = new TransformData(_prefab.GetComponent<RectTransform>());

            // The element is created on the currently selected slide. The data is passed as JSON
            // and the transform is taken from the prefab's RectTransform.
            ScrollUpTextElementData.Create(selectedSlideData.Id, textData.ToJson(), transformData);
        }

        private void EditAction(object data)
        {
            var value = data as ScrollUpTextElementData;
            if (value == null)
            {
                return;
            }

            // The data is wrapped and published as an addition with a null key, which is the
            // request ScrollUpTextEditorViewModel reacts to by opening its editor.
            var textDataCopy = new ScrollUpDataToEdit(value);
            Configuration.MainStorage.SubscriberManager.ObjectWasAdded<object, ScrollUpDataToEdit>(this, null, textDataCopy, typeof(ScrollUpDataToEdit));
        }
    }
}
