/*
 * Contract for guild-wide settings. It holds the guild name, region and realm, the short and long
 * period lengths with a default period, item level settings, attendance limits and thresholds,
 * loot overrides and a basic-mode switch. Many flags choose which statistics to show. The Show
 * flags form a grid of three periods (ShortPeriod, LongPeriod, Lifetime) by statistic, so a new
 * statistic needs one flag for each period.
 */
using System.Collections.Generic;
using HeadCounter.Armourer.Base;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Data.Interfaces
{
    public interface IOptions : IPersistable
    {
        string GuildName { get; set; }
        WowRegion Region { get; set; }
        string Realm { get; set; }
        int ShortPeriodLength { get; set; }
        int LongPeriodLength { get; set; }
        Period DefaultPeriod { get; set; }
        int iLevelBase { get; set; }
        int iLevelProgression { get; set; }
        int iLevelTierDifference { get; set; }

        /// <summary>
        /// The attendance limits are whole-number percentages and counts, while the High, Good and
        /// Fair thresholds below are doubles.
        /// </summary>
        int MaxEffectiveAttendancePercent { get; set; }
        int MinAttendancePercent { get; set; }
        int MinAttendanceCount { get; set; }
        bool ReportOptionalRaids { get; set; }
        double HighAttendancePercentage { get; set; }
        double GoodAttendancePercentage { get; set; }
        double FairAttendancePercentage { get; set; }

        /// <summary>
        /// The list is settable, so a caller can replace the whole override collection rather than
        /// only edit it.
        /// </summary>
        List<LootOverride> Overrides { get; set; }

        bool AutoApplyAttendanceCreditToDeletedRaiders { get; set; }
        /// <summary>
        /// Attendance flags come in three forms for each period: plain, All and Effective.
        /// </summary>
        bool ShowShortPeriodAllAttendance { get; set; }
        bool ShowShortPeriodAttendance { get; set; }
        bool ShowLongPeriodAttendance { get; set; }
        bool ShowLongPeriodAllAttendance { get; set; }
        bool ShowLifetimeAttendance { get; set; }
        bool ShowLifetimeAllAttendance { get; set; }
        bool ShowShortPeriodEffectiveAttendance { get; set; }
        bool ShowLongPeriodEffectiveAttendance { get; set; }
        bool ShowLifetimeEffectiveAttendance { get; set; }
        bool ShowShortPeriodLootCount { get; set; }
        bool ShowLongPeriodLootCount { get; set; }
        bool ShowLifetimeLootCount { get; set; }
        bool ShowShortPeriodLootValue { get; set; }
        bool ShowLongPeriodLootValue { get; set; }
        bool ShowLifetimeLootValue { get; set; }
        bool ShowShortPeriodLootRate { get; set; }
        bool ShowLongPeriodLootRate { get; set; }
        bool ShowLifetimeLootRate { get; set; }
        bool ShowShortPeriodLootWeightedValue { get; set; }
        bool ShowLongPeriodLootWeightedValue { get; set; }
        bool ShowLifetimeLootWeightedValue { get; set; }
        bool ShowShortPeriodWeightedLootRate { get; set; }
        bool ShowLongPeriodWeightedLootRate { get; set; }
        bool ShowLifetimeWeightedLootRate { get; set; }
        bool ShowShortPeriodLootPriority { get; set; }
        bool ShowLongPeriodLootPriority { get; set; }
        bool ShowLifetimeLootPriority { get; set; }
        
        bool UseBasicMode { get; set; }
    }
}
