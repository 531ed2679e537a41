/*
 * Runs a fixed sequence of calculators over a set of raiders: attendance, then loot metrics, then
 * gear metrics, then distance from the mean. Afterwards it raises Processed so listeners can react
 * to the new figures. The guild and options come from static fields, so every instance shares
 * them. The loot calculator's guild-wide means are copied onto that shared guild object. The
 * parameterless overload runs the same sequence over the guild's active raiders.
 */
using System;
using System.Collections.Generic;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Calculators
{
    public class CalculationService : ICalculationService
    {
        /// <summary>
        /// Static initializers run when the type is first used, so the StructureMap container must
        /// already be configured by then; both objects are resolved once and kept.
        /// </summary>
        private static readonly IOptions Options = ObjectFactory.GetInstance<IOptions>();
        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        public void Process()
        {
            Process(Guild.ActiveRaiders);
        }

        public void Process(IEnumerable<Raider> raiders)
        {
            // Each calculator receives the same sequence, so a lazily evaluated sequence is
            // enumerated once per step.
            CalculateAttendance(raiders);
            CalculateLootMetrics(raiders);
            CalculateGearMetrics(raiders);
            CalculateDistanceFromMean(raiders);

            OnProcessed();
        }

        private void CalculateAttendance(IEnumerable<Raider> raiders)
        {
            // Both calculators take the short and long period lengths from the shared options, so
            // the loot metrics use the same windows as the attendance figures.
            var attendance = new AttendanceCalculator(Options.ShortPeriodLength, Options.LongPeriodLength);
            attendance.Execute(raiders);
        }

        private void CalculateLootMetrics(IEnumerable<Raider> raiders)
        {
            var metrics = new LootMetricCalculator(Options.ShortPeriodLength, Options.LongPeriodLength);
            metrics.Execute(raiders);

            // These guild-wide means are overwritten on every run, so the guild always holds the
            // figures from the most recent call.
            Guild.ShortPeriodLootCountMean = metrics.ShortPeriodLootCountMean;
            Guild.ShortPeriodLootValueMean = metrics.ShortPeriodLootValueMean;
            Guild.ShortPeriodLootRateMean = metrics.ShortPeriodLootRateMean;
            Guild.ShortPeriodWeightedLootRateMean = metrics.ShortPeriodWeightedLootRateMean;
            Guild.ShortPeriodLootPriorityMean = metrics.ShortPeriodLootPriorityMean;
            Guild.LongPeriodLootCountMean = metrics.LongPeriodLootCountMean;
            Guild.LongPeriodLootValueMean = metrics.LongPeriodLootValueMean;
            Guild.LongPeriodLootRateMean = metrics.LongPeriodLootRateMean;
            Guild.LongPeriodWeightedLootRateMean = metrics.LongPeriodWeightedLootRateMean;
            Guild.LongPeriodLootPriorityMean = metrics.LongPeriodLootPriorityMean;
            Guild.LifetimeLootCountMean = metrics.LifetimeLootCountMean;
            Guild.LifetimeLootValueMean = metrics.LifetimeLootValueMean;
            Guild.LifetimeLootRateMean = metrics.LifetimeLootRateMean;
            Guild.LifetimeWeightedLootRateMean = metrics.LifetimeWeightedLootRateMean;
            Guild.LifetimeLootPriorityMean = metrics.LifetimeLootPriorityMean;
        }

        private void CalculateGearMetrics(IEnumerable<Raider> raiders)
        {
            var gear = new GearMetricCalculator();
            gear.Execute(raiders);
        }

        private void CalculateDistanceFromMean(IEnumerable<Raider> raiders)
        {
            var sd = new StandardDeviationCalculator();
            sd.Execute(raiders);
        }

        public event Action Processed;
        
        private void OnProcessed()
        {
            // Copying to a local means a handler that unsubscribes between the null check and the
            // call cannot cause a null invocation.
            var handler = Processed;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
