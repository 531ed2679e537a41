/*
 * Tests how raids change the guild and one another: importing a first raid, removing raiders and
 * raids, and moving loot between winners, including on a raid reloaded from disk. ImportFirstRaid
 * builds the shared case: three raiders and three drops with Won, Banked and Disenchanted
 * outcomes. It then adds the raid to the history and runs the calculations, leaving the guild in
 * the state the assertions start from.
 */
using System;
using System.Linq;
using StructureMap;
using Xunit;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;

namespace HeadCounter.Tests
{
    public class RaidTests : HeadCounterTest
    {
        private static readonly DateTime RaidDate = new DateTime(2010, 3, 2, 20, 0, 0);

        // What HeadCountRaidImporter does with a first raid.
        private Raid ImportFirstRaid()
        {
            AddItem(50010, LootSlot.Head, 251);
            AddItem(50011, LootSlot.Finger, 251);
            AddItem(50012, LootSlot.Chest, 264);
            var raid = new Raid { Date = RaidDate, Zone = "Icecrown Citadel", Difficulty = RaidDifficulty.Normal25 };

            AddRaiders(RaidDate, "Aldor", "Brom", "Cael");
            raid.AddRaider("Aldor", 180);
            raid.AddRaider("Brom", 175);
            // Cael attends only 20 minutes, against 180 and 175 for the other two.
            raid.AddRaider("Cael", 20);
            raid.AddLoot(50010, RaidDate.AddHours(1), "Item 50010", "Lord Marrowgar", "Aldor", LootOutcome.Won);
            raid.AddLoot(50011, RaidDate.AddHours(2), "Item 50011", "Lady Deathwhisper", null, LootOutcome.Banked);
            raid.AddLoot(50012, RaidDate.AddHours(3), "Item 50012", "Lady Deathwhisper", null, LootOutcome.Disenchanted);
            RaidHistory.AddRaid(raid);
            ObjectFactory.GetInstance<ICalculationService>().Process();
            return raid;
        }

        [Fact]
        public void ImportingARaidAddsRaidersLootAndCalculates()
        {
            var service = ObjectFactory.GetInstance<IHeadCounterService>();
            // Marking the service clean first means that IsDirty afterwards can only have come
            // from the import.
            service.SetClean();

            ImportFirstRaid();

            Assert.True(service.IsDirty);
            Assert.Equal(3, Guild.NumberOfRaiders);
            var aldor = Guild.FindRaider("Aldor");
            // Winning the helm is expected to leave it equipped on Aldor and count one lifetime
            // loot. Brom won nothing, so Brom has no gear.
            Assert.True(aldor.GearItems.Single(g => g.ID == 50010).Equipped);
            Assert.Equal(1, aldor.LifetimeLootCount);
            Assert.Equal(1, aldor.LifetimeAttendance);
            Assert.Empty(Guild.FindRaider("Brom").GearItems);
            Assert.Equal(3, RaidHistory.Raids.Single().Loot.Count);
        }

        [Fact]
        public void RemovingARaiderDropsAttendanceAndLootAndCanCreditThem()
        {
            var raid = ImportFirstRaid();

            // With the credit option off, removing Aldor also drops Aldor's won helm from the
            // raid's loot and does not keep Aldor as an extra attendee.
            raid.RemoveRaider("Aldor");
            Assert.DoesNotContain("Aldor", raid.RaiderIdentities);
            Assert.DoesNotContain(raid.Loot, l => l.ID == 50010);
            Assert.False(raid.IsExtraAttendee("Aldor"));

            // With the option on, the removed Brom is expected to stay as an extra attendee. The
            // try/finally restores the option even if the removal throws.
            Options.AutoApplyAttendanceCreditToDeletedRaiders = true;
            try
            {
                raid.RemoveRaider("Brom");
            }
            finally
            {
                Options.AutoApplyAttendanceCreditToDeletedRaiders = false;
            }
            Assert.DoesNotContain("Brom", raid.RaiderIdentities);
            Assert.True(raid.IsExtraAttendee("Brom"));
            // A name that is not in the raid is expected to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => raid.RemoveRaider("Nobody"));
        }

        [Fact]
        public void RemovingARaidRemovesRaidersInNoOtherRaid()
        {
            var first = ImportFirstRaid();
            // Aldor also attends a second raid a week later. After the first raid is removed,
            // Aldor is expected to remain while Brom and Cael leave the guild.
            AddRaid(RaidDate.AddDays(7), false, "Aldor");

            RaidHistory.RemoveRaid(first);

            Assert.Equal(new[] { "Aldor" }, Guild.Raiders.Select(r => r.Identity));
        }

        [Fact]
        public void ChangingTheOutcomeOrWinnerMovesTheItem()
        {
            var raid = ImportFirstRaid();
            var helm = raid.Loot.Single(l => l.ID == 50010);

            // SetWinner is expected to move the item from the old winner's gear to the new
            // winner's, as well as changing WinnerIdentity.
            helm.SetWinner("Brom");
            Assert.Equal("Brom", helm.WinnerIdentity);
            Assert.False(Guild.FindRaider("Aldor").HasGear(50010));
            Assert.True(Guild.FindRaider("Brom").HasGear(50010));

            // Changing the outcome to Disenchanted is expected to clear both the winner name and
            // the winner identity.
            helm.Outcome = LootOutcome.Disenchanted;
            Assert.True(string.IsNullOrEmpty(helm.Winner));
            Assert.True(string.IsNullOrEmpty(helm.WinnerIdentity));
        }

        [Fact]
        public void ChangingTheWinnerOfAReloadedRaidMovesTheItem()
        {
            ImportFirstRaid();
            // Save writes the history and a fresh RaidHistoryModel reads it back. The helm is
            // therefore a separate object, and the test checks that SetWinner on it still changes
            // the shared guild's raiders.
            ObjectFactory.GetInstance<IHeadCounterService>().Save();
            var helm = new RaidHistoryModel().Raids.Single().Loot.Single(l => l.ID == 50010);

            helm.SetWinner("Brom");

            Assert.False(Guild.FindRaider("Aldor").HasGear(50010));
            Assert.True(Guild.FindRaider("Brom").HasGear(50010));
        }
    }
}
