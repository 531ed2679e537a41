/*
 * Builds a LootItem from one item XML element. MakeLootItem starts a fresh item in the shared
 * _item field and reads the ID, name, icon and item level. It then runs each Parse helper; these
 * either fill stat properties or append display lines to Bonuses. Finally it applies any matching
 * override from IOptions. Because every helper writes through _item, overlapping calls on one
 * instance would mix their results. An exception is logged and its message stored in Name, so the
 * caller receives the partly filled item instead of the exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ZentaRen.Base;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;

namespace ZentaRen.HeadCounter.Data.Parsers
{
    public class ItemXmlParser
    {
        /// <summary>
        /// Item built by the current MakeLootItem call. Every Parse helper reads and writes it.
        /// </summary>
        private LootItem _item;

        public LootItem MakeLootItem(XElement xml)
        {
            // A new item per call keeps values from an earlier parse out of this one.
            _item = new LootItem();

            try
            {
                // A missing id, name, icon or itemLevel element throws NullReferenceException.
                // Control then lands in the catch with whatever fields were already set.
                _item.ID = Convert.ToInt32(xml.Element("id").Value);
                _item.Name = xml.Element("name").Value;
                _item.Icon = xml.Element("icon").Value;
                _item.iLevel = Convert.ToInt32(xml.Element("itemLevel").Value);

                // Rating and power helpers append text lines to Bonuses in this call order, and
                // spell lines follow them, so reordering these calls changes the order in which
                // bonuses are listed.
                ParseUnique(xml);
                ParseStamina(xml);
                ParseIntellect(xml);
                ParseSpirit(xml);
                ParseAgility(xml);
                ParseStrength(xml);
                ParseAttackPower(xml);
                ParseSpellPower(xml);
                ParseHasteRating(xml);
                ParseCriticalStrikeRating(xml);
                ParseDefenseRating(xml);
                ParseDodgeRating(xml);
                ParseHitRating(xml);
                ParseArmourPenetrationRating(xml);
                ParseSpellData(xml.Element("spellData"));
                // equipData is passed without a null check. ParseEquipData dereferences it, so an
                // item with no equipData ends in the catch.
                ParseEquipData(xml.Element("equipData"));
                ParseDamageData(xml.Element("damageData"));
                ParseSocketData(xml.Element("socketData"));
                ParseItemSource(xml.Element("itemSource"));

                // Runs last so an override's slot and item level replace the parsed values.
                CheckForOverride();
            }
            catch (Exception ex)
            {
                // Uses a logger resolved from the container. The message then replaces Name, so
                // the failure shows wherever the item's name is displayed.
                ObjectFactory.GetInstance<ILog<ItemXmlParser>>().Error("Exception parsing item " + _item.ID + "(" + ex.Message + ")");
                _item.Name = ex.Message;
            }
            return _item;
        }


        /// <summary>
        /// Maps the source type to zone and boss text. Creature drops take the area and creature
        /// names; chest and quest sources get a fixed label and an empty zone. Any other value
        /// leaves both fields unchanged.
        /// </summary>
        private void ParseItemSource(XElement xml)
        {
            if (xml == null)
                return;

            // A missing value attribute throws, and so do missing areaName or creatureName
            // attributes on a creature drop.
            string source = xml.Attribute("value").Value;

            if (source == "sourceType.creatureDrop")
            {
                _item.Zone = xml.Attribute("areaName").Value;
                _item.Boss = xml.Attribute("creatureName").Value;
            }
            else if (source == "sourceType.gameObjectDrop")
            {
                _item.Zone = "";
                _item.Boss = "Chest Drop";
            }
            else if (source == "sourceType.questReward")
            {
                _item.Zone = "";
                _item.Boss = "Quest Reward";
            }
        }


        /// <summary>
        /// Sockets stays null when socketData is absent and becomes an empty list when socketData
        /// has no socket children. Each color must match a SocketType member name exactly, or
        /// Enum.Parse throws ArgumentException into MakeLootItem's catch.
        /// </summary>
        private void ParseSocketData(XElement socketData)
        {
            if (socketData == null)
                return;

            _item.Sockets = new List<SocketType>();
            var sockets = socketData.Elements("socket");
            sockets.ForEach(s =>
                                {
                                    var color = s.Attribute("color").Value;
                                    _item.Sockets.Add((SocketType)Enum.Parse(typeof(SocketType), color));
                                }
                            );
        }

        /// <summary>
        /// Requires both damageData and its damage child; otherwise Damage is left unset.
        /// </summary>
        private void ParseDamageData(XElement damageData)
        {
            if (damageData == null)
                return;

            var damage = damageData.Element("damage");
            if (damage == null)
                return;

            var speed = damageData.Element("speed");
            var dps = damageData.Element("dps");
            // min and max are mandatory, while speed and dps default to 0. Both are parsed with
            // the invariant culture, so a '.' decimal point reads correctly under any current
            // culture.
            _item.Damage = new DamageData
                               {
                                   Min = Convert.ToInt32(damage.Element("min").Value),
                                   Max = Convert.ToInt32(damage.Element("max").Value),
                                   Speed = speed != null ? Convert.ToDouble(speed.Value, CultureInfo.InvariantCulture) : 0,
                                   DPS = dps != null ? Convert.ToDouble(dps.Value, CultureInfo.InvariantCulture) : 0
                               };
        }

        /// <summary>
        /// Turns each spell into a bonus line prefixed by its trigger: 0 gives "Use: ", 1 "Equip:
        /// ", 2 "Chance on hit: ". Any other trigger adds the description with no prefix, so
        /// trigger 1 with desc "X" yields "Equip: X".
        /// </summary>
        private void ParseSpellData(XElement spellData)
        {
            if (spellData == null)
                return;

            // Called before the loop, so a spellData element with no spells still leaves an empty
            // Bonuses list.
            CheckCreateBonuses();

            var spells = spellData.Elements("spell");
            spells.ForEach(s =>
                               {
                                   // A non-integer trigger or a missing desc fails the whole
                                   // parse.
                                   var trigger = Convert.ToInt32(s.Element("trigger").Value);
                                   var bonus = s.Element("desc").Value;

                                   string description = "";
                                   switch (trigger)
                                   {
                                       case 0:
                                           description = "Use: ";
                                           break;
                                       case 1:
                                           description = "Equip: ";
                                           break;
                                       case 2:
                                           description = "Chance on hit: ";
                                           break;
                                   }

                                   description += bonus;
                                   _item.Bonuses.Add(description);
                               });
        }

        /// <summary>
        /// Maps the numeric inventoryType to a slot. Several codes share one: 5 and 20 give Chest,
        /// 14 and 23 OffHand, 15 and 26 Ranged. Code 24 and every unlisted code, such as 4, become
        /// Other.
        /// </summary>
        LootSlot ParseSlot(int slot)
        {
            switch(slot)
            {
                case 1: return LootSlot.Head;
                case 2: return LootSlot.Neck;
                case 3: return LootSlot.Shoulder;
                case 5: return LootSlot.Chest;
                case 6: return LootSlot.Waist;
                case 7: return LootSlot.Legs;
                case 8: return LootSlot.Feet;
                case 9: return LootSlot.Wrist;
                case 10: return LootSlot.Hands;
                case 11: return LootSlot.Finger;
                case 12: return LootSlot.Trinket;
                case 13: return LootSlot.OneHand;
                case 14: return LootSlot.OffHand;
                case 15: return LootSlot.Ranged;
                case 16: return LootSlot.Back;
                case 17: return LootSlot.TwoHand;
                case 20: return LootSlot.Chest;
                case 21: return LootSlot.MainHand;
                case 23: return LootSlot.OffHand;
                case 24: return LootSlot.Other;
                case 25: return LootSlot.Thrown;
                case 26: return LootSlot.Ranged;
                case 28: return LootSlot.Relic;
                default: return LootSlot.Other;
            }
        }

        /// <summary>
        /// Strips spaces so a multi-word name can match an enum member written without them.
        /// Enum.Parse is case-sensitive here, and an unknown name throws ArgumentException.
        /// </summary>
        private ItemSubClass ParseSubClass(string subclassName)
        {
            subclassName = subclassName.Replace(" ", "");
            return (ItemSubClass) Enum.Parse(typeof (ItemSubClass), subclassName);
        }

        private void ParseEquipData(XElement xml)
        {
            // inventoryType is required, and a missing element throws. A missing subclassName sets
            // None explicitly.
            _item.Slot = ParseSlot(Convert.ToInt32(xml.Element("inventoryType").Value));
            var subclass = xml.Element("subclassName");
            if (subclass != null)
                _item.SubClass = ParseSubClass(subclass.Value);
            else
                _item.SubClass = ItemSubClass.None;
        }

        private void ParseUnique(XElement xml)
        {
            var maxCount = xml.Element("maxCount");
            if (maxCount != null)
            {
                // Unique only when maxCount is exactly 1; a value of 0 or above 1 counts as not
                // unique.
                _item.Unique = Convert.ToInt32(maxCount.Value) == 1 ? true : false;
            }
            else
            {
                _item.Unique = false;
            }
        }

        /// <summary>
        /// The core stat helpers store the integer value. When the element is absent, the property
        /// keeps the LootItem default.
        /// </summary>
        private void ParseIntellect(XElement xml)
        {
           var bonus = xml.Element("bonusIntellect");
            if (bonus != null)
            {
                _item.Intellect = Convert.ToInt32(bonus.Value);
            }
        }

        private void ParseStrength(XElement xml)
        {
            var bonus = xml.Element("bonusStrength");
            if (bonus != null)
            {
                _item.Strength = Convert.ToInt32(bonus.Value);
            }
        }

        private void ParseAgility(XElement xml)
        {
            var bonus = xml.Element("bonusAgility");
            if (bonus != null)
            {
                _item.Agility = Convert.ToInt32(bonus.Value);
            }
        }

        private void ParseSpirit(XElement xml)
        {
            var bonus = xml.Element("bonusSpirit");
            if (bonus != null)
            {
                _item.Spirit = Convert.ToInt32(bonus.Value);
            }
        }

        private void ParseStamina(XElement xml)
        {
            var bonus = xml.Element("bonusStamina");
            if (bonus != null)
            {
                _item.Stamina = Convert.ToInt32(bonus.Value);
            }
        }

        /// <summary>
        /// Rating and power helpers keep no number. They append a ready-made "Equip:" line
        /// containing the element's raw text, creating Bonuses first.
        /// </summary>
        private void ParseAttackPower(XElement xml)
        {
            var bonus = xml.Element("bonusAttackPower");
            if (bonus != null)
            {
                CheckCreateBonuses();
                _item.Bonuses.Add(string.Format("Equip: Increases attack power by {0}", bonus.Value));
            }
        }

        private void ParseHasteRating(XElement xml)
        {
            var bonus = xml.Element("bonusHasteRating");
            if (bonus != null)
            {
                CheckCreateBonuses();
                _item.Bonuses.Add(string.Format("Equip: Increases haste rating by {0}", bonus.Value));
            }
        }

        private void ParseSpellPower(XElement xml)
        {
            var bonus = xml.Element("bonusSpellPower");
            if (bonus != null)
            {
                CheckCreateBonuses();
                _item.Bonuses.Add(string.Format("Equip: Increases spell power by {0}", bonus.Value));
            }
        }

        private void ParseArmourPenetrationRating(XElement xml)
        {
            var bonus = xml.Element("bonusArmorPenetration");
            if (bonus != null)
            {
                CheckCreateBonuses();
                _item.Bonuses.Add(string.Format("Equip: Increases your armor penetration by {0}", bonus.Value));
            }
        }

        private void ParseCriticalStrikeRating(XElement xml)
        {
            var bonus = xml.Element("bonusCritRating");
            if (bonus != null)
            {
                CheckCreateBonuses();
                _item.Bonuses.Add(string.Format("Equip: Improves critical strike rating by {0}", bonus.Value));
            }
        }

        private void ParseHitRating(XElement xml)
        {
            var bonus = xml.Element("bonusHitRating");
            if (bonus != null)
            {
                CheckCreateBonuses();
                _item.Bonuses.Add(string.Format("Equip: Improves hit rating by {0}", bonus.Value));
            }
        }

        private void ParseDefenseRating(XElement xml)
        {
            var bonus = xml.Element("bonusDefenseSkillRating");
            if (bonus != null)
            {
                CheckCreateBonuses();
                _item.Bonuses.Add(string.Format("Equip: Improves defense rating by {0}", bonus.Value));
            }
        }

        private void ParseDodgeRating(XElement xml)
        {
            var bonus = xml.Element("bonusDodgeRating");
            if (bonus != null)
            {
                CheckCreateBonuses();
                _item.Bonuses.Add(string.Format("Equip: Improves dodge rating by {0}", bonus.Value));
            }
        }

        /// <summary>
        /// Creates the list lazily, so Bonuses stays null on an item with no bonus elements and no
        /// spellData. Every adder calls this before adding.
        /// </summary>
        private void CheckCreateBonuses()
        {
            if (_item.Bonuses == null)
                _item.Bonuses = new List<string>();
        }

        private void CheckForOverride()
        {
            // Resolves options from the container on each parse and takes the first override whose
            // id equals the item's ID. Later entries with the same id are ignored.
            var lootOverride = ObjectFactory.GetInstance<IOptions>().Overrides.FirstOrDefault(o => o.id == _item.ID);
            if (lootOverride != null)
            {
                _item.Slot = lootOverride.Slot;
                // Only slot and item level are overridden; every other parsed field stays as read.
                _item.iLevel = lootOverride.iLevel;
            }
        }
    }
}
