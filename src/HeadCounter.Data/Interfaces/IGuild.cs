/*
 * Contract for the guild roster. It covers the guild name, raiders in four listings, loot
 * statistics for the short, long and lifetime periods, and loot-rate spread bounds. Raiders are
 * added with a class, race and join date, and removed by a string key. The RaiderAdded and
 * RaiderRemoved events let listeners follow changes, and HeadCounterService marks every store
 * dirty on both. HeadCounterService.Initialise calls SubscribeEvents before attaching its own
 * handlers.
 */
using System;
using System.Collections.Generic;
using HeadCounter.Armourer.Base;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Data.Interfaces
{
    public interface IGuild : IPersistable
    {
        #region Properties

        string Name { get; set; }
        int NumberOfRaiders { get; }

        IEnumerable<Raider> Raiders { get; }
        IEnumerable<Raider> ActiveRaiders { get; }
        IEnumerable<Raider> RaidersByMain { get; }
        IEnumerable<Raider> ActiveRaidersByMain { get; }

        double ShortPeriodLootCountMean { get; set; }
        double ShortPeriodLootValueMean { get; set; }
        double ShortPeriodLootRateMean { get; set; }
        double ShortPeriodWeightedLootRateMean { get; set; }
        /// <summary>
        /// Only the priority means are nullable, so a period can lack a priority mean while its
        /// other means are plain numbers.
        /// </summary>
        double? ShortPeriodLootPriorityMean { get; set; }

        double LongPeriodLootCountMean { get; set; }
        double LongPeriodLootValueMean { get; set; }
        double LongPeriodLootRateMean { get; set; }
        double LongPeriodWeightedLootRateMean { get; set; }
        double? LongPeriodLootPriorityMean { get; set; }

        double LifetimeLootCountMean { get; set; }
        double LifetimeLootValueMean { get; set; }
        double LifetimeLootRateMean { get; set; }
        double LifetimeWeightedLootRateMean { get; set; }
        double? LifetimeLootPriorityMean { get; set; }

        double LootRateStdDev { get; set; }
        /// <summary>
        /// Unlike the standard deviation, Low and High have no setter here, so they cannot be
        /// assigned through this interface.
        /// </summary>
        double LootRateLow { get; }
        double LootRateHigh { get; }

        double WeightedLootRateStdDev { get; set; }
        double WeightedLootRateLow { get; }
        double WeightedLootRateHigh { get; }

        #endregion

        #region Methods

        void AddRaider( string characterName, CharacterClass characterClass, CharacterRace characterRace, DateTime joined );

        /// <summary>
        /// HeadCounterService passes a raider's Identity here when it prunes raiders after a raid
        /// is removed.
        /// </summary>
        void RemoveRaider( string characterName );

        #endregion

        #region Events
        
        event EventHandler<RosterChangedEventArgs> RaiderAdded;

        event EventHandler<RosterChangedEventArgs> RaiderRemoved;

        event EventHandler<CharacterDownloadedEventArgs> CharacterDownloaded;

        #endregion

        #region Helper Methods

        bool IsMember( string name );

        Raider FindRaider( string characterName );

        void DownloadCharacterAsynch( WowRegion region, string realm, string name );

        void SubscribeEvents();

        void UnsubscribeEvents();

        #endregion
    }
}
