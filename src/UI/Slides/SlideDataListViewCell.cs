/*
 * A recycled list cell. When given a SlideData, it renames itself after the slide's one-based
 * position and passes a thumbnail to SetThumbnail, which subclasses implement. It uses the
 * rendered thumbnail of the matching slide controller when one exists, and otherwise the default
 * texture set through Init.
 */
using TelneMex.UI.Common.LoopScrollView;
using UnityEngine;

namespace TelneMex.UI.Slides
{
    /// <summary>
    /// A list cell showing one slide: its thumbnail, or the default one until the slide has rendered.
    /// </summary>
    public abstract class SlideDataListViewCell : MonoBehaviour, ILoopScrollViewCell
    {
        private SlideData _content;
        private Texture _defaultThumbnail;

        public SlideData Content
        {
            get => _content;
            set
            {
                _content = value;
                // A null content skips the rename, and SetupContent then returns early, so the
                // previous thumbnail stays.
                if (value != null)
                    name = "Cell" + (value.Order + 1);
                SetupContent();
            }
        }

        public Transform View => transform;

        public string ReuseIdentifier => null;

        public LoopScrollViewController Controller { get; set; }

        public void Init(Texture defaultThumbnail)
        {
            _defaultThumbnail = defaultThumbnail;
        }

        protected virtual void SetupContent()
        {
            if (_content == null)
            {
                return;
            }
            // Contains is checked first because GetSlideController throws for an unknown id.
            var slide = SlidesManager.Instance.Collection.Contains(_content.Id)
                ? SlidesManager.Instance.Collection.GetSlideController(_content.Id)
                : null;
            SetThumbnail(slide != null && slide.Thumbnail != null ? slide.Thumbnail : _defaultThumbnail);
        }

        protected virtual void SetThumbnail(Texture texture)
        {
        }
    }
}
