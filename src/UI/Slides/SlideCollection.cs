// SKELETON
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelneMex.UI.Slides
{
    public class SlideCollection : ISlideCollection
    {
        public SlideData[] OrderedData => throw new NotImplementedException();
        public SlideData[] InstalledData => throw new NotImplementedException();
        public IEnumerable<SlideController> AllSlideControllers => throw new NotImplementedException();
        public int Count => throw new NotImplementedException();
        public void PushBack(SlideData data) => throw new NotImplementedException();
        public void PushBack(SlideData[] dataList) => throw new NotImplementedException();
        public void Insert(SlideData data) => throw new NotImplementedException();
        public void Remove(string uniqueIdentifier) => throw new NotImplementedException();
        public void Move(string uniqueIdentifier, int toPosition) => throw new NotImplementedException();
        public void Install(string uniqueIdentifier, float withDuration) => throw new NotImplementedException();
        public void Uninstall(string uniqueIdentifier) => throw new NotImplementedException();
        public SlideData CloneSlide(string uniqueIdentifier) => throw new NotImplementedException();
        public SlideData GetSlideData(string uniqueIdentifier) => throw new NotImplementedException();
        public SlideController GetSlideController(string uniqueIdentifier) => throw new NotImplementedException();
        public bool Contains(string uniqueIdentifier) => throw new NotImplementedException();
        public void Perform(Action<SlideController> action, string slideWithId) => throw new NotImplementedException();
        public bool Schedule(Action<SlideController> action, string slideWithId) => throw new NotImplementedException();
        public void Cancel(Action<SlideController> action, string slideWithId) => throw new NotImplementedException();
        public Hashtable[] ToJson() => throw new NotImplementedException();
    }
}
