/*
 * One XML stream element, mapped by XmlSerializer attributes. The width, height and duration
 * default to 0 when the attribute is absent.
 */
using System.Xml.Serialization;

namespace TelneMex.Models.Video
{
    [XmlRoot("stream")]
    public class VideoStreamData
    {
        [XmlAttribute("index")]
        public int Index;

        [XmlAttribute("codec_type")]
        public VideoCodecType CodecType;

        [XmlAttribute("width")]
        public int Width = 0;

        [XmlAttribute("height")]
        public int Height = 0;

        [XmlAttribute("duration")]
        public float Duration = 0;

        [XmlAttribute("pix_fmt")]
        public string PixelFormat;
    }
}
