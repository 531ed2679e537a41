/*
 * Models one player who owns several characters, one of them the main. Name, Class, Race and
 * WebSafeName are all read through the main, which is looked up lazily by MainName. The player
 * also has a list of gear item IDs that are joined against a shared loot table. Adding gear,
 * removing gear or calling AutoEquip re-runs a per-slot choice of which items are equipped, and a
 * two-hander clears one-hand, main-hand and off-hand items. Attendance and loot figures are plain
 * settable numbers, and a few derived properties cap or rank them using option thresholds or guild
 * means. The options, guild and loot table come from the StructureMap container and are cached in
 * static fields shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using ZentaRen.HeadCounter.Data.Common;
using StructureMap;
using ZentaRen.HeadCounter.Data.Interfaces;
using System.Xml.Serialization;

namespace ZentaRen.HeadCounter.Data.Models
{
    [Serializable]
    public class Raider
    {
        public bool IsInactive;
        /// <summary>
        /// Per-instance lock around creating, replacing and changing the gear list, and around the
        /// loot queries that read it. Monitor locks are reentrant, so AddGear and RemoveGear can
        /// call helpers that read GearItems while they hold it.
        /// </summary>
        readonly Object _sync = new Object();

        /// <summary>
        /// Resolved from ObjectFactory on first use and then kept for every Raider, so the
        /// container must be configured before any member that reads Options runs.
        /// </summary>
        private static IOptions _options;
        private static IOptions Options
        {
            get
            {
                if (_options == null)
                {
                    _options = ObjectFactory.GetInstance<IOptions>();
                }
                return _options;
            }
        }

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

        private static ILootTable _lootTable;
        private static ILootTable LootTable
        {
            get
            {
                if (_lootTable == null)
                {
                    _lootTable = ObjectFactory.GetInstance<ILootTable>();
                }
                return _lootTable;
            }
        }

        /// <summary>
        /// Leaves Characters and MainName null, so AddCharacter, HasCharacter and the main-based
        /// properties fail until Characters is assigned.
        /// </summary>
        public Raider() { }

        public Raider(Character character)
        {
            // Identity is taken once from the first character's name and is not changed by a later
            // SetMain.
            Identity = character.Name;
            Characters = new List<Character>();
            GearItems = new List<GearItem>();

            // The character must be in Characters before it becomes main, because GetMain finds
            // the main by searching Characters for MainName.
            AddCharacter(character);
            SetMain(character);
        }

        public string Identity { get; set; }
        public DateTime Joined { get; set; }

        public String MainName { get; set; }

        public List<Character> Characters { get; set; }

        /// <summary>
        /// Cache for GetMain. SetMain clears it so the next read resolves the main again from
        /// MainName.
        /// </summary>
        private Character _main;

        public string Name
        {
            get {
                return GetMain().Name;
            }
        }

        public CharacterClass Class
        {
            get
            {
                return GetMain().Class;
            }
        }

        public bool IsShieldTank { get; set; }
        public bool IsDualWield { get; set; }

        public CharacterRace Race
        {
            get
            {
                return GetMain().Race;
            }
        }

        /// <summary>
        /// Set the current main
        /// </summary>
        /// <param name="character">Character you want to set as the main.</param>
        public void SetMain(Character character)
        {
            SetMain(character.Name);
        }

        /// <summary>
        /// Set the current main
        /// </summary>
        /// <param name="characterName">Name of the character you want to set as the main.</param>
        public void SetMain(String characterName)
        {
            // The name is not checked here. An unknown name only fails on the next read of Name,
            // Class, Race or WebSafeName.
            MainName = characterName;
            _main = null;
        }

        /// <summary>
        /// Gets the character that is the current main.
        /// </summary>
        private Character GetMain()
        {
            // Resolves on first use after a SetMain. For example, SetMain("Bob") with no character
            // named Bob throws KeyNotFoundException when the main is next read.
            if (_main == null)
            {
                _main = Characters.FirstOrDefault(c => c.Name == MainName);
                if (_main == null)
                {
                    throw new KeyNotFoundException("Current main name " + MainName + " not found in characters collection for " + Identity);
                }
            }

            return _main;
        }

        /// <summary>
        /// Adds a registered character.
        /// </summary>
        /// <param name="name">Name of the character being added.</param>
        /// <param name="characterClass">Class of the character being added.</param>
        /// <param name="characterRace">Race of the character being added.</param>
        public void AddCharacter(String name, CharacterClass characterClass, CharacterRace characterRace)
        {
            AddCharacter(new Character() { Name = name, Class = characterClass, Race = characterRace });
        }

        /// <summary>
        /// Adds a registered character.
        /// </summary>
        /// <param name="character">Character being added.</param>
        public void AddCharacter(Character character)
        {
            // Duplicates are judged by name alone, using case-sensitive ordinal string equality.
            // Adding a second "Bob" throws even if its class or race differs.
            if (!HasCharacter(character))
            {
                Characters.Add(character);
            }
            else
            {
                throw new ArgumentException("Character " + character.Name + " already exists for raider " + Identity);
            }
        }

        /// <summary>
        /// Determines if the character is in the raider's characters
        /// </summary>
        /// <param name="character">The character in question.</param>
        /// <returns>Whether or not the character is present.</returns>
        public bool HasCharacter(Character character)
        {
            return HasCharacter(character.Name);
        }

        /// <summary>
        /// Determines if a character name corresponds to one of the raider's characters.
        /// </summary>
        /// <param name="characterName">Name of the character.</param>
        /// <returns>Whether or not the character exists.</returns>
        public bool HasCharacter(String characterName)
        {
            // True when at least one character's name matches exactly. The compare is
            // case-sensitive.
            return !((from c in Characters
                      where c.Name == characterName
                      select c).FirstOrDefault<Character>() == null);
        }

        private List<GearItem> _gearItems;
        public List<GearItem> GearItems
        {
            // Double-checked creation: the unlocked null test skips the lock once the list exists,
            // and the test inside the lock stops two threads from both creating it.
            get
            {
                if (_gearItems == null)
                {
                    lock (_sync)
                    {
                        if (_gearItems == null)
                            _gearItems = new List<GearItem>();
                    }
                }
                return _gearItems;
            }

            set
            {
                // Null may be assigned. The next get then creates a fresh empty list.
                lock (_sync)
                {
                    _gearItems = value;
                }
            }
        }

        public bool HasDownloadedItems()
        {
            // Reads the field rather than the property, so calling it never creates the list. It
            // returns false for a null list or an empty one.
            return _gearItems != null && _gearItems.Count() > 0;
        }

        public IEnumerable<LootItem> EquippedLoot
        {
            get
            {
                lock (_sync)
                {
                    // Returns null, not an empty sequence, when the list was never created. Gear
                    // IDs that have no loot table entry are dropped by the join. ToList runs
                    // inside the lock, so callers receive a snapshot rather than a live query.
                    return _gearItems == null ? null : (from g in _gearItems
                                                        join l in LootTable.Items on g.ID equals l.ID
                                                        select new { i = g, l = l })
                                             .Where(a => a.i.Equipped)
                                             .Select(a => a.l)
                                             .ToList<LootItem>();
                }
            }
        }

        public IEnumerable<LootItem> OwnedLoot
        {
            get
            {
                lock (_sync)
                {
                    // Same join as EquippedLoot but with no Equipped filter, so it yields every
                    // owned item that the loot table knows.
                    return _gearItems == null ? null : (from g in _gearItems
                                                        join l in LootTable.Items on g.ID equals l.ID
                                                        select l)
                                             .ToList<LootItem>();
                }
            }
        }

        public bool HasGear(int id)
        {
            return !((from g in GearItems
                      where g.ID == id
                      select g).FirstOrDefault<GearItem>() == null);
        }

        public void AddGear(int id, bool fromRaid)
        {
            // For an ID that is already owned, this new object is replaced by the existing entry,
            // and its FromRaid value is ignored.
            GearItem gi = new GearItem() { ID = id, FromRaid = fromRaid };
            lock (_sync)
            {
                // HasGearItem goes through the GearItems property, which creates the list if
                // needed, so _gearItems is not null by the Add below.
                if (!HasGearItem(gi))
                {
                    _gearItems.Add(gi);
                }
                else
                {
                    gi = _gearItems.First(g => g.ID == id);
                    // Re-adding an owned, equipped item changes nothing. Re-adding an owned but
                    // unequipped one re-runs the slot choice with that entry as the latest item.
                    if (gi.Equipped) return;
                }

                LootItem li = LootTable[id];
                // When the loot table yields no item, the gear stays owned but its slot is not
                // re-evaluated.
                if (li != null)
                {
                    FindBestItem(li.Slot, gi);
                }
            }
        }

        public void RemoveGear(int id)
        {
            lock (_sync)
            {
                GearItem gi = (from g in GearItems
                               where g.ID == id
                               select g).FirstOrDefault<GearItem>();

                if (gi != null)
                {
                    // Only the first entry with this ID is removed. The slot is then re-evaluated
                    // with no latest item. For example, after removing one of three rings, the two
                    // rings left are both equipped.
                    _gearItems.Remove(gi);
                    LootItem li = LootTable[gi.ID];
                    if (li != null)
                    {
                        FindBestItem(li.Slot);
                    }
                }
            }
        }

        private bool HasGearItem(GearItem gearItem)
        {
            return (from g in GearItems
                    where g.ID == gearItem.ID
                    select g).Count() > 0;
        }

        /// <summary>
        /// An item not yet owned can always be added. An owned one can be added again only when its
        /// slot holds two and it is not Unique. For example, a non-unique trinket can be added
        /// twice, but a second copy of a chest item cannot.
        /// </summary>
        private bool CanAddItem(LootItem lootItem)
        {
            bool canAdd;
            int ownedCount = (from g in GearItems
                              where g.ID == lootItem.ID
                              select g).Count();

            if (ownedCount > 0)
            {
                canAdd = CanEquipTwo(lootItem.Slot) && !lootItem.Unique;
            }
            else
            {
                canAdd = true;
            }

            return canAdd;
        }

        /// <summary>
        /// Slots where two items can be equipped at the same time.
        /// </summary>
        private bool CanEquipTwo(LootSlot slot)
        {
            return slot == LootSlot.Finger || slot == LootSlot.OneHand || slot == LootSlot.Trinket;
        }

        private void FindBestItem(LootSlot slot)
        {
            FindBestItem(slot, null);
        }

        private void FindBestItem(LootSlot slot, GearItem latestGear)
        {
            // Deferred query over non-offspec gear in this slot. Each Count, Where or ForEach runs
            // the join again, so later filters see Equipped changes made earlier in this method.
            var thisSlot = (from g in GearItems
                            join l in LootTable.Items on g.ID equals l.ID
                            select new { g = g, l = l })
                            .Where(a => a.l.Slot == slot && !a.g.Offspec)
                            .Select(a => a.g);

            int count = thisSlot.Count();
            // Taken before any change, so the branches below act on the equipped state as it was
            // on entry.
            int equippedCount = thisSlot.Where<GearItem>(g => g.Equipped == true).Count();

            // A single candidate is equipped even without a latest item. Equipping a lone
            // two-hander also clears the one-hand, main-hand and off-hand slots.
            if (count == 1)
            {
                thisSlot.Single<GearItem>().Equipped = true;
                CheckForTwoHanderUnequips(slot);
            }
            else if (CanEquipTwo(slot) && count == 2)
            {
                thisSlot.ForEach<GearItem>(g => g.Equipped = true);
            }
            else if (latestGear != null)
            {
                if (CanEquipTwo(slot))
                {
                    // One item already equipped: the latest item becomes the second.
                    if (equippedCount == 1)
                    {
                        latestGear.Equipped = true;
                    }
                    else if (equippedCount > 1)
                    {
                        // Several items were equipped. All are cleared, one other item is kept
                        // with raid gear preferred, and the latest is added. For example, with
                        // rings A (raid), B (both equipped) and new C, the result is A and C.
                        UnequipAll(thisSlot);

                        var raidGear = from g in thisSlot where g.FromRaid && g.ID != latestGear.ID select g;
                        if (raidGear.Count() > 0)
                        {
                            // Count is at least three whenever more than one item was equipped
                            // here, so an item other than the latest exists for the fallback
                            // below.
                            raidGear.First<GearItem>().Equipped = true;
                        }
                        else
                        {
                            (from g in thisSlot where g.ID != latestGear.ID select g).First<GearItem>().Equipped = true;
                        }
                    }

                    latestGear.Equipped = true;
                }
                else
                {
                    // One-item slot: the newest item replaces whatever was equipped.
                    UnequipAll(thisSlot);
                    CheckForTwoHanderUnequips(slot);
                    latestGear.Equipped = true;
                }
            }
        }

        private void CheckForTwoHanderUnequips(LootSlot slot)
        {
            // A two-hander shares the hands with one-hand, main-hand and off-hand items, so those
            // are all unequipped.
            if (slot == LootSlot.TwoHand)
            {
                UnequipAll(LootSlot.OneHand);
                UnequipAll(LootSlot.MainHand);
                UnequipAll(LootSlot.OffHand);
            }
        }

        private void UnequipAll(IEnumerable<GearItem> gearThisSlot)
        {
            gearThisSlot.ForEach<GearItem>(g => g.Equipped = false);
        }

        private void UnequipAll(LootSlot slot)
        {
            // Unlike FindBestItem, this does not skip Offspec items, so a two-hander also unequips
            // offspec weapons.
            var thisSlot = (from g in GearItems
                            join l in LootTable.Items on g.ID equals l.ID
                            select new { g = g, l = l })
                            .Where(a => a.l.Slot == slot)
                            .Select(a => a.g);

            thisSlot.ForEach<GearItem>(g => g.Equipped = false);
        }

        public void AutoEquip(LootItem item)
        {
            // Uses the owned entry for the item as the latest gear. If the item is not owned,
            // FirstOrDefault gives null and this behaves like AutoEquip(slot).
            FindBestItem(item.Slot, (from g in _gearItems where g.ID == item.ID select g).FirstOrDefault());
        }

        public void AutoEquip(LootSlot slot)
        {
            FindBestItem(slot, null);
        }

        public double AverageILevel { get; set; }
        public double GearScore { get; set; }
        public int ProgressionItemsCount { get; set; }
        public int LowLevelItemsCount { get; set; }
        public double ShortPeriodAllAttendance { get; set; }
        public double ShortPeriodAttendance { get; set; }
        public double LifetimeAttendance { get; set; }
        public double LongPeriodAttendance { get; set; }
        public double LongPeriodAllAttendance { get; set; }
        public double LifetimeAllAttendance { get; set; }

        public double ShortPeriodEffectiveAttendance
        {
            // The option is a percent and attendance is compared as a fraction. For example, a cap
            // of 90 gives 0.9, so an attendance of 0.95 reads as 0.9.
            get { return Math.Min(ShortPeriodAttendance, Options.MaxEffectiveAttendancePercent / 100d); }
        }

        public double LongPeriodEffectiveAttendance
        {
            get { return Math.Min(LongPeriodAttendance, Options.MaxEffectiveAttendancePercent / 100d); }
        }

        public double LifetimeEffectiveAttendance
        {
            get { return Math.Min(LifetimeAttendance, Options.MaxEffectiveAttendancePercent / 100d); }
        }

        public double StdDevsFromLootRateMean { get; set; }
        public double StdDevsFromWeightedLootRateMean { get; set; }

        public AttendanceLevel AttendanceLevel
        {
            get
            {
                // Thresholds are checked from high to low, and the first one met wins. For
                // example, with High 90 and Good 75, an attendance of 0.8 is Good. The uncapped
                // short-period attendance is used here.
                if (ShortPeriodAttendance >= (Options.HighAttendancePercentage / 100d)) {
                    return AttendanceLevel.High;
                } else if (ShortPeriodAttendance >= (Options.GoodAttendancePercentage / 100d)) {
                    return AttendanceLevel.Good;
                } else if (ShortPeriodAttendance >= (Options.FairAttendancePercentage / 100d)) {
                    return AttendanceLevel.Fair;
                } else return AttendanceLevel.Low;
             }
        }

        public int ShortPeriodLootCount { get; set; }
        public int LongPeriodLootCount { get; set; }
        public int LifetimeLootCount { get; set; }
        public double ShortPeriodLootValue { get; set; }
        public double LongPeriodLootValue { get; set; }
        public double LifetimeLootValue { get; set; }
        public double ShortPeriodLootRate { get; set; }
        public double LongPeriodLootRate { get; set; }
        public double LifetimeLootRate { get; set; }
        public double ShortPeriodWeightedLootRate { get; set; }
        public double LongPeriodWeightedLootRate { get; set; }
        public double LifetimeWeightedLootRate { get; set; }

        public double? ShortPeriodLootPriority { get; set; }
        public double? LongPeriodLootPriority { get; set; }
        public double? LifetimeLootPriority { get; set; }

        public double? ShortPeriodRelativeLootPriority
        {
            get {
                // Guild mean minus own priority, so a value below the mean gives a positive
                // result. For example, mean 1.2 and own 0.5 give 0.7. A null own priority counts
                // as zero and returns the mean itself.
                return
                    ShortPeriodLootPriority == null ?
                    Guild.ShortPeriodLootPriorityMean :
                    Guild.ShortPeriodLootPriorityMean - ShortPeriodLootPriority;
            }
        }

        public double? LongPeriodRelativeLootPriority
        {
            get
            {
                return
                    LongPeriodLootPriority == null ?
                    Guild.LongPeriodLootPriorityMean :
                    Guild.LongPeriodLootPriorityMean - LongPeriodLootPriority;
            }
        }

        public double? LifetimeRelativeLootPriority
        {
            get
            {
                return 
                    LifetimeLootPriority == null ? 
                    Guild.LifetimeLootPriorityMean :
                    Guild.LifetimeLootPriorityMean - LifetimeLootPriority;
            }
        }

        public String WebSafeName
        {
            get
            {
                // FormD decomposition splits accented letters into a base letter plus combining
                // marks, which the loop below removes. For example, "Àrt" becomes "Art".
                var normalizedString = GetMain().Name.Normalize(NormalizationForm.FormD);
                var stringBuilder = new StringBuilder(normalizedString);

                for (int i = 0; i < stringBuilder.Length; i++)
                {
                    if (CharUnicodeInfo.GetUnicodeCategory(stringBuilder[i]) == UnicodeCategory.NonSpacingMark)
                    {
                        stringBuilder.Remove(i, 1);
                        // Steps back because removal shifts the next character into position i,
                        // and that character must also be checked.
                        i--;
                    }
                }

                return stringBuilder.ToString();
            }
        }
    }
}
