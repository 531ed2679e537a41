/*
 * Works out per-raider loot figures over a short, a long and a lifetime raid window, plus
 * guild-wide averages of them. Each raider passed to Process gets a count, value, rate and
 * weighted rate for all three windows written back onto it. Running totals and looter counts build
 * up in instance fields along the way. Initialise zeroes that state before a run, and the mean
 * properties divide the totals by the number of raiders processed. PostProcess sets each priority
 * figure from the middle of the sorted priorities of the guild's active raiders, so it needs
 * Process to have already filled those priorities in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Calculators

{
    public class LootMetricCalculator : PeriodicCalculation
    {
        /// <summary>
        /// Resolved from the StructureMap container once, when the type is first used, and shared
        /// by every instance; Options supplies the item-level threshold and Guild the active
        /// raiders read in PostProcess.
        /// </summary>
        private static readonly IOptions Options = ObjectFactory.GetInstance<IOptions>();
        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        /// <summary>
        /// Counts the raiders seen since Initialise; it is the divisor for every non-priority mean
        /// property.
        /// </summary>
        private int _raiderCount;
        /// <summary>
        /// Counts raiders whose loot value in that window was non-zero.
        /// </summary>
        private int _shortPeriodLooterCount;
        private int _longPeriodLooterCount;
        private int _lifetimeLooterCount;

        /// <summary>
        /// Holds sums over all processed raiders; LootMetric is a struct, so its properties are set
        /// on the field itself rather than on a copy.
        /// </summary>
        private LootMetric _shortTotals;
        /// <summary>
        /// The totals are doubles, so this divides in floating point: 30 items over 8 raiders gives
        /// 3.75.
        /// </summary>
        public double ShortPeriodLootCountMean { get { return _shortTotals.LootCount / _raiderCount; } }
        public double ShortPeriodLootValueMean { get { return _shortTotals.LootValue / _raiderCount; } }
        public double ShortPeriodLootRateMean { get { return _shortTotals.LootRate / _raiderCount; } }
        public double ShortPeriodWeightedLootRateMean { get { return _shortTotals.WeightedLootRate / _raiderCount; } }
        public double? ShortPeriodLootPriorityMean { get; private set; }

        private LootMetric _longTotals;

        public double LongPeriodLootCountMean
        {
            get { return _longTotals.LootCount / _raiderCount; }
        }

        public double LongPeriodLootValueMean
        {
            get { return _longTotals.LootValue / _raiderCount; }
        }

        public double LongPeriodLootRateMean
        {
            get { return _longTotals.LootRate / _raiderCount; }
        }

        public double LongPeriodWeightedLootRateMean
        {
            get { return _longTotals.WeightedLootRate / _raiderCount; }
        }

        public double? LongPeriodLootPriorityMean { get; private set; }

        private LootMetric _lifetimeTotals;
        public double LifetimeLootCountMean { get { return _lifetimeTotals.LootCount / _raiderCount; } }
        public double LifetimeLootValueMean { get { return _lifetimeTotals.LootValue / _raiderCount; } }
        public double LifetimeLootRateMean { get { return _lifetimeTotals.LootRate / _raiderCount; } }
        public double LifetimeWeightedLootRateMean { get { return _lifetimeTotals.WeightedLootRate / _raiderCount; } }
        public double? LifetimeLootPriorityMean { get; private set; }

        public LootMetricCalculator(int shortPeriod, int longPeriod)
            : base(shortPeriod, longPeriod)
        {
        }

        /// <summary>
        /// Resets every counter and total so that a later run does not add onto the figures of an
        /// earlier one.
        /// </summary>
        protected override void Initialise()
        {
            base.Initialise();

            _raiderCount = 0;
            _shortPeriodLooterCount = 0;
            _longPeriodLooterCount = 0;
            _lifetimeLooterCount = 0;

            _shortTotals.LootCount = 0;
            _shortTotals.LootRate = 0;
            _shortTotals.LootValue = 0;
            _shortTotals.WeightedLootRate = 0;

            _longTotals.LootCount = 0;
            _longTotals.LootRate = 0;
            _longTotals.LootValue = 0;
            _longTotals.WeightedLootRate = 0;

            _lifetimeTotals.LootCount = 0;
            _lifetimeTotals.LootRate = 0;
            _lifetimeTotals.LootValue = 0;
            _lifetimeTotals.WeightedLootRate = 0;
        }

        /// <summary>
        /// Adds one raider, fills its loot fields for each window in turn and adds them to that
        /// window's totals.
        /// </summary>
        protected override void Process(Raider raider)
        {
            _raiderCount++;
            ShortPeriodLootPriorityMean = 0;
            LongPeriodLootPriorityMean = 0;
            LifetimeLootPriorityMean = 0;

            CalculateShortLootMetric(raider);
            CalculateLongLootMetric(raider);
            CalculateLifetimeLootMetric(raider);
        }

        protected override void PostProcess()
        {
            ShortPeriodLootPriorityMean = ShortPeriodLootPriorityMean/_shortPeriodLooterCount;
            LongPeriodLootPriorityMean = LongPeriodLootPriorityMean/_longPeriodLooterCount;
            LifetimeLootPriorityMean = LifetimeLootPriorityMean/_lifetimeLooterCount;

            // Takes the raiders that have a priority, sorts those values and picks index Count/2,
            // so five values give the third and four give the third as well (the upper of the
            // middle pair); with no values, ElementAtOrDefault yields null.
            var shortArray = Guild.ActiveRaiders.Where(r => r.ShortPeriodLootPriority.HasValue).Select(r => r.ShortPeriodLootPriority).OrderBy(r => r.Value).ToArray();
            ShortPeriodLootPriorityMean = shortArray.ElementAtOrDefault(shortArray.Count()/2);

            var longArray = Guild.ActiveRaiders.Where(r => r.LongPeriodLootPriority.HasValue).Select(r => r.LongPeriodLootPriority).OrderBy(r => r.Value).ToArray();
            LongPeriodLootPriorityMean = longArray.ElementAtOrDefault(longArray.Count()/2);

            var lifetimeArray = Guild.ActiveRaiders.Where(r => r.LifetimeLootPriority.HasValue).Select(r => r.LifetimeLootPriority).OrderBy(r => r.Value).ToArray();
            LifetimeLootPriorityMean = lifetimeArray.ElementAtOrDefault(lifetimeArray.Count()/2);
        }

        private void CalculateShortLootMetric(Raider raider)
        {
            var shortLootMetric = CalculateLootMetrics(raider, ShortRaidingPeriod);
            raider.ShortPeriodLootValue = shortLootMetric.LootValue;
            raider.ShortPeriodLootRate = shortLootMetric.LootRate;
            // The count is held as a double in LootMetric and narrowed back to int for the raider.
            raider.ShortPeriodLootCount = (int)shortLootMetric.LootCount;
            raider.ShortPeriodWeightedLootRate = shortLootMetric.WeightedLootRate;

            // Raiders with no valued loot get a null priority, which keeps them out of the looter
            // count and out of the ordering done in PostProcess.
            if (shortLootMetric.LootValue != 0)
            {
                // Priority is loot value per unit of effective attendance, so a value of 12 over
                // an attendance of 0.8 gives 15.
                raider.ShortPeriodLootPriority = (shortLootMetric.LootValue/raider.ShortPeriodEffectiveAttendance);
                _shortPeriodLooterCount++;
                ShortPeriodLootPriorityMean += raider.ShortPeriodLootPriority;
            }
            else
            {
                raider.ShortPeriodLootPriority = null;
            }

            // Totals take the values already stored on the raider, so the count added is the
            // int-narrowed one.
            _shortTotals.LootCount += raider.ShortPeriodLootCount;
            _shortTotals.LootRate += raider.ShortPeriodLootRate;
            _shortTotals.LootValue += raider.ShortPeriodLootValue;
            _shortTotals.WeightedLootRate += raider.ShortPeriodWeightedLootRate;
        }

        /// <summary>
        /// Follows the same steps as the short window, applied to LongRaidingPeriod and the
        /// long-period raider fields.
        /// </summary>
        private void CalculateLongLootMetric(Raider raider)
        {
            var longLootMetric = CalculateLootMetrics(raider, LongRaidingPeriod);
            raider.LongPeriodLootValue = longLootMetric.LootValue;
            raider.LongPeriodLootRate = longLootMetric.LootRate;
            raider.LongPeriodLootCount = (int)longLootMetric.LootCount;
            raider.LongPeriodWeightedLootRate = longLootMetric.WeightedLootRate;

            if (longLootMetric.LootValue != 0)
            {
                raider.LongPeriodLootPriority = (longLootMetric.LootValue/raider.LongPeriodEffectiveAttendance);
                _longPeriodLooterCount++;
                LongPeriodLootPriorityMean += raider.LongPeriodLootPriority;
            }
            else
            {
                raider.LongPeriodLootPriority = null;
            }

            _longTotals.LootCount += raider.LongPeriodLootCount;
            _longTotals.LootRate += raider.LongPeriodLootRate;
            _longTotals.LootValue += raider.LongPeriodLootValue;
            _longTotals.WeightedLootRate += raider.LongPeriodWeightedLootRate;
        }

        /// <summary>
        /// Follows the same steps as the short window, applied to LifetimeRaidingPeriod and the
        /// lifetime raider fields.
        /// </summary>
        private void CalculateLifetimeLootMetric(Raider raider)
        {
            var lifetimeLootMetric = CalculateLootMetrics(raider, LifetimeRaidingPeriod);
            raider.LifetimeLootValue = lifetimeLootMetric.LootValue;
            raider.LifetimeLootRate = lifetimeLootMetric.LootRate;
            raider.LifetimeLootCount = (int)lifetimeLootMetric.LootCount;
            raider.LifetimeWeightedLootRate = lifetimeLootMetric.WeightedLootRate;

            if (lifetimeLootMetric.LootValue != 0)
            {
                raider.LifetimeLootPriority = (lifetimeLootMetric.LootValue/raider.LifetimeEffectiveAttendance);
                _lifetimeLooterCount++;
                LifetimeLootPriorityMean += raider.LifetimeLootPriority;
            }
            else
            {
                raider.LifetimeLootPriority = null;
            }

            _lifetimeTotals.LootCount += raider.LifetimeLootCount;
            _lifetimeTotals.LootRate += raider.LifetimeLootRate;
            _lifetimeTotals.LootValue += raider.LifetimeLootValue;
            _lifetimeTotals.WeightedLootRate += raider.LifetimeWeightedLootRate;
        }

        /// <summary>
        /// Builds one raider's metric for a window: GetAdjustedRaidingPeriod narrows the window
        /// first, then the code counts the raids attended on any character and collects the loot
        /// the raider won in them.
        /// </summary>
        private LootMetric CalculateLootMetrics(Raider raider, IEnumerable<Raid> raidingPeriod)
        {
            var lootMetric = new LootMetric();
            var adjustedRaidingPeriod = GetAdjustedRaidingPeriod(raider, raidingPeriod, true);
            var adjustedAttendedRaids = adjustedRaidingPeriod.Where(r => r.RaiderAttendedAnyChar(raider.MainName)).Count();
            // Keeps only drops that have an item, were won by this raider's identity, and have an
            // item level strictly above Options.iLevelBase.
            var items = adjustedRaidingPeriod.SelectMany(r => r.Loot, (r, l) => new {r, l})
                              .Where(a => a.l.Item != null && a.l.WinnerIdentity == raider.Identity && a.l.Item.iLevel > Options.iLevelBase)
                              .Select(a => a.l.Item);

            // items is a deferred query, so it is evaluated again here, in the ForEach, and once
            // more for LootRate.
            lootMetric.LootCount = items.Count();

            double weightedValue = 0;
            // Each item is valued for this particular raider, and the sum of those values becomes
            // LootValue.
            items.ForEach(i => weightedValue += LootValueCalculator.LootValue(i, raider));
            lootMetric.LootValue = weightedValue;
            // Rates are per attended raid and fall back to zero when no raid was attended: 3 items
            // over 6 raids gives 0.5.
            lootMetric.LootRate = adjustedAttendedRaids == 0 ? 0 : (double)items.Count()/adjustedAttendedRaids;
            lootMetric.WeightedLootRate = adjustedAttendedRaids == 0 ? 0 : weightedValue/adjustedAttendedRaids;

            return lootMetric;
        }

        /// <summary>
        /// Holds the four figures for one window, either for a single raider or summed over all of
        /// them.
        /// </summary>
        private struct LootMetric
        {
            public double LootCount { get; set; }
            public double LootValue { get; set; }
            public double LootRate { get; set; }
            public double WeightedLootRate { get; set; }
        }
    }
}
