/*
 * Carries a damage range, speed and DPS as XML attributes; DPS is stored as given, not computed
 * from the other three.
 */
using System;
using System.Xml.Serialization;

namespace ZentaRen.HeadCounter.Data.Models
{
    [Serializable]
    public class DamageData
    {
        [XmlAttribute]
        public int Min { get; set; }

        [XmlAttribute]
        public int Max { get; set; }

        [XmlAttribute]
        public double Speed { get; set; }

        [XmlAttribute]
        public double DPS { get; set; }
    }
}
