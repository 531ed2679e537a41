/*
 * Tests that data written by the program's save and backup steps reads back. This covers the guild
 * and raid history, user options kept in their own file apart from the main options, and zipped
 * backups trimmed to a limit. Each read-back builds a fresh model object rather than reusing the
 * container's instances, so what is checked is what was written to the working folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using HeadCounter.Armourer;
using StructureMap;
using Xunit;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;

namespace HeadCounter.Tests
{
    public class PersistenceTests : HeadCounterTest
    {
        [Fact]
        public void SavedGuildAndRaidsLoadBack()
        {
            var date = new DateTime(2010, 3, 2, 20, 0, 0);
            Guild.AddRaider("Aldor", CharacterClass.Paladin, CharacterRace.Human, date);
            Guild.AddRaider("Brom", CharacterClass.Warrior, CharacterRace.Dwarf, date);
            // Bromalt is a second character of Brom. After reloading, that name must still resolve
            // to Brom's identity.
            Guild.FindRaider("Brom").AddCharacter("Bromalt", CharacterClass.Priest, CharacterRace.Dwarf);

            var raid = new Raid { Date = date, Zone = "Icecrown Citadel", Difficulty = RaidDifficulty.Normal25 };
            raid.AddRaider("Aldor", 180);
            // Attendance is recorded under the character name. The reloaded raid is expected to
            // list the owning identity Brom, while the attendee keeps RaidingAs Bromalt and its
            // 120 minutes.
            raid.AddRaider("Bromalt", 120);
            raid.AddLoot(50001, date.AddHours(1), "Frozen Blade", "Lord Marrowgar", "Aldor", LootOutcome.Won);
            raid.AddLoot(50002, date.AddHours(2), "Bone Ring", "Lady Deathwhisper", null, LootOutcome.Banked);
            RaidHistory.AddRaid(raid);

            ObjectFactory.GetInstance<IHeadCounterService>().Save();

            // A new GuildModel is built rather than reusing Guild, so the assertions see what was
            // saved, not what is held in memory.
            var guild = new GuildModel(Options, ObjectFactory.GetInstance<IArmouryService>());
            Assert.Equal(new[] { "Aldor", "Brom" }, guild.Raiders.Select(r => r.Name).OrderBy(n => n));
            Assert.Equal("Brom", guild.FindRaider("Bromalt").Identity);
            Assert.Equal(CharacterClass.Priest, guild.FindRaider("Brom").Characters.Single(c => c.Name == "Bromalt").Class);

            var loaded = new RaidHistoryModel().Raids.Single();
            Assert.Equal(date, loaded.Date);
            Assert.Equal(RaidDifficulty.Normal25, loaded.Difficulty);
            Assert.Equal(new[] { "Aldor", "Brom" }, loaded.RaiderIdentities);
            Assert.Equal(120, loaded.Attendees.Single(a => a.RaidingAs == "Bromalt").Minutes);
            Assert.Equal("Aldor", loaded.Loot[0].Winner);
            Assert.Equal(LootOutcome.Banked, loaded.Loot[1].Outcome);
            Assert.Equal(50002, loaded.Loot[1].ID);
        }

        [Fact]
        public void UserOptionsLoadFromTheirOwnFile()
        {
            // The main options file is deleted first, so only the user options file can supply the
            // path read back.
            File.Delete(Constants.OptionsFileName);
            new UserOptionsModel { HeadCounterPath = "AddOns/Broker_HeadCounter" }.Save();
            Assert.Equal("AddOns/Broker_HeadCounter", new UserOptionsModel().HeadCounterPath);

            // Once the user options file is deleted, the path read back must differ from the one
            // saved just before. Saving the main options is expected to yield the path below.
            File.Delete(Constants.UserOptionsFileName);
            Options.Save();
            Assert.Equal("C:\\World of Warcraft\\Interface\\AddOns\\Broker_HeadCounter", new UserOptionsModel().HeadCounterPath);
        }

        [Fact]
        public void BackupZipsEveryXmlFileAndKeepsTheNewest()
        {
            ObjectFactory.GetInstance<IHeadCounterService>().Save();
            // A limit of two against the three backups below checks that the oldest archive is
            // dropped.
            ObjectFactory.GetInstance<IUserOptions>().MaxBackups = 2;
            if (Directory.Exists(Constants.BackupDirectory))
                Directory.Delete(Constants.BackupDirectory, true);

            for (var i = 0; i < 3; i++)
            {
                // A pause of just over a second separates the runs. Sorting by file name then
                // picks the last archive as the newest.
                if (i > 0) Thread.Sleep(1100);
                var backup = ObjectFactory.GetInstance<IBackupService>();
                backup.ArchiveLocation = "backups/";
                backup.DataLocation = "xml/";
                backup.DataWildcard = "/*.xml";
                backup.Backup();
            }

            var archives = Directory.GetFiles(Constants.BackupDirectory, "*.zip").OrderBy(f => f).ToList();
            Assert.Equal(2, archives.Count);
            using (var zip = ZipFile.OpenRead(archives.Last()))
            {
                // The newest archive must hold exactly the xml files present in the folder,
                // compared by file name.
                Assert.Equal(Directory.GetFiles("xml", "*.xml").Select(Path.GetFileName).OrderBy(n => n),
                             zip.Entries.Select(e => e.Name).OrderBy(n => n));
            }
        }
    }
}
