/*
 * Coordinates five data stores (options, user options, guild, raid history and loot table) behind
 * one save and change-tracking surface. Initialise has to run once after construction. It lets the
 * guild hook its own events, attaches this service's handlers to roster and raid history changes,
 * and then clears every dirty flag. After that, any roster or raid change marks all five stores
 * dirty. Removing a raid also drops raiders who appear in no remaining raid. Dispose detaches the
 * handlers attached here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Data.Interfaces;

namespace ZentaRen.HeadCounter.Data
{
    public class HeadCounterService : IHeadCounterService, IDisposable
    {
        private IOptions _options;
        private IUserOptions _userOptions;
        private IGuild _guild;
        private IRaidHistory _raidHistory;
        private ILootTable _lootTable;

        public HeadCounterService(IOptions options, IUserOptions userOptions, IGuild guild, IRaidHistory raidHistory, ILootTable lootTable)
        {
            _options=options;
            _userOptions=userOptions;
            _guild=guild;
            _raidHistory=raidHistory;
            _lootTable=lootTable;
        }

        #region IHeadCounterService Members

        public void Initialise()
        {
            _guild.SubscribeEvents();
            SubscribeEvents();
            // This step runs last so the service starts with no pending changes, whatever flags
            // the stores held before.
            SetClean();
        }

        /// <summary>
        /// The stores are saved in a fixed order, and the flags are cleared only after all of them.
        /// If one Save throws, the later stores are not saved and the dirty flags stay as they
        /// were.
        /// </summary>
        public void Save()
        {
            _options.Save();
            _userOptions.Save();
            _guild.Save();
            _raidHistory.Save();
            _lootTable.Save();
            SetClean();
        }

        public bool IsDirty
        {
            get
            {
                // This is true as soon as any one store reports a change, because || stops at the
                // first dirty store.
                return ( _options.IsDirty ||
                         _userOptions.IsDirty ||
                         _guild.IsDirty ||
                         _raidHistory.IsDirty ||
                         _lootTable.IsDirty );
            }
        }

        public bool IsClean
        {
            get
            {
                return !IsDirty;
            }
        }

        /// <summary>
        /// Every store is marked, not only the one that changed.
        /// </summary>
        public void SetDirty()
        {
            _options.SetDirty();
            _userOptions.SetDirty();
            _guild.SetDirty();
            _raidHistory.SetDirty();
            _lootTable.SetDirty();
        }

        public void SetClean()
        {
            _options.SetClean();
            _userOptions.SetClean();
            _guild.SetClean();
            _raidHistory.SetClean();
            _lootTable.SetClean();
        }

        #endregion

        #region Event Sinks

        private void SubscribeEvents()
        {
            _guild.RaiderAdded += new EventHandler<RosterChangedEventArgs>( GuildRaiderAdded );
            _guild.RaiderRemoved += new EventHandler<RosterChangedEventArgs>( GuildRaiderRemoved );

            _raidHistory.RaidAdded += new EventHandler<RaidsHistoryChangedEventArgs>( RaidHistoryRaidAdded );
            _raidHistory.RaidRemoved += new EventHandler<RaidsHistoryChangedEventArgs>( RaidHistoryRaidRemoved );
        }

        private void UnsubscribeEvents()
        {
            // Removal works with fresh delegate instances because delegates compare equal when
            // they wrap the same method on the same object.
            _guild.RaiderAdded -= new EventHandler<RosterChangedEventArgs>( GuildRaiderAdded );
            _guild.RaiderRemoved -= new EventHandler<RosterChangedEventArgs>( GuildRaiderRemoved );

            _raidHistory.RaidAdded -= new EventHandler<RaidsHistoryChangedEventArgs>( RaidHistoryRaidAdded );
            _raidHistory.RaidRemoved -= new EventHandler<RaidsHistoryChangedEventArgs>( RaidHistoryRaidRemoved );
        }

        private void GuildRaiderAdded( object sender, RosterChangedEventArgs e )
        {
            SetDirty();
        }

        private void GuildRaiderRemoved( object sender, RosterChangedEventArgs e )
        {
            SetDirty();
        }

        private void RaidHistoryRaidAdded( object sender, RaidsHistoryChangedEventArgs e )
        {
            SetDirty();
        }

        private void RaidHistoryRaidRemoved( object sender, RaidsHistoryChangedEventArgs e )
        {
            // collect all raiders we should finally remove
            List<string> doomed = new List<string>();

            // A raider is kept when FirstOrDefault finds any raid they attended on any character.
            // With an empty raid history, every raider is queued for removal.
            _guild.Raiders.ForEach((raider) => {
                Raid attendedRaid = _raidHistory.Raids.Where( raid=>raid.RaiderAttendedAnyChar( raider.Name ) ).FirstOrDefault();

                // Check raider is still in raid history.  If they are not then remove them.
                if ( attendedRaid==null )
                {
                    // The attendance test matches on Name, but the queue holds Identity.
                    doomed.Add( raider.Identity );
                }
            } );

            // now finally remove them
            doomed.ForEach( ( d ) => _guild.RemoveRaider( d ) );
            // The flags are set after the removals, so both the pruned roster and the raid change
            // show as unsaved.
            SetDirty();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose only detaches the handlers. It neither saves nor clears the dirty flags.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeEvents();
        }

        #endregion
    }
}
