/*
 * Builds the text of a forum post for one raid, with markup supplied by the injected formatter.
 * Generate stores the raid and the growing post in fields, then appends three sections in order:
 * details, attendance and loot. Each section is followed by a newline. Because that state lives on
 * the instance, one instance should not generate two posts at once. The private helpers only work
 * after Generate has set the raid.
 */
using System;
using System.Linq;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Forums
{
    public class ForumRaidPosting
    {
        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        private readonly IForumFormatter _format;
        private string _post;
        private Raid _raid;

        public ForumRaidPosting(IForumFormatter format)
        {
            _format = format;
        }

        public string Generate(Raid raid)
        {
            _raid = raid;
            // Resetting the field stops a reused instance from appending to the previous post.
            _post = "";

            PostRaidDetails();
            _post += Environment.NewLine;

            PostAttendance();
            _post += Environment.NewLine;

            PostLoot();
            _post += Environment.NewLine;

            return _post;
        }
        
        private void PostRaidDetails()
        {
            _post += _format.EpicTitle(_raid.Zone) + Environment.NewLine;
            _post += _format.SubTitle(_raid.Date.ToString("dddd, MMM d yyyy")) + Environment.NewLine;
            PostBossKills();
        }

        private void PostBossKills()
        {
            // Boss names come from the raid's loot, excluding any containing "Trash", with
            // duplicates removed; loot from "A", "A" and "Trash" lists just "A".
            var kills = _raid.Loot.Where(l => !(l.Boss.Contains("Trash"))).Select(l => l.Boss).Distinct();
            if (kills.Count() > 0)
            {
                var bossList = "";
                kills.ForEach(b => bossList += b + ", ");
                // The last two characters are the trailing ", ", so "A, B, " becomes "A, B".
                _post += bossList.Substring(0, bossList.Length - 2) + Environment.NewLine;
            }
        }

        private void PostAttendance()
        {
            _post += _format.SubHeading("Attendance") + Environment.NewLine;
            // Attendees with at least 30 minutes are matched to guild raiders by identity and
            // sorted by class, then name; an attendee with no matching raider is dropped.
            var attendees = _raid.Attendees.Where(a => a.Minutes >= 30)
                .Join(Guild.Raiders, a => a.RaiderIdentity, r => r.Identity, (a, r) => new {a, r})
                .OrderBy(a => a.r.Class).ThenBy(a => a.r.WebSafeName).Select(a => a.r);

            int numAttendees = attendees.Count();
            // Attendees are written ten per line, so 23 attendees give lines of 10, 10 and 3; the
            // deferred query re-runs on each call.
            PostAttendeeList(attendees.Take(10));
            if (numAttendees > 10)
                PostAttendeeList(attendees.Skip(10).Take(10));
            if (numAttendees > 20)
                PostAttendeeList(attendees.Skip(20));

            _post += Environment.NewLine;

            // Attendees under 30 minutes are combined with extra attendees matched by main name.
            // Union removes raiders present in both, and the combined set is sorted again.
            var credit = _raid.Attendees.Where(a => a.Minutes < 30)
                .Join(Guild.Raiders, a => a.RaiderIdentity, r => r.Identity, (a, r) => new {a, r})
                .OrderBy(a => a.r.Class).ThenBy(a => a.r.WebSafeName).Select(a => a.r).Union(
                        from string c in _raid.ExtraAttendees
                        join r in Guild.Raiders on c equals r.MainName
                        select r)
                .OrderBy(r => r.Class).ThenBy(r => r.WebSafeName);
            numAttendees = credit.Count();
            if (numAttendees > 0)
            {

                _post += _format.SubHeading("Attendance Credit") + Environment.NewLine;
                PostAttendeeList(credit);
                _post += Environment.NewLine;
            }
        }

        private void PostAttendeeList(System.Collections.Generic.IEnumerable<Raider> attendees)
        {
            var players = "";
            attendees.ForEach(
                raider =>
                players += _format.Colour(_format.Bold(raider.WebSafeName),
                                          Warcraft.ClassContrastColourString(raider.Class)) + ", ");
            // An empty list appends nothing, which also avoids a Substring call with length -2.
            if (players.Length == 0) return;
            _post += players.Substring(0, players.Length - 2) + Environment.NewLine;
        }

        private void PostLoot()
        {
            _post += _format.SubHeading("Loot") + Environment.NewLine;

            // Only won loot that has an item is listed.
            var regularLoot = _raid.Loot.Where(
                l => l.Outcome == LootOutcome.Won && l.Item != null);
            PostLootList(regularLoot);
        }

        private void PostLootList(System.Collections.Generic.IEnumerable<RaidLoot> loot)
        {
            var lootList = "";
            loot.ForEach(
                l =>
                {
                    // First throws if the winner is not among the guild's raiders.
                    var r = Guild.Raiders.First(r => r.Identity == l.WinnerIdentity);
                    lootList += _format.Bold(r.WebSafeName) + " - " +
                                _format.ItemLink(l.ItemName, l.Item.LootUri.ToString()) +
                                Environment.NewLine;
                });
            _post += lootList;
        }
    }
}
