using TelneMex.UI.Common.LoopScrollView;
using TelneMex.UI.Slides;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TelneMex.UI.TimelineBar
{
    public class SlideBarViewCell : MonoBehaviour, ILoopScrollViewCell, IPointerClickHandler
    {
        public interface ISlideBarCellListener
        {
            void DoClick(SlideBarViewCell sender);
        }

        [SerializeField]
        private Text _slideNumberLabel;

        public ISlideBarCellListener Listener { get; set; }

        public SlideData Data { get; set; }

        public int Sibling { get; set; }

        public int SlideNumber
        {
            set { _slideNumberLabel.text = (value + 1).ToString(); }
        }

        public void SetSize(float width)
        {
            ((RectTransform) transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Listener?.DoClick(this);
        }

        public Transform View => transform;

        public string ReuseIdentifier => null;

        public LoopScrollViewController Controller { get; set; }
    }
}
