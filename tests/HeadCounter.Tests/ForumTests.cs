/*
 * Tests the forum post generators with the phpBB formatter on one shared raid. Aldor and Brom
 * attend at AddRaid's 180 minutes and Cael is added with 10. The same item drops twice: Aldor wins
 * one and the other is banked. The raid post is checked for its heading, date, boss list,
 * attendees, attendance credit and loot lines. The raider post is checked for gear, history, and
 * the lines that appear only when option flags are set.
 */
using System;
using StructureMap;
using Xunit;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;
using ZentaRen.HeadCounter.Services.Forums;

namespace HeadCounter.Tests
{
    public class ForumTests : HeadCounterTest
    {
        private static readonly DateTime RaidDate = new DateTime(2010, 3, 2, 20, 0, 0);
        /// <summary>
        /// This is the loot line every assertion expects for item 50010, whose name "Item 50010"
        /// comes from AddItem.
        /// </summary>
        private const string HelmLink = "[url=http://www.wowhead.com/?item=50010]Item 50010[/url]";

        private Raid MakeRaid()
        {
            AddItem(50010, LootSlot.Head, 251);
            Guild.AddRaider("Aldor", CharacterClass.Paladin, CharacterRace.Human, RaidDate);
            Guild.AddRaider("Brom", CharacterClass.Warrior, CharacterRace.Dwarf, RaidDate);
            Guild.AddRaider("Cael", CharacterClass.Mage, CharacterRace.Gnome, RaidDate);
            var raid = AddRaid(RaidDate, false, "Aldor", "Brom");
            // Cael's 10 minutes are expected to put Cael under Attendance Credit rather than among
            // the other attendees.
            raid.AddRaider("Cael", 10);
            raid.AddLoot(50010, RaidDate, "Item 50010", "Lord Marrowgar", "Aldor", LootOutcome.Won);
            // A null looter with the Banked outcome gives a drop with no winner. The boss-list
            // assertion expects the bosses of both drops, in this order.
            raid.AddLoot(50010, RaidDate, "Item 50010", "Lady Deathwhisper", null, LootOutcome.Banked);
            ObjectFactory.GetInstance<ICalculationService>().Process();
            return raid;
        }

        [Fact]
        public void RaidPostHasTitleDateBossesAttendanceAndLoot()
        {
            var post = new ForumRaidPosting(new phpBBFormatter()).Generate(MakeRaid());

            Assert.Contains("[color=#8040BF][size=150][b]Icecrown Citadel[/b][/size][/color]", post);
            Assert.Contains("[i]Tuesday, Mar 2 2010[/i]", post);
            Assert.Contains("Lord Marrowgar, Lady Deathwhisper", post);
            Assert.Contains("[color=#F58CBA][b]Aldor[/b][/color], [color=#A68700][b]Brom[/b][/color]", post);
            Assert.Contains("[b]Attendance Credit[/b]" + Environment.NewLine + "[color=#69CCF0][b]Cael[/b][/color]", post);
            Assert.Contains("[b]Aldor[/b] - " + HelmLink, post);
        }

        [Fact]
        public void RaiderPostsShowWhatTheOptionsAskFor()
        {
            MakeRaid();
            var aldor = Guild.FindRaider("Aldor");
            var posting = new ForumRaiderPosting(new phpBBFormatter());

            // The two-digit date form is rewritten to the short form, so the check passes
            // whichever form the gear line uses.
            Assert.Contains("3/2/2010: " + HelmLink, posting.GenerateGear(aldor).Replace("03/02/2010", "3/2/2010"));
            Assert.Contains("Icecrown Citadel", posting.GenerateHistory(aldor));
            Assert.Contains(HelmLink, posting.GenerateAll(aldor));

            Assert.DoesNotContain("6wk% = ", posting.Generate(aldor));
            Assert.DoesNotContain("Priority = ", posting.GenerateAll(aldor));
            // Both flags are set inside try and reset in finally, so a failed assertion cannot
            // leave them on for tests that share this options object.
            Options.ShowShortPeriodAttendance = true;
            Options.ShowLifetimeLootPriority = true;
            try
            {
                // With one raid attended, Aldor's short-period attendance is expected as 100%,
                // wrapped in a colour tag.
                Assert.Contains("[i]6wk% = [color=Black]100%[/color][/i]", posting.Generate(aldor));
                Assert.Contains("[b] Priority = " + aldor.LifetimeLootPriority + "[/b]", posting.GenerateAll(aldor));
                Assert.DoesNotContain("6wk Priority", posting.Generate(aldor));

                // Basic mode is expected to strip every colour tag from the raider post and leave
                // the same percentage text.
                Options.UseBasicMode = true;
                Assert.DoesNotContain("[color=", posting.Generate(aldor));
                Assert.Contains("[i]6wk% = 100%[/i]", posting.Generate(aldor));
            }
            finally
            {
                Options.ShowShortPeriodAttendance = false;
                Options.ShowLifetimeLootPriority = false;
                Options.UseBasicMode = false;
            }
            // After the flags are reset, the short-period line is gone again.
            Assert.DoesNotContain("6wk% = ", posting.Generate(aldor));
        }
    }
}
