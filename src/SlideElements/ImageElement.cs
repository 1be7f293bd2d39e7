/*
 * Shows a picture element on a slide. Setting Data stores the image data and loads its texture
 * from the current presentation's container into the RawImage. Data with a null texture id leaves
 * the texture currently shown.
 */
using TelneMex.Core.Data;
using TelneMex.Presentations;
using TelneMex.SlideElements.Datas;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.SlideElements
{
    /// <summary>
    /// A picture on a slide, shown from the presentation's stored texture.
    /// </summary>
    public class ImageElement : BaseSlideElementController
    {
        [SerializeField] private RawImage _image;

        private ImageElementData _data;

        public RawImage TheImage => _image;

        public Texture Image => _image.texture;

        public override BaseSlideElement Data
        {
            get => _data;
            set
            {
                // The cast throws for any data that is not ImageElementData; WatermarkElementData
                // passes as a subclass.
                _data = (ImageElementData) value;
                // With no texture id, the RawImage keeps whatever texture it had.
                if (_data.TextureIdentifier != null)
                {
                    _image.texture = Presentation.Current.Container.Get<Texture2D>(_data.TextureIdentifier);
                }
            }
        }
    }
}
