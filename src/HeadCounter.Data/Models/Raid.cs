/*
 * Records one raid for XML storage: date, zone, difficulty, attendance with minutes, extra
 * attendees, loot and boss kills. Names given by callers are resolved to raider identities through
 * a guild service taken from StructureMap, and attendance and loot are matched by identity.
 * Removing a raider also strips their loot, and attendance changes are reported through the
 * AttendanceChanged callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Domain;
using ZentaRen.HeadCounter.Data.Interfaces;

using StructureMap;

namespace ZentaRen.HeadCounter.Data.Models
{
    [Serializable]
    public class Raid
    {
        /// <summary>
        /// Resolved from the StructureMap container on first use and then shared by every Raid
        /// instance, so IGuild must be registered before any lookup runs.
        /// </summary>
        private static IGuild _guild;
        private static IGuild Guild
        {
            get
            {
                if (_guild == null)
                {
                    _guild = ObjectFactory.GetInstance<IGuild>();
                }

                return _guild;
            }
        }

        public Raid()
        {
            Attendees = new List<RaidAttendance>();
            ExtraAttendees = new List<string>();
            Loot = new List<RaidLoot>();
            BossKills = new List<string>();
        }

        /// <summary>
        /// A public delegate field rather than an event, excluded from XML so it is not saved; only
        /// RemoveRaider, AddExtraAttendee and RemoveExtraAttendee invoke it, through
        /// OnAttendanceChanged.
        /// </summary>
        [XmlIgnore]
        public Action<Raid> AttendanceChanged;

        [XmlAttribute]
        public DateTime Date { get; set; }

        [XmlIgnore]
        public int WeekNumber
        {
            get
            {
                return RaidDateHelper.GetWeekNumber(Date);
            }
        }

        [XmlAttribute]
        public string Zone { get; set; }

        [XmlAttribute]
        public RaidDifficulty Difficulty { get; set; }

        [XmlAttribute]
        public bool Optional { get; set; }

        public bool IsOptional 
        {
            get
            {
                return Optional;
            }
        }

        public List<RaidAttendance> Attendees { get; set; }

        public List<string> ExtraAttendees { get; set; }

        public List<RaidLoot> Loot { get; set; }

        public List<string> BossKills { get; set; }

        /// <summary>
        /// Ordered by the name each attendee raided as; an identity the guild cannot resolve yields
        /// a null entry, which is why RaiderAttendedAnyChar filters out nulls.
        /// </summary>
        public IEnumerable<Raider> Raiders
        {
            get
            {
                return Attendees.OrderBy(n => n.RaidingAs).Select(n => Guild.FindRaider(n.RaiderIdentity));
            }
        }

        public IEnumerable<string> RaiderNames
        {
            get
            {
                return Attendees.OrderBy(n => n.RaidingAs).Select(n => n.RaidingAs);
            }
        }

        public IEnumerable<string> RaiderIdentities
        {
            get
            {
                return Attendees.OrderBy(n => n.RaiderIdentity).Select(n => n.RaiderIdentity);
            }
        }

        /// <summary>
        /// True when the name matches an attendee's identity directly, or else when any resolved
        /// attendee owns a character by that name; an attendee with identity Alice whose raider has
        /// a character Bob makes a query for Bob return true.
        /// </summary>
        public bool RaiderAttendedAnyChar(string raiderName)
        {
            if (RaiderIdentities.Contains(raiderName))
            {
                return true;
            }

            var raider = Raiders.FirstOrDefault(r => r != null && r.HasCharacter(raiderName));

            return raider != null;
        }

        /// <summary>
        /// Stores the identity the guild resolves for the name together with the name itself as
        /// RaidingAs, so RaiderNames and RaiderIdentities can differ; an unknown name throws
        /// ArgumentException and nothing is added.
        /// </summary>
        public void AddRaider(string name, int minutes)
        {
            var raider = Guild.FindRaider(name);

            if (raider != null)
            {
                var attendance = new RaidAttendance
                    {
                        RaiderIdentity = raider.Identity,
                        RaidingAs = name,
                        Minutes = minutes
                    };

                Attendees.Add(attendance);
            }
            else
            {
                throw new ArgumentException("No raider named " + name + " exists");
            }
        }

        public void RemoveRaider(string name)
        {
            var options = ObjectFactory.GetInstance<IOptions>();

            var raider = Guild.FindRaider(name);

            if (raider != null)
            {
                // Loot is removed by winner identity before the attendance check, so it goes even
                // when the raider has no attendance record; ToList copies the matches first
                // because Loot cannot be modified while being enumerated.
                var lootToDelete = Loot.Where(l => l.WinnerIdentity == raider.Identity).ToList();
                lootToDelete.ForEach(deadLoot => Loot.Remove(deadLoot));

                var attendanceToDelete = Attendees.FirstOrDefault(a => a.RaiderIdentity == raider.Identity);

                if (attendanceToDelete != null)
                {
                    Attendees.Remove(attendanceToDelete);

                    // With this option on, the removed identity moves to ExtraAttendees instead of
                    // vanishing from the raid.
                    if (options.AutoApplyAttendanceCreditToDeletedRaiders)
                    {
                        ExtraAttendees.Add(attendanceToDelete.RaiderIdentity);
                    }

                    OnAttendanceChanged();
                }
            }
            else
            {
                throw new ArgumentException("No raider named " + name + " exists");
            }
        }

        /// <summary>
        /// The loot is always added, and gear is credited from the winner argument whenever it is
        /// non-empty and the guild resolves it, whatever the outcome. The Outcome assignment in the
        /// initializer runs RaidLoot's setter, which clears Winner when the outcome is a non-Won
        /// value other than the enum's default.
        /// </summary>
        public void AddLoot(int id, DateTime time, string name, string boss, string winner, LootOutcome outcome)
        {
            var loot = new RaidLoot
                {
                    ID = id,
                    ItemName = name,
                    Time = time,
                    Boss = boss,
                    Winner = winner,
                    Outcome = outcome
                };

            Loot.Add(loot);

            if (!string.IsNullOrEmpty(winner))
            {
                var raider = Guild.FindRaider(winner);

                if (raider != null)
                {
                    raider.AddGear(id, true);
                }
            }
        }

        /// <summary>
        /// An identity already present is ignored, so this path adds no duplicates and the callback
        /// fires only on a real change.
        /// </summary>
        public void AddExtraAttendee(string identity)
        {
            if (!ExtraAttendees.Contains(identity))
            {
                ExtraAttendees.Add(identity);

                OnAttendanceChanged();
            }
        }

        public void RemoveExtraAttendee(string identity)
        {
            if (ExtraAttendees.Contains(identity))
            {
                ExtraAttendees.Remove(identity);

                OnAttendanceChanged();
            }
        }

        public bool IsExtraAttendee(string identity)
        {
            return ExtraAttendees.Contains(identity);
        }

        public void AddBoss(string boss)
        {
            BossKills.Add(boss);
        }

        protected void OnAttendanceChanged()
        {
            if (AttendanceChanged != null)
            {
                AttendanceChanged(this);
            }
        }
    }
}
