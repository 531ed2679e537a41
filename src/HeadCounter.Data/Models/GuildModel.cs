/*
 * Wraps a persisted Guild record, exposing its name, roster and loot statistics and adding
 * locking, roster change events and character downloads from an armoury service. The constructor
 * loads the guild file when it exists and otherwise builds an empty default. Roster reads and
 * writes are guarded by _sync, and the query properties return list snapshots. AddRaider queues a
 * download for the new raider's main; once SubscribeEvents has been called, each downloaded
 * character's XML updates the matching raider and queues its gear items, then CharacterDownloaded
 * is raised. Save writes _guild, roster included, to the guild file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Domain;
using ZentaRen.HeadCounter.Data.Parsers;
using HeadCounter.Armourer;
using HeadCounter.Armourer.Base;
using ZentaRen.HeadCounter.Data.Interfaces;

namespace ZentaRen.HeadCounter.Data.Models
{
    public class GuildModel : IGuild, IPersistable
    {
        private readonly IOptions _options;
        private readonly IArmouryService _armouryService;

        private Guild _guild;
        /// <summary>
        /// Keyed by Raider.Identity; name lookups try the key first and then fall back to scanning
        /// each raider's characters.
        /// </summary>
        public SerializableSortedList<string, Raider> Roster { get { return _guild.Roster; } private set { _guild.Roster = value; } }

        /// <summary>
        /// Guards the roster; the private Do* helpers assume the caller already holds it.
        /// </summary>
        private readonly object _sync = new object();

        private bool _isDirty;

        private readonly CharacterXmlParser _xmlParser = new CharacterXmlParser();


        public GuildModel(IOptions options, IArmouryService armouryService)
        {
            _options = options;
            _armouryService = armouryService;

            // A missing file gives an empty roster named <Guild>; an existing file is deserialized
            // instead.
            if (File.Exists(Constants.GuildFileName))
            {
                Load();
            }
            else
            {
                CreateDefault();
            }
        }

        private void CreateDefault()
        {
            _guild = new Guild();
            // Name and Roster write through to _guild, so _guild must be created first.
            Name = "<Guild>";
            Roster = new SerializableSortedList<string, Raider>();
        }

        /// <summary>
        /// The constructor does not attach this handler; until this is called, downloaded
        /// characters are not applied to the roster.
        /// </summary>
        public void SubscribeEvents()
        {
            _armouryService.CharacterDownloaded += ArmouryServiceCharacterDownloaded;
        }

        public void UnsubscribeEvents()
        {
            _armouryService.CharacterDownloaded -= ArmouryServiceCharacterDownloaded;
        }

        public string Name
        {
            get { return _guild.Name; }
            set { _guild.Name = value; }
        }

        public int NumberOfRaiders
        {
            get { lock (_sync) return Roster.Count(); }
        }

        public IEnumerable<Raider> Raiders
        {
            get
            {
                IEnumerable<Raider> returnRoster = null;
                lock (_sync)
                {
                    // ToList copies inside the lock, so callers can enumerate the result while
                    // other threads change the roster; the Raider objects themselves are shared,
                    // not copied.
                    returnRoster = Roster.Values.Select(r => r).ToList();
                }

                return returnRoster;
            }
        }

        public IEnumerable<Raider> ActiveRaiders
        {
            get
            {
                IEnumerable<Raider> returnRoster = null;
                lock (_sync)
                {
                    returnRoster = Roster.Values.Where(r => !r.IsInactive).ToList();
                }

                return returnRoster;
            }
        }

        public IEnumerable<Raider> RaidersByMain
        {
            get
            {
                IEnumerable<Raider> returnRoster = null;
                lock (_sync)
                {
                    // OrderBy is stable, so raiders sharing a main name keep their roster key
                    // order.
                    returnRoster = Roster.Values.OrderBy(r=>r.MainName).ToList();
                }

                return returnRoster;
            }
        }

        public IEnumerable<Raider> ActiveRaidersByMain
        {
            get
            {
                IEnumerable<Raider> returnRoster = null;
                lock (_sync)
                {
                    returnRoster = Roster.Values.Where(r=>!r.IsInactive).OrderBy(r=>r.MainName).ToList();
                }

                return returnRoster;
            }
        }

        public void AddRaider(string characterName, CharacterClass characterClass, CharacterRace characterRace, DateTime joined)
        {
            // IsMember also matches any raider whose HasCharacter accepts the name, not only
            // roster keys.
            if (IsMember(characterName)) throw new ArgumentException("Raider " + characterName + " is already on the roster.");
            var character = new Character { Name = characterName, Class = characterClass, Race = characterRace };
            // Time of day is dropped, so 14:30 on a given day is stored as midnight of that day.
            var raider = new Raider(character) { Joined = new DateTime(joined.Year, joined.Month, joined.Day) };

            lock(_sync)
            {
                // Stored under Identity rather than characterName; FindRaider handles lookups by
                // either.
                Roster.Add(raider.Identity, raider);
            }

            // The event and the download start after the lock is released, so subscribers do not
            // run while _sync is held.
            OnRaiderAdded(new RosterChangedEventArgs(raider));
            // The download is requested by MainName, which is also the name the download handler
            // matches on.
            DownloadCharacterAsynch(_options.Region, _options.Realm, raider.MainName);
        }

        public void RemoveRaider(string characterName)
        {
            Raider raider = null;
            lock(_sync)
            {
                // Uses the unlocked helper because _sync is already held, so lookup and removal
                // happen as one step.
                raider = DoFindRaider(characterName);
                if (raider != null)
                {
                    Roster.Remove(raider.Identity);
                }
            }

            // An unknown name is ignored: no exception and no event.
            if (raider != null)
                OnRaiderRemoved(new RosterChangedEventArgs(raider));
        }

        public double ShortPeriodLootCountMean
        {
            get { return _guild.ShortPeriodLootCountMean; }
            set { _guild.ShortPeriodLootCountMean = value; }
        }

        public double ShortPeriodLootValueMean
        {
            get { return _guild.ShortPeriodLootValueMean; }
            set { _guild.ShortPeriodLootValueMean = value; }
        }

        public double ShortPeriodLootRateMean
        {
            get { return _guild.ShortPeriodLootRateMean; }
            set { _guild.ShortPeriodLootRateMean = value; }
        }

        public double ShortPeriodWeightedLootRateMean
        {
            get { return _guild.ShortPeriodWeightedLootRateMean; }
            set { _guild.ShortPeriodWeightedLootRateMean = value; }
        }

        public double? ShortPeriodLootPriorityMean
        {
            get { return _guild.ShortPeriodLootPriorityMean; }
            set { _guild.ShortPeriodLootPriorityMean = value; }
        }

        public double LongPeriodLootCountMean
        {
            get { return _guild.LongPeriodLootCountMean; }
            set { _guild.LongPeriodLootCountMean = value; }
        }

        public double LongPeriodLootValueMean
        {
            get { return _guild.LongPeriodLootValueMean; }
            set { _guild.LongPeriodLootValueMean = value; }
        }

        public double LongPeriodLootRateMean
        {
            get { return _guild.LongPeriodLootRateMean; }
            set { _guild.LongPeriodLootRateMean = value; }
        }

        public double LongPeriodWeightedLootRateMean
        {
            get { return _guild.LongPeriodWeightedLootRateMean; }
            set { _guild.LongPeriodWeightedLootRateMean = value; }
        }

        public double? LongPeriodLootPriorityMean
        {
            get { return _guild.LongPeriodLootPriorityMean; }
            set { _guild.LongPeriodLootPriorityMean = value; }
        }

        public double LifetimeLootCountMean
        {
            get { return _guild.LifetimeLootCountMean; }
            set { _guild.LifetimeLootCountMean = value; }
        }

        public double LifetimeLootValueMean
        {
            get { return _guild.LifetimeLootValueMean; }
            set { _guild.LifetimeLootValueMean = value; }
        }

        public double LifetimeLootRateMean
        {
            get { return _guild.LifetimeLootRateMean; }
            set { _guild.LifetimeLootRateMean = value; }
        }

        public double LifetimeWeightedLootRateMean
        {
            get { return _guild.LifetimeWeightedLootRateMean; }
            set { _guild.LifetimeWeightedLootRateMean = value; }
        }

        public double? LifetimeLootPriorityMean
        {
            get { return _guild.LifetimeLootPriorityMean; }
            set { _guild.LifetimeLootPriorityMean = value; }
        }

        public double LootRateStdDev
        {
            get { return _guild.LootRateStdDev; }
            set { _guild.LootRateStdDev = value; }
        }

        public double LootRateLow
        {
            // A band of two standard deviations around the lifetime mean; for example, a mean of
            // 0.5 and a deviation of 0.1 give 0.3 to 0.7.
            get { return LifetimeLootRateMean - (2 * LootRateStdDev); }
        }

        public double LootRateHigh
        {
            get { return LifetimeLootRateMean + (2 * LootRateStdDev); }
        }

        public double WeightedLootRateStdDev
        {
            get { return _guild.WeightedLootRateStdDev; }
            set { _guild.WeightedLootRateStdDev = value; }
        }

        public double WeightedLootRateLow
        {
            // Same two-deviation band as the plain loot rate, using the weighted mean and
            // deviation.
            get { return LifetimeWeightedLootRateMean - (2 * WeightedLootRateStdDev); }
        }

        public double WeightedLootRateHigh
        {
            get { return LifetimeWeightedLootRateMean + (2 * WeightedLootRateStdDev); }
        }

        public event EventHandler<RosterChangedEventArgs> RaiderAdded;

        public event EventHandler<RosterChangedEventArgs> RaiderRemoved;

        public event EventHandler<CharacterDownloadedEventArgs> CharacterDownloaded;

        protected virtual void OnRaiderAdded(RosterChangedEventArgs e)
        {
            if (RaiderAdded != null)
            {
                RaiderAdded(this, e);
            }
        }

        protected virtual void OnRaiderRemoved(RosterChangedEventArgs e)
        {
            if (RaiderRemoved != null)
            {
                RaiderRemoved(this, e);
            }
        }

        protected virtual void OnCharacterDownloaded(CharacterDownloadedEventArgs e)
        {
            if (CharacterDownloaded != null)
            {
                CharacterDownloaded(this, e);
            }
        }

        public bool IsMember(string name)
        {
            return (FindRaider(name) != null);
        }

        public Raider FindRaider(string characterName)
        {
            lock (_sync)
            {
                return DoFindRaider(characterName);
            }
        }

        private Raider DoFindRaider(string characterName)
        {
            Raider foundRaider;
            // Exact key match first; otherwise the first raider in key order whose HasCharacter
            // accepts the name, or null.
            if (!Roster.TryGetValue(characterName, out foundRaider))
            {
                foundRaider = Roster.Values.Where(r => (r.HasCharacter(characterName))).FirstOrDefault();
            }

            return foundRaider;
        }

        private Raider DoFindRaiderMain(string mainName)
        {
            // Null when no raider has this main name; if several share it, the first in key order
            // wins.
            return Roster.Values.Where(r => r.MainName == mainName).FirstOrDefault();
        }

        public void DownloadCharacterAsynch(WowRegion region, string realm, string name)
        {
            Raider raider;

            lock (_sync)
            {
                raider = DoFindRaiderMain(name);
                // Raiders whose items are already downloaded are skipped; an unmatched name is
                // still queued, and the handler updates nothing for it unless a matching raider
                // exists by then.
                if (raider == null || !raider.HasDownloadedItems())
                {
                    _armouryService.EnqueueGetCharacter(region, realm, name);
                    _armouryService.RunArmouryServiceAsync();
                }
            }
        }

        private void ArmouryServiceCharacterDownloaded(object sender, CharacterDataDownloadedEventArgs e)
        {
            string name;
            try
            {
                // Expects a character element carrying a name attribute; any missing part surfaces
                // as an ArgumentException without the original exception.
                name = e.CharacterXml.Element("character").Attribute("name").Value;
            }
            catch (Exception)
            {
                throw new ArgumentException("Could not find character from downloaded XML");
            }

            lock (_sync)
            {
                var raider = DoFindRaiderMain(name);
                if (raider != null)
                {
                    // The parser updates the raider in place under the lock, then each gear item
                    // ID is queued for its own download.
                    _xmlParser.UpdateCharacter(raider, e.CharacterXml);
                    raider.GearItems.ForEach(gear => _armouryService.EnqueueGetItem(gear.ID));
                }
            }

            // Raised outside the lock, and even when no raider matched the name.
            OnCharacterDownloaded(new CharacterDownloadedEventArgs(name));
        }

        /// <summary>
        /// This class never sets the flag itself; callers mark changes with SetDirty and clear it
        /// with SetClean, and Save leaves it unchanged.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
        }

        public bool IsClean
        {
            get { return !_isDirty; }
        }

        public void SetClean()
        {
            _isDirty = false;
        }

        public void SetDirty()
        {
            _isDirty = true;
        }

        private void Load()
        {
            // Replaces _guild wholesale, so Name, Roster and the statistics all come from the
            // file.
            _guild = SerialisationHelper.Load<Guild>(Constants.GuildFileName);
        }

        public void Save()
        {
            SerialisationHelper.Save(Constants.GuildFileName, _guild);
        }

    }

    public class RosterChangedEventArgs : EventArgs
    {
        public readonly Raider Raider;

        public RosterChangedEventArgs(Raider raider)
        {
            Raider = raider;
        }
    }
}
