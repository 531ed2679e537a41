/*
 * Holds the loot item table and keeps it current from item data downloaded by the armoury service.
 * At construction it loads the table from its file, or starts an empty table if there is none.
 * DownloadItemAsynch queues a request. The service's download event is handled by parsing the item
 * XML, replacing any entry with the same ID, re-sorting by name and then raising ItemDownloaded. A
 * single lock object guards the item list on all these paths, and Dispose detaches the handler
 * that the constructor subscribes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HeadCounter.Armourer;
using HeadCounter.Armourer.Base;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Domain;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Parsers;

namespace ZentaRen.HeadCounter.Data.Models
{
	public class LootTableModel : ILootTable, IPersistable, IDisposable
	{
		private LootTable _lootTable;
		private bool _isDirty;
		private readonly ItemXmlParser _xmlParser = new ItemXmlParser();
		private readonly object _sync = new object();
		private readonly IArmouryService _armouryService;
		private readonly IOptions _options;

		public event EventHandler<ItemDownloadedEventArgs> ItemDownloaded;

		public LootTableModel( IArmouryService armouryService, IOptions options )
		{
			_options = options;
			_armouryService = armouryService;

			// Load and CreateDefault both assign _lootTable; every member below reads it without a
			// null check.
			if ( File.Exists( Constants.LoottableFileName ) )
			{
				Load();
			}
			else
			{
				CreateDefault();
			}

			SubscribeEvents();
		}

		private void CreateDefault()
		{
			_lootTable = new LootTable
			{
				Items = new List<LootItem>()
			};
		}

		public void SubscribeEvents()
		{
			_armouryService.ItemDataDownloaded += ArmouryServiceItemDownloaded;
		}

		public void UnsubscribeEvents()
		{
			_armouryService.ItemDataDownloaded -= ArmouryServiceItemDownloaded;
		}

		#region ILootTable Members

		public List<LootItem> Items
		{
			get { return _lootTable.Items; }
			set { _lootTable.Items = value; }
		}

		/// <summary>
		/// Does a linear search under the lock and returns the first item with that exact name, or
		/// null.
		/// </summary>
		public LootItem this[string itemName]
		{
			get
			{
				lock ( _sync )
				{
					return Items.Where( i => i.Name == itemName ).FirstOrDefault();
				}
			}
		}

		public LootItem this[int id]
		{
			get
			{
				lock ( _sync )
				{
					return Items.Where( i => i.ID == id ).FirstOrDefault();
				}
			}
		}

		public bool HasItem( int id )
		{
			lock ( _sync )
			{
				return ( Items.FirstOrDefault( i => i.ID == id ) != null );
			}
		}

		/// <summary>
		/// Skips the request when an item with this ID is already present, unless force is true.
		/// Queuing the ID and starting the service both happen while the lock is held.
		/// </summary>
		public void DownloadItemAsynch( int id, bool force )
		{
			lock ( _sync )
			{
				LootItem item = Items.Where( i => i.ID == id ).FirstOrDefault();
				if ( item == null || force )
				{
					_armouryService.EnqueueGetItem( id );
					_armouryService.RunArmouryServiceAsync();
				}
			}
		}

		void ArmouryServiceItemDownloaded( object sender, ItemDataDownloadedEventArgs e )
		{
			LootItem item = null;
			lock ( _sync )
			{
				// The parse happens inside the lock, so a second download event waits until this
				// one has finished updating the list.
				item = _xmlParser.MakeLootItem( e.ItemXml );

				// Items below level 200 are parsed but not stored, yet ItemDownloaded below still
				// fires for them.
				if ( item.iLevel >= 200 )
				{
					// Removing the old entry before adding keeps this path from creating two
					// entries with one ID.
					LootItem old = Items.Where( i => i.ID == item.ID ).FirstOrDefault();
					if ( old != null )
					{
						Items.Remove( old );
					}
					Items.Add( item );
					// Assigns a new sorted list, so any reference to the previous Items list stops
					// seeing updates. Example: names B and A plus new C become A, B, C.
					Items = Items.OrderBy( i => i.Name ).ToList();
				}
			}
			// Fires after the lock is released, with the ID of the parsed item whether or not it
			// was stored.
			if ( item != null && ItemDownloaded != null )
			{
				ItemDownloaded( this, new ItemDownloadedEventArgs( item.ID ) );
			}
		}

		/// <summary>
		/// Overwrites Slot and iLevel on each item whose ID has an override; when several overrides
		/// match, the first in the list wins. Items without an override keep their values, and
		/// nothing is saved or marked dirty here.
		/// </summary>
		public void ProcessLootOverrides()
		{
			lock ( _sync )
			{
				Items.ForEach( item =>
								{
									LootOverride lootOverride = _options.Overrides.FirstOrDefault( o => o.id == item.ID );
									if ( lootOverride != null )
									{
										item.Slot = lootOverride.Slot;
										item.iLevel = lootOverride.iLevel;
									}
								} );
			}
		}

		#endregion

		#region IPersistable Members

		public bool IsDirty
		{
			get { return _isDirty; }
		}

		public bool IsClean
		{
			get { return !_isDirty; }
		}

		public void SetClean()
		{
			_isDirty = false;
		}

		public void SetDirty()
		{
			_isDirty = true;
		}

		private void Load()
		{
			_lootTable = SerialisationHelper.Load<LootTable>( Constants.LoottableFileName );
		}

		/// <summary>
		/// Writes the whole table to its file. The dirty flag is left as it was, so callers clear
		/// it with SetClean.
		/// </summary>
		public void Save()
		{
			SerialisationHelper.Save( Constants.LoottableFileName, _lootTable );
		}

		#endregion


		/// <summary>
		/// Only detaches from the armoury service; the table is not saved here.
		/// </summary>
		public void Dispose()
		{
			UnsubscribeEvents();
		}
	}
}
