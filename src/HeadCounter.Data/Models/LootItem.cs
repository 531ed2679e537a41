/*
 * Describes one loot item for XML storage: its identity, slot, item level, optional primary stats,
 * damage, sockets and bonuses. Zone and Boss fall back to fixed text when empty. Each nullable
 * stat is hidden from the serialiser and mirrored by a string property, so an item without that
 * stat writes no element for it. LootUri and IconSource are built on each read and never stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using System.Xml.Serialization;

namespace ZentaRen.HeadCounter.Data.Models
{
    [Serializable]
    public class LootItem
    {
        [XmlAttribute]
        public int ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public LootSlot Slot { get; set; }

        [XmlAttribute]
        public bool Unique { get; set; }

        [XmlAttribute]
        public ItemSubClass SubClass { get; set; }

        [XmlAttribute]
        public int iLevel { get; set; }

        [XmlAttribute]
        public string Icon { get; set; }

        [XmlAttribute]
        public string Zone 
        {
            get 
            { 
                // Null and empty both read as "Trash", so an item saved with no zone is written
                // with "Trash" as its zone.
                if (string.IsNullOrEmpty(_zone))
                    return "Trash"; 
                return _zone; 
            }
            set { _zone = value; } 
        }

        [XmlAttribute]
        public string Boss 
        { 
            get 
            { 
                if (string.IsNullOrEmpty(_boss))
                    return "Trash Drops"; 
                return _boss; 
            } 
            set { _boss = value; } 
        }

        [XmlIgnore]
        public Uri LootUri
        {
            // Built from ID on every read; nothing is cached.
            get { return new Uri("http://www.wowhead.com/?item=" + ID);}
        }

        [XmlIgnore]
        public Uri IconSource
        {
            // Resolved against the process's current directory at read time, so changing the
            // working directory changes the result.
            get { return new Uri(Directory.GetCurrentDirectory() + "//icons//" + Icon + ".jpg", UriKind.Absolute); }
        }

        [XmlIgnore]
        public int? Stamina { get; set; }

        /// <summary>
        /// IsNullable = false, together with a null getter result, means the element is left out
        /// entirely when Stamina has no value.
        /// </summary>
        [XmlElement("Stamina", IsNullable = false)]
        public string SerializableStamina
        {
            get { return Stamina == null ? null : Stamina.ToString(); }
            // Only called when the element is present; Convert.ToInt32 turns a null string into 0
            // and throws FormatException on non-numeric text.
            set { Stamina = Convert.ToInt32(value); }
        }

        [XmlIgnore]
        public int? Intellect { get; set; }

        [XmlElement("Intellect", IsNullable = false)]
        public string SerializableIntellect
        {
            get { return Intellect == null ? null : Intellect.ToString(); }
            set { Intellect = Convert.ToInt32(value); }
        }

        [XmlIgnore]
        public int? Agility { get; set; }

        [XmlElement("Agility", IsNullable = false)]
        public string SerializableAgility
        {
            get { return Agility == null ? null : Agility.ToString(); }
            set { Agility = Convert.ToInt32(value); }
        }

        [XmlIgnore]
        public int? Spirit { get; set; }

        [XmlElement("Spirit", IsNullable = false)]
        public string SerializableSpirit
        {
            get { return Spirit == null ? null : Spirit.ToString(); }
            set { Spirit = Convert.ToInt32(value); }
        }

        [XmlIgnore]
        public int? Strength { get; set; }

        [XmlElement("Strength", IsNullable = false)]
        public string SerializableStrength
        {
            get { return Strength == null ? null : Strength.ToString(); }
            set { Strength = Convert.ToInt32(value); }
        }

        [XmlElement]
        public DamageData Damage { get; set; }

        [XmlElement]
        public List<SocketType> Sockets { get; set; }

        [XmlElement]
        public List<string> Bonuses { get; set; }

        /// <summary>
        /// These backing fields hold the raw values; the Boss and Zone getters substitute defaults
        /// without changing them.
        /// </summary>
        private string _boss;
        private string _zone;
    }
}
