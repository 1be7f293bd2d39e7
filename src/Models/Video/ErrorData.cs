/*
 * XML error element that holds a numeric code and a message.
 */
using System.Xml.Serialization;

namespace TelneMex.Models.Video
{
    [XmlRoot("error")]
    public class ErrorData {
        [XmlAttribute("code")]
        public int Code;

        [XmlAttribute("string")]
        public string Message;
    }
    
}
