using System.Collections;

namespace TelneMex.SlideElements.Datas
{
    /// <summary>
    /// The stored data of a picture on a slide: the id of its texture in the presentation.
    /// </summary>
    public class ImageElementData : BaseSlideElement
    {
        public ImageElementData()
        {
        }

        public ImageElementData(IDictionary value)
        {
            UniqueIdentifier = (string) value[ID_PROPERTY_NAME];
            TextureIdentifier = (string) value["TextureIdentifier"];
        }

        public string TextureIdentifier;

        public override SlideElementType Type => SlideElementType.Image;

        public override Hashtable ToJson()
        {
            var result = base.ToJson();
            result.Add("TextureIdentifier", TextureIdentifier);
            return result;
        }
    }
}
