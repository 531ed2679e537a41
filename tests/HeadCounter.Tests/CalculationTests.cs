/*
 * Tests of the calculation service on raids built in code: attendance over the short period and
 * the raider's lifetime, loot rates, priority means, and per-item loot value by slot, item level
 * and class. Each test adds items, raiders and raids relative to Week0, runs
 * ICalculationService.Process, and then reads the figures it stored on the guild and its raiders.
 */
using System;
using StructureMap;
using Xunit;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;
using ZentaRen.HeadCounter.Services.Calculators;

namespace HeadCounter.Tests
{
    public class CalculationTests : HeadCounterTest
    {
        /// <summary>
        /// Raids are placed whole weeks after this start: weeks 0, 1, 2 and 8 below.
        /// </summary>
        private static readonly DateTime Week0 = new DateTime(2010, 1, 5, 20, 0, 0);

        [Fact]
        public void AttendanceCountsRaidsSinceJoiningOptionalRaidsAndCredit()
        {
            AddItem(50020, LootSlot.Chest, 264);
            AddRaiders(Week0, "Always", "Missed", "Credited");
            // Late joins a week after the others, so the week-0 raid does not count against Late:
            // Late attends weeks 1 and 8 and gets a lifetime figure of 1.
            AddRaiders(Week0.AddDays(7), "Late");

            AddRaid(Week0, false, "Always", "Missed", "Credited");
            AddRaid(Week0.AddDays(7), false, "Always", "Late");
            // The optional week-2 raid counts only in the ShortPeriodAll figure. Late misses it
            // and gets 0.5 there but 1 in the short period. Lifetime figures leave it out, so
            // Missed gets 2 of 3 (weeks 0 and 8, not week 1).
            AddRaid(Week0.AddDays(14), true, "Always", "Missed");
            var last = AddRaid(Week0.AddDays(56), false, "Always", "Missed", "Late");
            // Being an extra attendee counts as attending: Credited gets 1 for week 8 in the short
            // period, and with week 0 gets 2/3 over the lifetime.
            last.AddExtraAttendee("Credited");
            // The one item won goes to Always. The guild mean of 0.125 fits Always's 1 item over 2
            // short-period raids (0.5), averaged over the 4 raiders.
            last.AddLoot(50020, last.Date, "Item 50020", "Lord Marrowgar", "Always", LootOutcome.Won);

            ObjectFactory.GetInstance<ICalculationService>().Process();

            // The short period (6 weeks back from week 8) holds the optional raid and the last one.
            AssertAttendance("Always", 1, 1, 1);
            AssertAttendance("Missed", 1, 1, 2 / 3d);
            AssertAttendance("Late", 1, 0.5, 1);
            AssertAttendance("Credited", 1, 0.5, 2 / 3d);
            // Credited attended no raid of the short period: a loot rate of 0, not a NaN in the guild's mean.
            Assert.Equal(0.125, Guild.ShortPeriodLootRateMean, 6);

            // A raider removed from the guild stays in the raids they attended.
            Guild.RemoveRaider("Late");
            // After processing again, Missed still has 2/3, since the raids still list Late.
            ObjectFactory.GetInstance<ICalculationService>().Process();
            AssertAttendance("Missed", 1, 1, 2 / 3d);
        }

        /// <summary>
        /// Compares to six decimal places, so values such as 2/3 need not match exactly.
        /// </summary>
        private void AssertAttendance(string name, double shortPeriod, double shortPeriodAll, double lifetime)
        {
            var raider = Guild.FindRaider(name);
            Assert.Equal(shortPeriod, raider.ShortPeriodAttendance, 6);
            Assert.Equal(shortPeriodAll, raider.ShortPeriodAllAttendance, 6);
            Assert.Equal(lifetime, raider.LifetimeAttendance, 6);
        }

        [Fact]
        public void AFirstRaidWithNoItemWonProcessesWithNoMedianPriority()
        {
            AddItem(50040, LootSlot.Chest, 264);
            AddRaiders(Week0, "Aldor", "Brom");
            var raid = AddRaid(Week0, false, "Aldor", "Brom");
            // The drop has no winner and is disenchanted, so no raider has won an item.
            raid.AddLoot(50040, raid.Date, "Item 50040", "Lord Marrowgar", null, LootOutcome.Disenchanted);

            ObjectFactory.GetInstance<ICalculationService>().Process();

            // No raider has a priority, so both guild means stay null.
            Assert.Null(Guild.ShortPeriodLootPriorityMean);
            Assert.Null(Guild.LifetimeLootPriorityMean);
            Assert.Equal(1, Guild.FindRaider("Aldor").LifetimeAttendance);
            Assert.Equal(0, Guild.FindRaider("Brom").LifetimeLootCount);
        }

        [Fact]
        public void LootValueWeighsSlotAndLevelAndPriorityDividesByEffectiveAttendance()
        {
            AddItem(50030, LootSlot.Head, 245);
            AddItem(50031, LootSlot.TwoHand, 264);
            AddItem(50226, LootSlot.OneHand, 250);
            AddItem(50032, LootSlot.Chest, 220);
            AddRaiders(Week0, "Warrior", "Nothing");
            // Hunter is given the Hunter class, which the two-hander weight below depends on.
            Guild.AddRaider("Hunter", CharacterClass.Hunter, CharacterRace.Dwarf, Week0);

            // Warrior misses this week-0 raid, so Warrior's short-period attendance is 1 of 2 =
            // 0.5.
            AddRaid(Week0, false, "Hunter", "Nothing");
            var raid = AddRaid(Week0.AddDays(7), false, "Warrior", "Hunter", "Nothing");
            raid.AddLoot(50030, raid.Date, "Item 50030", "Lord Marrowgar", "Warrior", LootOutcome.Won);
            raid.AddLoot(50226, raid.Date, "Item 50226", "Lord Marrowgar", "Warrior", LootOutcome.Won);
            // Item level 220 is below 226, so the chest is worth 0 rather than a negative value,
            // and it is left out of the count of 2 below.
            raid.AddLoot(50032, raid.Date, "Item 50032", "Lord Marrowgar", "Warrior", LootOutcome.Won);
            raid.AddLoot(50031, raid.Date, "Item 50031", "Lord Marrowgar", "Hunter", LootOutcome.Won);

            ObjectFactory.GetInstance<ICalculationService>().Process();

            var warrior = Guild.FindRaider("Warrior");
            var hunter = Guild.FindRaider("Hunter");
            // Head: 1 x (245 - 226) / 13; the override of 50226 makes it a 277 two-hander: 3 x 51 / 13.
            Assert.Equal(19 / 13d, LootTable[50030].LootValue(warrior), 6);
            Assert.Equal(3 * 51 / 13d, LootTable[50226].LootValue(warrior), 6);
            Assert.Equal(0, LootTable[50032].LootValue(warrior));
            // A hunter's two-hander weighs 1.
            Assert.Equal(38 / 13d, LootTable[50031].LootValue(hunter), 6);

            Assert.Equal(2, warrior.ShortPeriodLootCount);
            // The sum of the two counted items is 19/13 + 153/13 = 172/13, about 13.23.
            Assert.Equal(19 / 13d + 3 * 51 / 13d, warrior.ShortPeriodLootValue, 6);
            Assert.Equal(0.5, warrior.ShortPeriodAttendance);
            // Effective attendance is capped at MaxEffectiveAttendancePercent (90).
            Assert.Equal(0.5, warrior.ShortPeriodEffectiveAttendance);
            // Priority is value over effective attendance: 13.23 / 0.5 is about 26.46.
            Assert.Equal(warrior.ShortPeriodLootValue / 0.5, warrior.ShortPeriodLootPriority.Value, 6);
            // Hunter attended both raids, so attendance is capped at 0.9: 38/13 / 0.9 is about
            // 3.25.
            Assert.Equal(38 / 13d / 0.9, hunter.ShortPeriodLootPriority.Value, 6);
            // Nothing won no loot, so its priority is null, not 0.
            Assert.Null(Guild.FindRaider("Nothing").ShortPeriodLootPriority);
        }
    }
}
