/*
 * Integration tests of IArmouryService downloads, which the local Armory server answers. The
 * constructor sets the realm and hooks the service's completion and progress events. Each test
 * starts a download through the guild or the loot table, blocks in WaitForCompletion until the
 * completion event, and then checks the raider's gear and the loot table. Dispose unhooks both
 * events so later downloads no longer call this test's handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using HeadCounter.Armourer;
using StructureMap;
using Xunit;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;

namespace HeadCounter.Tests
{
    // Downloads from the Armory stand-in (stubs/ArmouryServer), reached as the web proxy.
    public class ArmouryTests : HeadCounterTest, IDisposable
    {
        private readonly IArmouryService _armoury;
        /// <summary>
        /// The completion handler may set this on another thread while the test thread waits on it.
        /// </summary>
        private readonly ManualResetEventSlim _completed = new ManualResetEventSlim();
        /// <summary>
        /// Adds are locked because progress can be reported from another thread.
        /// </summary>
        private readonly List<string> _progress = new List<string>();
        private object _result;

        public ArmouryTests()
        {
            _armoury = ObjectFactory.GetInstance<IArmouryService>();
            Options.Realm = "Silvermoon";
            _armoury.ArmouryServiceCompleted += ArmouryCompleted;
            _armoury.ArmouryServiceProgressChanged += ArmouryProgressChanged;
        }

        public void Dispose()
        {
            _armoury.ArmouryServiceCompleted -= ArmouryCompleted;
            _armoury.ArmouryServiceProgressChanged -= ArmouryProgressChanged;
        }

        private void ArmouryCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The result is stored before Set, so the test thread sees it once Wait returns.
            _result = e.Result;
            _completed.Set();
        }

        private void ArmouryProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            lock (_progress) _progress.Add((string)e.UserState);
        }

        private void WaitForCompletion()
        {
            // Fails the test if no completion arrives within 60 seconds; Reset lets a second wait
            // in the same test block again.
            Assert.True(_completed.Wait(TimeSpan.FromSeconds(60)));
            _completed.Reset();
        }

        [Fact]
        public void AddingARaiderDownloadsTheirGearAndItsItems()
        {
            string downloaded = null;
            Guild.CharacterDownloaded += (s, e) => downloaded = e.Name;

            // Adding a raider starts the download of their character sheet, and then of the items
            // they wear.
            Guild.AddRaider("Thrall", CharacterClass.Shaman, CharacterRace.Orc, new DateTime(2010, 3, 2));
            WaitForCompletion();

            Assert.Equal("Thrall", downloaded);
            // The raider's gear holds exactly these IDs in this order, and each of them must then
            // be in the loot table.
            Assert.Equal(new[] { 50401, 50402, 50403 }, Guild.FindRaider("Thrall").GearItems.Select(g => g.ID));

            var ring = LootTable[50401];
            Assert.Equal("Ashen Band of Vengeance", ring.Name);
            Assert.Equal(LootSlot.Finger, ring.Slot);
            Assert.Equal(251, ring.iLevel);
            Assert.True(ring.Unique);
            Assert.Equal(73, ring.Stamina);
            Assert.Equal(new[] { SocketType.Red }, ring.Sockets);
            Assert.Equal(new[] { "Equip: Improves hit rating by 40" }, ring.Bonuses);
            Assert.Equal("Icecrown Citadel", ring.Zone);
            Assert.Equal("Lord Marrowgar", ring.Boss);

            var trinket = LootTable[50402];
            Assert.Equal(LootSlot.Trinket, trinket.Slot);
            Assert.Equal("Equip: Your melee attacks have a chance to grant the strength of the Vrykul.", trinket.Bonuses[1]);
            Assert.Equal("Deathbringer Saurfang", trinket.Boss);

            var axe = LootTable[50403];
            Assert.Equal(LootSlot.TwoHand, axe.Slot);
            Assert.Equal(ItemSubClass.Axe, axe.SubClass);
            Assert.Equal(3.6, axe.Damage.Speed);
            Assert.Equal(new[] { SocketType.Red, SocketType.Yellow }, axe.Sockets);
            // The item's icon is saved under icons/, relative to the working directory.
            Assert.True(File.Exists("icons/inv_axe_113.jpg"));
        }

        [Fact]
        public void AnItemIsDownloadedAgainOnlyWhenForcedAndKeptFromLevel200()
        {
            // Seeds item 50401 at item level 200 under a name that a fresh download would replace.
            AddItem(50401, LootSlot.Head, 200).Name = "Old name";

            // Without force, an item already in the table is not fetched: no download is running
            // right after the call, and the old name stays.
            LootTable.DownloadItemAsynch(50401, false);
            Assert.False(_armoury.IsWorking());
            Assert.Equal("Old name", LootTable[50401].Name);

            // Forcing fetches the item again and replaces the entry in place, so the table still
            // holds one item.
            LootTable.DownloadItemAsynch(50401, true);
            WaitForCompletion();
            Assert.Equal("Ashen Band of Vengeance", LootTable[50401].Name);
            Assert.Single(LootTable.Items);

            // Item 40001 is fetched, but it does not end up in the table.
            LootTable.DownloadItemAsynch(40001, false);
            WaitForCompletion();
            Assert.False(LootTable.HasItem(40001));
        }

        [Fact]
        public void AnUnknownCharacterIsReportedAndLeavesNoGear()
        {
            Guild.AddRaider("Nobody", CharacterClass.Rogue, CharacterRace.Human, new DateTime(2010, 3, 2));
            WaitForCompletion();

            // Progress messages can arrive after completion, so the test polls up to 50 times at
            // 50 ms (2.5 s) for the error message.
            for (var i = 0; i < 50 && !_progress.Contains("Error downloading"); i++)
                Thread.Sleep(50);
            Assert.Contains("Error downloading", _progress);
            Assert.Equal(1, _result);
            Assert.Empty(Guild.FindRaider("Nobody").GearItems);
        }

        [Fact]
        public void AnEmptyAnswerIsTriedAFewTimesThenReported()
        {
            LootTable.DownloadItemAsynch(40002, false);
            WaitForCompletion();

            Assert.Equal(1, _result);
            Assert.False(LootTable.HasItem(40002));
        }
    }
}
