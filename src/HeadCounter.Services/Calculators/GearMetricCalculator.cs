/*
 * Works out gear statistics for each raider from the raider's equipped loot: the average item
 * level, a gear score summed from per-item loot values, and counts of items at or above the
 * progression level and below the base level.
 */
using System.Linq;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Calculators
{
    public class GearMetricCalculator : Processor<Raider>
    {
        protected override void Process(Raider raider)
        {
            var options = ObjectFactory.GetInstance<IOptions>();

            // Skipped when no loot is equipped, because Average throws on an empty sequence. In
            // that case the raider's existing values are left unchanged.
            if (raider.EquippedLoot.Count() > 0)
            {
                raider.AverageILevel = raider.EquippedLoot.Average(l => l.iLevel);
                raider.GearScore = raider.EquippedLoot.Sum(l => LootValueCalculator.LootValue(l, raider));
                raider.ProgressionItemsCount = raider.EquippedLoot.Count(l => l.iLevel >= options.iLevelProgression);
                raider.LowLevelItemsCount = raider.EquippedLoot.Count(l => l.iLevel < options.iLevelBase);
            }
        }
    }
}
