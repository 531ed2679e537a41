/*
 * Tests the view models that read a raid export into zone, date, difficulty, raiders and loot. The
 * export is raid.xml in the HeadCount folder of the build output. Another test looks up an item
 * missing from the loot table and waits for it through WaitForArmoury. Export loads a fresh copy
 * on every call, so a test can edit the XML without affecting the others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.ViewModels;

// The linked view models name these namespaces in usings they do not use.
namespace ZentaRen.HeadCounter.Commands { }
namespace ZentaRen.HeadCounter.Common { }

namespace HeadCounter.Tests
{
    public class HeadCountImportTests : HeadCounterTest
    {
        private static XElement Export()
        {
            return XElement.Load(Path.Combine(AppContext.BaseDirectory, "HeadCount", "raid.xml"));
        }

        [Fact]
        public void AHeadCountExportIsReadAsTheProgramReadsIt()
        {
            // With all three exported item IDs registered, every loot line is expected to report
            // IsKnown.
            AddItem(50401, LootSlot.Finger, 251);
            AddItem(50402, LootSlot.Trinket, 264);
            AddItem(50403, LootSlot.TwoHand, 264);
            // Only Aldor is in the guild beforehand. Aldor is therefore expected as an existing
            // raider, and Morrigan as a new one.
            AddRaiders(new DateTime(2010, 1, 5), "Aldor");
            var raid = new HeadCountRaidViewModel();

            raid.Load(Export());

            Assert.Equal("Icecrown Citadel", raid.Zone);
            Assert.Equal(new DateTime(2010, 3, 2, 20, 0, 0), raid.RaidDate);
            Assert.Equal(RaidDifficulty.Heroic25, raid.Difficulty);
            Assert.True(raid.IsValid);
            Assert.Null(raid.ValidationMessage);

            var aldor = raid.Raiders.Single(r => r.Name == "Aldor");
            var morrigan = raid.Raiders.Single(r => r.Name == "Morrigan");
            var sanguine = raid.Raiders.Single(r => r.Name == "Sanguine");
            Assert.Equal(CharacterClass.Paladin, aldor.Class);
            Assert.Equal(210, aldor.ActualMinutes);
            Assert.False(aldor.IsNewRaider);
            Assert.Equal(CharacterClass.Deathknight, morrigan.Class);
            Assert.Equal(CharacterRace.NightElf, morrigan.Race);
            Assert.Equal(170, morrigan.ActualMinutes);
            Assert.True(morrigan.IsNewRaider);
            Assert.Equal(CharacterRace.BloodElf, sanguine.Race);

            // The expected order is not ID order, so this sequence comparison also checks the
            // order in which loot is kept.
            Assert.Equal(new[] { 50401, 50403, 50402 }, raid.Loot.Select(l => l.Id));
            // The banked drop is expected to show the looter name Bank.
            Assert.Equal(new[] { "Aldor", "Bank", "Morrigan" }, raid.Loot.Select(l => l.LooterName));
            Assert.True(raid.Loot.All(l => l.IsKnown));
        }

        [Fact]
        public void AnItemMissingFromTheLootTableIsDownloadedAndShownAsKnown()
        {
            var changed = new List<string>();
            var loot = new HeadCountLootViewModel();
            // The lock guards the list in case change events arrive on a different thread from the
            // test's.
            loot.PropertyChanged += (s, e) => { lock (changed) changed.Add(e.PropertyName); };

            loot.Id = 50402;
            // The base constructor clears the loot table, so 50402 is unknown here. It only
            // becomes known after the pending Armory work finishes.
            WaitForArmoury();

            Assert.True(loot.IsKnown);
            Assert.Equal("Icecrown Citadel", loot.Zone);
            Assert.Contains("IsKnown", changed);
            Assert.Contains("Zone", changed);
            Assert.Contains("LootUri", changed);
        }

        [Fact]
        public void AnUnavailableItemMakesTheRaidInvalid()
        {
            var export = Export();
            // Renaming the first item to this text is expected to make the load report the raid
            // invalid. Changing the difficulty text checks a second mapping in the same load.
            export.Element("loot").Elements("item").First().Element("name").Value = "Item unavailable";
            export.Element("difficulty").Value = "10 Player";
            var raid = new HeadCountRaidViewModel();

            raid.Load(export);

            Assert.False(raid.IsValid);
            Assert.Contains("'Item unavailable'", raid.ValidationMessage);
            Assert.Equal(RaidDifficulty.Normal10, raid.Difficulty);
        }
    }
}
