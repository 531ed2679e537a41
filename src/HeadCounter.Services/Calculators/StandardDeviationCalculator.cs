/*
 * Measures how far each raider's lifetime loot rate and weighted loot rate sit from the group
 * average, in standard deviations. Initialise computes the averages and sample standard deviations
 * over active raiders with at least half lifetime attendance, and stores the deviations on the
 * guild. Process then scores each raider against those figures, so Initialise has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Calculators
{
    internal class StandardDeviationCalculator : Processor<Raider>
    {
        private readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();
        private double _lootRateAverage;
        private double _weightedLootRateAverage;

        protected override void Initialise()
        {
            // Average throws on an empty sequence, so at least one active raider must meet the
            // attendance cut.
            _lootRateAverage = Guild.ActiveRaiders.Where(r => r.LifetimeAttendance >= .5).Average(r => r.LifetimeLootRate);
            _weightedLootRateAverage = Guild.ActiveRaiders.Where(r => r.LifetimeAttendance >= .5).Average(r => r.LifetimeWeightedLootRate);
            Guild.LootRateStdDev = CalculateStandardDeviation(Guild.ActiveRaiders.Where(r => r.LifetimeAttendance >= .5).Select(r => r.LifetimeLootRate));
            Guild.WeightedLootRateStdDev = CalculateStandardDeviation(Guild.ActiveRaiders.Where(r => r.LifetimeAttendance >= .5).Select(r => r.LifetimeWeightedLootRate));
        }

        private double CalculateStandardDeviation (IEnumerable<double> values)
        {
            var mean = values.Average();
            var sum = values.Select(v => Math.Pow((v - mean), 2)).Sum();
            // This is the sample deviation, dividing by n-1: for 1, 2, 3 the mean is 2, the
            // squares sum to 2, and sqrt(2/2) gives 1. With a single value the division is 0/0,
            // which is NaN.
            return Math.Sqrt(sum/(values.Count() - 1));
        }

        protected override void Process(Raider item)
        {
            // Raiders below the attendance cut are still scored against the filtered group: a rate
            // of 0.9, an average of 0.5 and a deviation of 0.2 give 2.
            item.StdDevsFromLootRateMean = (item.LifetimeLootRate - _lootRateAverage) / Guild.LootRateStdDev;
            item.StdDevsFromWeightedLootRateMean = (item.LifetimeWeightedLootRate - _weightedLootRateAverage) / Guild.WeightedLootRateStdDev;
        }
    }
}
