/*
 * Wraps one imported loot entry for display and editing, looking its item up in the shared loot
 * table by id. When the id is unknown, the view model subscribes to the table's download event and
 * requests the item asynchronously. Downloading stays true until a matching ItemDownloaded
 * arrives. The handler then stores the item, unsubscribes and raises change notifications for
 * every property derived from it. Ignore and LooterName are edited during import to decide whether
 * and how the entry is stored.
 */
using System;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Common;
using ZentaRen.HeadCounter.Commands;
using HeadCounter.Armourer.Base;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class HeadCountLootViewModel : ViewModelBase
    {
        private readonly ILootTable _lootTable = ObjectFactory.GetInstance<ILootTable>();

        private int _id;
        private bool _ignore = false;
        private bool _downloading;

        private LootItem _item;

        private string _looterName;
        
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // A known item is used at once. Otherwise the item remains null, and Zone, LootUri
                // and IsHeroic return fallbacks until the download completes.
                if (_lootTable.HasItem(_id))
                {
                    _item = _lootTable[_id];
                }
                else
                {
                    Downloading = true;
                    _lootTable.ItemDownloaded += new EventHandler<ItemDownloadedEventArgs>(LootTableItemDownloaded);
                    // The event handler must already be attached when this call is made, so the
                    // completion notice cannot be missed.
                    _lootTable.DownloadItemAsynch(_id, false);
                }
            }
        }
        public string Name { get; set; }
        public string Boss { get; set; }
        public DateTime Time { get; set; }
        public int Cost { get; set; }

        public string LootType { get; set; }
        public string LootSubType { get; set; }

        public string LooterName
        {
            get
            {
                return _looterName;
            }
            set
            {
                _looterName = value;
                OnPropertyChanged("LooterName");
            }
        }

        public Uri LootUri 
        { 
            get 
            {
                    // Before the item is known, a fixed fallback address is returned instead.
                    return _item != null ? _item.LootUri : new Uri("http://www.wowhead.com");
            } 
        }

        public bool Ignore
        {
            get
            {
                return _ignore;
            }

            set
            {
                _ignore = value;
                OnPropertyChanged("Ignore");
            }
        }

        public bool IsKnown
        {
            get { return _item != null; }
        }

        public bool Downloading
        {
            get
            {
                return _downloading;
            }

            set  
            {
                _downloading = value;
                OnPropertyChanged("Downloading");
            }
        }

        public string Zone
        {
            get
            {
                if (IsKnown)
                {
                    return _item.Zone;
                }
                return "";
            }
        }

        /// <summary>
        /// Compares item level to a raid-size threshold: level 251 is heroic for a smaller raid (at
        /// least 245) but not for a 25-man raid (at least 258). Returns false while the item is
        /// unknown.
        /// </summary>
        public bool IsHeroic(bool twentyFiveManRaid)
        {
            if (IsKnown)
            {
                if (twentyFiveManRaid)
                {
                    return (_item.iLevel >= 258);
                }
                else
                {
                    return _item.iLevel >= 245;
                }
            }
            return false;
        }

        private void LootTableItemDownloaded(object sender, global::HeadCounter.Armourer.Base.ItemDownloadedEventArgs e)
        {
            // The loot table raises the event for every downloaded item, so only the id this entry
            // asked for is handled.
            if(e.Id == _id)
            {
                _item = _lootTable[_id];
                // Removing a new delegate works because delegates for the same method on the same
                // instance compare equal.
                _lootTable.ItemDownloaded -= new EventHandler<ItemDownloadedEventArgs>(LootTableItemDownloaded);
                Downloading = false;
                OnPropertyChanged("IsKnown");
                OnPropertyChanged("Zone");
                OnPropertyChanged("LootUri");

            }
        }
    }
}
