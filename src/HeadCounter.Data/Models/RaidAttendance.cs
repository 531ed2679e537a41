/*
 * One raider's attendance: identity, RaidingAs and minutes, each serialized as an XML attribute
 * rather than an element.
 */
using System.Xml.Serialization;

namespace ZentaRen.HeadCounter.Data.Models
{
   public class RaidAttendance
    {
        public RaidAttendance()
        {
        }
        [XmlAttribute]
        public string RaiderIdentity { get; set; }
        [XmlAttribute]
        public string RaidingAs { get; set; }
        [XmlAttribute]
        public int Minutes { get; set; }
    }
}
