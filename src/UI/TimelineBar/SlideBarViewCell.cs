// SKELETON
using TelneMex.UI.Common.LoopScrollView;
using TelneMex.UI.Slides;
using UnityEngine;

namespace TelneMex.UI.TimelineBar
{
    public class SlideBarViewCell : MonoBehaviour, ILoopScrollViewCell
    {
        public interface ISlideBarCellListener
        {
            void DoClick(SlideBarViewCell sender);
        }

        public ISlideBarCellListener Listener { get; set; }

        public SlideData Data { get; set; }

        public int Sibling { get; set; }

        public int SlideNumber
        {
            set => throw new System.NotImplementedException();
        }

        public void SetSize(float width) => throw new System.NotImplementedException();

        public Transform View => transform;

        public string ReuseIdentifier => null;

        public LoopScrollViewController Controller { get; set; }
    }
}
