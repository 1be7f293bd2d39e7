// SKELETON
using System;
using System.Collections.Generic;
using TelneMex.EditingFrame;
using TelneMex.Presentations;
using TelneMex.SlideElements;
using UnityEngine;

namespace TelneMex.UI.Slides
{
    public class SlidesManager : MonoBehaviour
    {
        public static SlidesManager Instance { get; private set; }

        public static Action<SlideEvent> OnSlideEvent;
        public static Action<SelectableObject> OnObjectSelectedEvent;
        public static Action<SelectableObject> OnObjectSelectedRepeatedlyEvent;
        public static Action OnElementAddedToSlide;
        public static Action OnElementRemovedFromSlide;

        public ISlideCollection Collection => throw new NotImplementedException();

        public void SetPresentation(Presentation presentation) => throw new NotImplementedException();

        public string SelectedSlideIdentifier => throw new NotImplementedException();

        public void SetSelectedSlideIdentifier(string uniqueIdentifier) => throw new NotImplementedException();

        public SlideController SelectedSlide => throw new NotImplementedException();

        public SlideData SelectedSlideData => throw new NotImplementedException();

        public SelectableObject SelectedObject
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public bool BulkAction
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public SlideEvent LastSlideEvent => throw new NotImplementedException();

        public IList<BaseSlideElementController> AllElements => throw new NotImplementedException();

        public void ForceUpdateSlide(SlideData data) => throw new NotImplementedException();

        public void RequestDeleteSlide(SlideController slide) => throw new NotImplementedException();

        public void RemoveElementFromListOfAllElements(BaseSlideElementController element) => throw new NotImplementedException();

        public void ScaleLayers(float factor) => throw new NotImplementedException();

        public void AddText() => throw new NotImplementedException();

        public void OnEndEditText(string uniqueIdentifier, string text) => throw new NotImplementedException();

        public void ChangeListMarker(ListMarkerType markerType) => throw new NotImplementedException();

        public void SetTransitionName(string name) => throw new NotImplementedException();

        public void AddImage(int width, int height, string textureIdentifier) => throw new NotImplementedException();

        public void AddWatermark(int width, int height, string textureIdentifier) => throw new NotImplementedException();
    }
}
