/*
 * Contract for the loot item list. HasItem and two indexers find items by numeric id or by name.
 * DownloadItemAsynch takes an id and a force flag, alongside an ItemDownloaded event.
 */
using System;
using System.Collections.Generic;
using HeadCounter.Armourer.Base;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Data.Interfaces
{
    public interface ILootTable : IPersistable
    {
        List<LootItem> Items { get; }
        bool HasItem(int id);

        LootItem this[ string itemName ] { get; }

        LootItem this[ int id ] { get; }

        event EventHandler<ItemDownloadedEventArgs> ItemDownloaded;

        void DownloadItemAsynch( int id, bool force );
    }
}
