/*
 * Stream kinds; XmlEnum maps each member to the lowercase name that XmlSerializer reads and
 * writes.
 */
using System.Xml.Serialization;


namespace TelneMex.Models.Video
{
    public enum VideoCodecType
    {
        [XmlEnum("video")]      Video,

        [XmlEnum("audio")]      Audio,

        [XmlEnum("data")]       Data,

        [XmlEnum("subtitle")]   Subtitle,

        [XmlEnum("attachment")] Attachment
    }
}
