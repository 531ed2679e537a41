/*
 * Event argument types that carry either an identifier (an item id or a character name) or a
 * downloaded XML element. ArmouryService raises the two XML-carrying types, one event per
 * successful item or character download.
 */
using System;
using System.Xml.Linq;

namespace HeadCounter.Armourer.Base
{
    public class ItemDownloadedEventArgs : EventArgs
    {
        public readonly int Id;

        public ItemDownloadedEventArgs(int id)
        {
            Id = id;
        }
    }

    public class CharacterDownloadedEventArgs : EventArgs
    {
        public readonly string Name;

        public CharacterDownloadedEventArgs(string name)
        {
            Name = name;
        }
    }

    public class ItemDataDownloadedEventArgs : EventArgs
    {
        /// <summary>
        /// This is the itemTooltip element that Itemiser returns, passed on unchanged.
        /// </summary>
        public readonly XElement ItemXml;

        public ItemDataDownloadedEventArgs(XElement itemXml)
        {
            ItemXml = itemXml;
        }
    }
    public class CharacterDataDownloadedEventArgs : EventArgs
    {
        /// <summary>
        /// This is the characterInfo element that Census returns.
        /// </summary>
        public readonly XElement CharacterXml;

        public CharacterDataDownloadedEventArgs(XElement characterXml)
        {
            CharacterXml = characterXml;
        }
    }
}
