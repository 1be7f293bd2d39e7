/*
 * Root of an ffprobe-style XML document, holding the stream array and an optional error element.
 */
using System.Xml.Serialization;

namespace TelneMex.Models.Video
{
    [XmlRoot("ffprobe", Namespace = "")]
    public class VideoStreamList
    {
        [XmlArray("streams")]
        [XmlArrayItem("stream")]
        public VideoStreamData[] VideoStreamDataList;

        [XmlElement("error")]
        public ErrorData Error;
    }
}
