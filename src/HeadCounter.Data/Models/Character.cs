/*
 * Describes a character by name, class and race; each value is written as an XML attribute, not as
 * a child element.
 */
using System;
using ZentaRen.HeadCounter.Data.Common;
using System.Xml.Serialization;

namespace ZentaRen.HeadCounter.Data.Models
{
    [Serializable]
    public class Character
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public CharacterClass Class { get; set; }

        [XmlAttribute]
        public CharacterRace Race { get; set; }
    }
}
