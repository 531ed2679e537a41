/*
 * Holds guild-wide settings as public read/write properties that XmlSerializer can save and
 * reload. It covers guild and realm identity, the lengths of the short and long reporting periods,
 * item-level and attendance thresholds, and loot overrides. It also holds a set of flags choosing
 * which attendance and loot figures a report shows. It has no logic of its own.
 */
using System;
using System.Collections.Generic;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using HeadCounter.Armourer.Base;

namespace ZentaRen.HeadCounter.Data.Domain
{
    [Serializable]
    public class Options
    {
        #region Options
        public string GuildName { get; set; }
        public WowRegion Region { get; set; }
        public string Realm { get; set; }
        public int ShortPeriodLength { get; set; }
        public int LongPeriodLength { get; set; }
        public Period DefaultPeriod { get; set; }

        /// <summary>
        /// These three ints have no initial values here, so like every value-type setting they are
        /// zero until set or loaded.
        /// </summary>
        public int iLevelBase { get; set; }
        public int iLevelProgression { get; set; }
        public int iLevelTierDifference { get; set; }

        public int MaxEffectiveAttendancePercent { get; set; }
        public int MinAttendancePercent { get; set; }
        public int MinAttendanceCount { get; set; }

        public bool ReportOptionalRaids {get; set; }

        /// <summary>
        /// The three thresholds are independent doubles; nothing here keeps High, Good and Fair in
        /// any order.
        /// </summary>
        public double HighAttendancePercentage { get; set; }
        public double GoodAttendancePercentage { get; set; }
        public double FairAttendancePercentage { get; set; }

        /// <summary>
        /// Starts null because nothing here creates the list, so code that adds to it on a new
        /// Options must create it first.
        /// </summary>
        public List<LootOverride> Overrides { get; set; }
        #endregion

        #region Report Output Options

        /// <summary>
        /// Each Show flag below pairs a period (short, long or lifetime) with one figure. Bools
        /// default to false, so a freshly constructed Options enables none of them.
        /// </summary>
        public bool AutoApplyAttendanceCreditToDeletedRaiders { get; set; }

        public bool ShowShortPeriodAllAttendance { get; set; }

        public bool ShowShortPeriodAttendance { get; set; }

        public bool ShowLongPeriodAttendance { get; set; }

        public bool ShowLongPeriodAllAttendance { get; set; }

        public bool ShowLifetimeAttendance { get; set; }

        public bool ShowLifetimeAllAttendance { get; set; }

        public bool ShowShortPeriodEffectiveAttendance { get; set; }

        public bool ShowLongPeriodEffectiveAttendance { get; set; }

        public bool ShowLifetimeEffectiveAttendance { get; set; }

        public bool ShowShortPeriodLootCount { get; set; }

        public bool ShowLongPeriodLootCount { get; set; }

        public bool ShowLifetimeLootCount { get; set; }

        public bool ShowShortPeriodLootValue { get; set; }

        public bool ShowLongPeriodLootValue { get; set; }

        public bool ShowLifetimeLootValue { get; set; }

        public bool ShowShortPeriodLootRate { get; set; }

        public bool ShowLongPeriodLootRate { get; set; }

        public bool ShowLifetimeLootRate { get; set; }

        public bool ShowShortPeriodLootWeightedValue { get; set; }

        public bool ShowLongPeriodLootWeightedValue { get; set; }

        public bool ShowLifetimeLootWeightedValue { get; set; }

        public bool ShowShortPeriodWeightedLootRate { get; set; }

        public bool ShowLongPeriodWeightedLootRate { get; set; }

        public bool ShowLifetimeWeightedLootRate { get; set; }

        public bool ShowShortPeriodLootPriority { get; set; }

        public bool ShowLongPeriodLootPriority { get; set; }

        public bool ShowLifetimeLootPriority { get; set; }

        public bool PostInMono { get; set; }

        #endregion
    }
}
