/*
 * Wraps one Raider model for a detail view. It exposes attendance and loot figures for the period
 * chosen in the options, a per-raid history, and the raider's gear grouped by equipment slot, with
 * lists of items to swap in. Raid-derived lists are built on first read and cached in fields. The
 * Reset methods clear those caches when raids, attendance, downloaded characters or downloaded
 * items change, then raise PropertyChanged so bindings read them again. Gear changes go from the
 * commands through SelectItem and SelectItemInSlot, which either flip Equipped flags on the
 * model's gear entries or hand the work to Model.AutoEquip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ZentaRen.HeadCounter.Commands;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;
using ZentaRen.HeadCounter.Services.Calculators;
using StructureMap;
using HeadCounter.Armourer;
using HeadCounter.Armourer.Base;

namespace ZentaRen.HeadCounter.ViewModels
{
    /// <summary>
    /// Adds raid history, period-selected statistics and gear-slot bindings on top of
    /// RaiderViewModel; the wrapped model is reached through both _raider and Model.
    /// </summary>
    public class RaiderDetailedViewModel : RaiderViewModel
    {
        /// <summary>
        /// Cache for LastRaidDate; DateTime.MinValue means "not yet computed", so the next read
        /// searches the raid history again.
        /// </summary>
        private DateTime _lastRaidDate;
        /// <summary>
        /// Cache for RaidingHistory; null means it must be rebuilt on the next read.
        /// </summary>
        private List<RaiderRaidHistoryLine> _raidingHistory;

        /// <summary>
        /// Services are resolved once from the StructureMap container when the type is initialised
        /// and are shared by every instance, so event handlers attached to them keep each instance
        /// reachable until UnsubscribeEvents runs.
        /// </summary>
        private static readonly IOptions Options = ObjectFactory.GetInstance<IOptions>();
        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();
        private static readonly IRaidHistory RaidHistory = ObjectFactory.GetInstance<IRaidHistory>();
        private static readonly ILootTable LootTable = ObjectFactory.GetInstance<ILootTable>();
        private static readonly IArmouryService ArmouryService = ObjectFactory.GetInstance<IArmouryService>();
        private static readonly ICalculationService Calculator =
            ObjectFactory.GetInstance<ICalculationService>();

        public RaiderDetailedViewModel(Raider raider)
            : base(raider)
        {
        }

        /// <summary>
        /// Comma-separated names of every character except the main; a raider with a single
        /// character shows "None".
        /// </summary>
        public string AltList
        {
            get
            {
                var altList = "";
                if (_raider.Characters.Count > 1)
                {
                    // Each alt name is followed by ", ", so for alts A and B the text is "A, B, "
                    // before the trailing two characters are cut off.
                    _raider.Characters.Where(c => c.Name != _raider.MainName).ForEach(a => { altList += a.Name + ", "; });
                    // Pop off the last comma and space.
                    altList = altList.Substring(0, altList.Length - 2);
                }
                else
                {
                    altList = "None";
                }
                return altList;
            }
        }

        public DateTime LastRaidDate
        {
            get
            {
                // The sentinel check also fires when the raider has no raids at all, because
                // LastOrDefault then yields DateTime.MinValue and the search runs again on every
                // read.
                if (_lastRaidDate == DateTime.MinValue)
                {
                    _lastRaidDate = FindLastRaidDate();
                }

                return _lastRaidDate;
            }
            set
            {
                // Setting the value replaces the cached date directly; ResetLastRaidDate is what
                // forces the next read to search again.
                _lastRaidDate = value;
                OnPropertyChanged("LastRaidDate");
            }
        }
        private DateTime FindLastRaidDate()
        {
            // Takes the date of the last matching raid in the order RaidHistory.Raids is stored,
            // matching on the raider's identity rather than on character names.
            return
                RaidHistory.Raids.Where(raid => raid.RaiderIdentities.Contains(_raider.Identity)).Select(
                    raid => raid.Date).LastOrDefault();
        }

        private void ResetLastRaidDate()
        {
            // Clears the cache without raising PropertyChanged; callers raise it themselves
            // afterwards.
            _lastRaidDate = DateTime.MinValue;
        }


        /// <summary>
        /// Cache for RecentRaids; null means it must be rebuilt on the next read.
        /// </summary>
        private List<RaiderRaidSummary> _recentRaids;

        public IEnumerable<RaiderRaidSummary> RecentRaids
        {
            get
            {
                // Built once and then reused until ResetRecentRaids clears it.
                if (_recentRaids == null)
                {
                    _recentRaids = new List<RaiderRaidSummary>();

                    int lastRaidWeek = RaidHistory.LatestRaidWeek;
                    // Keeps raids from the latest week back through ShortPeriodLength weeks,
                    // newest first: with latest week 20 and a length of 4, weeks 16 to 20 qualify;
                    // only raids attended by any character of the main name remain.
                    IEnumerable<Raid> raids = RaidHistory.Raids
                                                         .OrderByDescending(r => r.Date)
                                                         .Where(r => r.WeekNumber >= lastRaidWeek - Options.ShortPeriodLength)
                                                         .Where(r => r.RaiderAttendedAnyChar(_raider.MainName));
                    raids.ForEach(r => _recentRaids.Add(CreateRaidSummary(r)));
                }

                return _recentRaids;
            }
        }

        private RaiderRaidSummary CreateRaidSummary(Raid r)
        {
            // Loot is matched to this raider by Winner identity, whichever character picked it up.
            IEnumerable<LootItem> myLoot = r.Loot.Where(l => l.Winner == _raider.Identity).Select(l => l.Item);

            var raid = new RaiderRaidSummary
                           {
                               Date = r.Date,
                               Optional = r.Optional,
                               Location = r.Zone,
                               LootWon = new ObservableCollection<LootDropSummary>(),
                           };

            // Each won item carries both its computed value and the breakdown text from
            // LootValueCalculator for the same raider.
            myLoot.ForEach(loot => raid.LootWon.Add(new LootDropSummary
                                                        {
                                                            Item = loot,
                                                            Breakdown = LootValueCalculator.ValueCalculationDetails(loot, _raider),
                                                            Value = LootValueCalculator.LootValue(loot, _raider)
                                                        }));

            return raid;
        }

        /// <summary>
        /// Drops the cache and notifies, so a bound view reads RecentRaids again and the list is
        /// rebuilt.
        /// </summary>
        private void ResetRecentRaids()
        {
            _recentRaids = null;
            OnPropertyChanged("RecentRaids");
        }

        /// <summary>
        /// Attendance, LootCount, LootRate, LootPriority and RelativeLootPriority each pick the
        /// raider's figure for Options.DefaultPeriod, read on every get.
        /// </summary>
        public double Attendance
        {
            get
            {
                switch (Options.DefaultPeriod)
                {
                    case Period.Short:
                        return _raider.ShortPeriodAttendance;
                    case Period.Long:
                        return _raider.LongPeriodAttendance;
                    case Period.Lifetime:
                        return _raider.LifetimeAttendance;
                    default:
                        // An unrecognised period throws here, whereas LootCount and LootRate fall
                        // back to lifetime figures.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int LootCount
        {
            get
            {
                switch (Options.DefaultPeriod)
                {
                    case Period.Short:
                        return _raider.ShortPeriodLootCount;
                    case Period.Long:
                        return _raider.LongPeriodLootCount;
                    case Period.Lifetime:
                        return _raider.LifetimeLootCount;
                    default:
                        return _raider.LifetimeLootCount;
                }
            }
        }

        public double LootRate
        {
            get
            {
                switch (Options.DefaultPeriod)
                {
                    case Period.Short:
                        return _raider.ShortPeriodLootRate;
                    case Period.Long:
                        return _raider.LongPeriodLootRate;
                    case Period.Lifetime:
                        return _raider.LifetimeLootRate;
                    default:
                        return _raider.LifetimeLootRate;
                }
            }
        }


        public double? LootPriority
        {
            get
            {
                switch (Options.DefaultPeriod)
                {
                    case Period.Short:
                        return _raider.ShortPeriodLootPriority;
                    case Period.Long:
                        return _raider.LongPeriodLootPriority;
                    case Period.Lifetime:
                        return _raider.LifetimeLootPriority;
                    default:
                        return _raider.LifetimeLootRate;
                }
            }
        }

        public double? RelativeLootPriority
        {
            get
            {
                switch (Options.DefaultPeriod)
                {
                    case Period.Short:
                        return _raider.ShortPeriodRelativeLootPriority;
                    case Period.Long:
                        return _raider.LongPeriodRelativeLootPriority;
                    case Period.Lifetime:
                        return _raider.LifetimeRelativeLootPriority;
                    default:
                        return _raider.LifetimeLootRate;
                }
            }
        }

        /// <summary>
        /// The period-specific properties below pass straight through to the model; setters raise
        /// their own name, and the three attendance setters also raise Attendance because it may be
        /// showing that same value.
        /// </summary>
        public double ShortPeriodAttendance
        {
            get { return _raider.ShortPeriodAttendance; }
            set
            {
                _raider.ShortPeriodAttendance = value;
                OnPropertyChanged("ShortPeriodAttendance");
                OnPropertyChanged("Attendance");
            }
        }
        public double ShortPeriodAllAttendance
        {
            get { return _raider.ShortPeriodAllAttendance; }
            set
            {
                _raider.ShortPeriodAllAttendance = value;
                OnPropertyChanged("ShortPeriodAllAttendance");
            }
        }
        public double LongPeriodAttendance
        {
            get { return _raider.LongPeriodAttendance; }
            set
            {
                _raider.LongPeriodAttendance = value;
                OnPropertyChanged("LongPeriodAttendance");
                OnPropertyChanged("Attendance");
            }
        }
        public double LongPeriodAllAttendance
        {
            get { return _raider.LongPeriodAllAttendance; }
            set
            {
                _raider.LongPeriodAllAttendance = value;
                OnPropertyChanged("LongPeriodAllAttendance");
            }
        }
        public double LifetimeAttendance
        {
            get { return _raider.LifetimeAttendance; }
            set
            {
                _raider.LifetimeAttendance = value;
                OnPropertyChanged("LifetimeAttendance");
                OnPropertyChanged("Attendance");
            }
        }
        public double LifetimeAllAttendance
        {
            get { return _raider.LifetimeAllAttendance; }
            set
            {
                _raider.LifetimeAllAttendance = value;
                OnPropertyChanged("LifetimeAllAttendance");
            }
        }
        public int ShortPeriodLootCount
        {
            get { return _raider.ShortPeriodLootCount; }
            set
            {
                _raider.ShortPeriodLootCount = value;
                OnPropertyChanged("ShortPeriodLootCount");
            }
        }
        public double ShortPeriodLootValue
        {
            get { return _raider.ShortPeriodLootValue; }
            set
            {
                _raider.ShortPeriodLootValue = value;
                OnPropertyChanged("ShortPeriodLootValue");
            }
        }
        public double ShortPeriodLootRate
        {
            get { return _raider.ShortPeriodLootRate; }
            set
            {
                _raider.ShortPeriodLootRate = value;
                OnPropertyChanged("ShortPeriodLootRate");
            }
        }
        public double ShortPeriodWeightedLootRate
        {
            get { return _raider.ShortPeriodWeightedLootRate; }
            set
            {
                _raider.ShortPeriodWeightedLootRate = value;
                OnPropertyChanged("ShortPeriodWeightedLootRate");
            }
        }
        /// <summary>
        /// The relative priority is read-only and depends on this value, so both names are raised.
        /// </summary>
        public double? ShortPeriodLootPriority
        {
            get { return _raider.ShortPeriodLootPriority; }
            set
            {
                _raider.ShortPeriodLootPriority = value;
                OnPropertyChanged("ShortPeriodLootPriority");
                OnPropertyChanged("ShortPeriodRelativeLootPriority");
            }
        }
        /// <summary>
        /// Read-only; bindings learn of its changes through the ShortPeriodLootPriority setter or
        /// through a full refresh.
        /// </summary>
        public double? ShortPeriodRelativeLootPriority
        {
            get { return _raider.ShortPeriodRelativeLootPriority; }
        }
        public int LongPeriodLootCount
        {
            get { return _raider.LongPeriodLootCount; }
            set
            {
                _raider.LongPeriodLootCount = value;
                OnPropertyChanged("LongPeriodLootCount");
            }
        }
        public double LongPeriodLootValue
        {
            get { return _raider.LongPeriodLootValue; }
            set
            {
                _raider.LongPeriodLootValue = value;
                OnPropertyChanged("LongPeriodLootValue");
            }
        }
        public double LongPeriodWeightedLootRate
        {
            get { return _raider.LongPeriodWeightedLootRate; }
            set
            {
                _raider.LongPeriodWeightedLootRate = value;
                OnPropertyChanged("LongPeriodWeightedLootRate");
            }
        }
        public double LongPeriodLootRate
        {
            get { return _raider.LongPeriodLootRate; }
            set
            {
                _raider.LongPeriodLootRate = value;
                OnPropertyChanged("LongPeriodLootRate");
            }
        }
        public double? LongPeriodLootPriority
        {
            get { return _raider.LongPeriodLootPriority; }
            set
            {
                _raider.LongPeriodLootPriority = value;
                OnPropertyChanged("LongPeriodLootPriority");
            }
        }
        public double? LongPeriodRelativeLootPriority
        {
            get { return _raider.LongPeriodRelativeLootPriority; }
        }
        public int LifetimeLootCount
        {
            get { return _raider.LifetimeLootCount; }
            set
            {
                _raider.LifetimeLootCount = value;
                OnPropertyChanged("LifetimeLootCount");
            }
        }
        public double LifetimeLootValue
        {
            get { return _raider.LifetimeLootValue; }
            set
            {
                _raider.LifetimeLootValue = value;
                OnPropertyChanged("LifetimeLootValue");
            }
        }
        public double LifetimeWeightedLootRate
        {
            get { return _raider.LifetimeWeightedLootRate; }
            set
            {
                _raider.LifetimeWeightedLootRate = value;
                OnPropertyChanged("LifetimeWeightedLootRate");
            }
        }
        public double LifetimeLootRate
        {
            get { return _raider.LifetimeLootRate; }
            set
            {
                _raider.LifetimeLootRate = value;
                OnPropertyChanged("LifetimeLootRate");
            }
        }
        public double? LifetimeLootPriority
        {
            get { return _raider.LifetimeLootPriority; }
            set
            {
                _raider.LifetimeLootPriority = value;
                OnPropertyChanged("LifetimeLootPriority");
            }
        }
        public double? LifetimeRelativeLootPriority
        {
            get { return _raider.LifetimeRelativeLootPriority; }
        }
        /// <summary>
        /// Read-only pass-through; it is refreshed only by the full-refresh notifications raised
        /// elsewhere in this class.
        /// </summary>
        public AttendanceLevel AttendanceLevel
        {
            get { return _raider.AttendanceLevel; }
        }
        public double AverageILevel
        {
            get { return _raider.AverageILevel; }
            set
            {
                _raider.AverageILevel = value;
                OnPropertyChanged("AverageILevel");
            }
        }
        public double GearScore
        {
            get { return _raider.GearScore; }
            set
            {
                _raider.GearScore = value;
                OnPropertyChanged("GearScore");
            }
        }

        public int ProgressionItemsCount
        {
            get { return _raider.ProgressionItemsCount; }
            set
            {
                _raider.ProgressionItemsCount = value;
                OnPropertyChanged("ProgressionItemsCount");
            }
        }

        public int LowLevelItemsCount
        {
            get { return _raider.LowLevelItemsCount; }
            set
            {
                _raider.LowLevelItemsCount = value;
                OnPropertyChanged("LowLevelItemsCount");
            }
        }


        /// <summary>
        /// Lists every raid since the raider's join date, newest first, marking whether the raider
        /// attended; raids before Joined are left out entirely.
        /// </summary>
        public IEnumerable<RaiderRaidHistoryLine> RaidingHistory
        {
            get
            {
                // Built once and reused until ResetRaidingHistory clears it.
                if (_raidingHistory == null)
                {
                    _raidingHistory = new List<RaiderRaidHistoryLine>();
                    int currentWeek = RaidHistory.LatestRaidWeek;
                    int firstRaidWeek = Math.Max(1, currentWeek - Options.LongPeriodLength);

                    IEnumerable<Raid> raids = RaidHistory.Raids
                                                         .Where(r => r.Date >= _raider.Joined)
                                                         .OrderByDescending(r => r.Date);

                    raids.ForEach(r =>
                                      {
                                          // A raid counts as attended when any character of the
                                          // main name was there or when the raider's identity was
                                          // added as an extra attendee.
                                          var line = new RaiderRaidHistoryLine
                                                         {
                                                             Date = r.Date,
                                                             Optional = r.IsOptional,
                                                             Attended = r.RaiderAttendedAnyChar(_raider.MainName) || r.IsExtraAttendee(_raider.Identity),
                                                             Location = r.Zone,
                                                             LootWon = null
                                                         };
                                          // Lines for missed raids keep LootWon null, so a view
                                          // can tell "not there" from "there but won nothing".
                                          if (line.Attended)
                                          {
                                              // This is a deferred LINQ query, so it reads the
                                              // raid's Loot each time it is enumerated rather than
                                              // taking a copy now.
                                              line.LootWon = r.Loot.Where(l => l.Winner == _raider.Identity)
                                                              .Select(l => l.Item);
                                          }

                                          _raidingHistory.Add(line);
                                      });
                }

                return _raidingHistory;
            }
        }

        /// <summary>
        /// Drops the cache and notifies so the list is rebuilt on the next read.
        /// </summary>
        private void ResetRaidingHistory()
        {
            _raidingHistory = null;
            OnPropertyChanged("RaidingHistory");
        }

        /// <summary>
        /// Exposes the configured item-level base straight from the options for binding.
        /// </summary>
        public int iLevelBase
        {
            get { return Options.iLevelBase; }
        }

        #region Raider Gear

        private ICommand _downloadArmouryDataCommand;
        /// <summary>
        /// Created on first access and then reused, so bindings always see the same command
        /// instance.
        /// </summary>
        public ICommand DownloadArmouryDataCommand
        {
            get
            {
                if (_downloadArmouryDataCommand == null)
                {
                    _downloadArmouryDataCommand = new DelegateCommand(DownloadArmouryData);
                }
                return _downloadArmouryDataCommand;
            }
        }
        /// <summary>
        /// Queues the main character by region, realm and name, then starts the service; results
        /// come back later through the Guild.CharacterDownloaded and LootTable.ItemDownloaded
        /// events handled below.
        /// </summary>
        private void DownloadArmouryData()
        {
            ArmouryService.EnqueueGetCharacter(Options.Region, Options.Realm, Name);
            ArmouryService.RunArmouryServiceAsync();
        }

        private ICommand _selectItemCommand;
        /// <summary>
        /// Passes the chosen LootItem to SelectItem, the path for a slot's first or only position.
        /// </summary>
        public ICommand SelectItemCommand
        {
            get
            {
                if (_selectItemCommand == null)
                {
                    _selectItemCommand = new DelegateCommand<LootItem>(SelectItem);
                }
                return _selectItemCommand;
            }
        }

        private ICommand _selectItemBottomSlotCommand;
        /// <summary>
        /// Passes the chosen LootItem to SelectItemBottomSlot, used for the second ring or trinket
        /// position.
        /// </summary>
        public ICommand SelectItemBottomSlotCommand
        {
            get
            {
                if (_selectItemBottomSlotCommand == null)
                {
                    _selectItemBottomSlotCommand = new DelegateCommand<LootItem>(SelectItemBottomSlot);
                }
                return _selectItemBottomSlotCommand;
            }
        }

        /// <summary>
        /// Works out which equipped item the new one displaces, then hands both to
        /// SelectItemInSlot.
        /// </summary>
        public void SelectItem(LootItem newItem)
        {
            // ID -1 marks the "No other items available" placeholder made by MakeDummyItemList, so
            // choosing it changes nothing.
            if (newItem.ID == -1) return;

            LootSlot slot = newItem.Slot;
            LootItem oldItem = GetEquippedItem(slot);

            // Any one-hand, off-hand or two-hand choice displaces an item held in the MainHand
            // slot when there is one, because that weapon's position is shared.
            if (slot == LootSlot.OffHand || slot == LootSlot.TwoHand || slot == LootSlot.OneHand)
            {
                var mainHandOwner = GetEquippedItem(LootSlot.MainHand);
                if (mainHandOwner != null)
                {
                    oldItem = mainHandOwner;
                }
            }

            // A main-hand choice with nothing in the MainHand slot displaces the equipped
            // one-hander first, else the two-hander.
            if (slot == LootSlot.MainHand && oldItem == null)
            {
                oldItem = GetEquippedItem(LootSlot.OneHand);
                if (oldItem == null) oldItem = GetEquippedItem(LootSlot.TwoHand);
            }

            SelectItemInSlot(slot, newItem, oldItem);
        }

        /// <summary>
        /// Displaces the second equipped item of the slot, which is null when only one is equipped,
        /// so SelectItemInSlot then falls back to Model.AutoEquip.
        /// </summary>
        public void SelectItemBottomSlot(LootItem newItem)
        {
            if (newItem.ID == -1) return;

            SelectItemInSlot(newItem.Slot, newItem, GetEquippedItem(newItem.Slot, false));
        }

        /// <summary>
        /// With no item given, SelectItemInSlot lets the model pick the best item for the slot.
        /// </summary>
        public void SelectItem(LootSlot slot)
        {
            SelectItemInSlot(slot, null, null);
        }

        /// <summary>
        /// Decides between delegating to Model.AutoEquip and swapping Equipped flags by hand, then
        /// raises notifications for what changed.
        /// </summary>
        private void SelectItemInSlot(LootSlot slot, LootItem newItem, LootItem oldItem)
        {
            if (newItem != null)
            {
                // With nothing to displace, or when the new item is itself a main-hand weapon, the
                // model chooses the placement.
                if (oldItem == null || newItem.Slot == LootSlot.MainHand)
                {
                    Model.AutoEquip(newItem);
                }
                else
                {
                    // Replacing a MainHand-slot weapon with anything but an off-hand item first
                    // fills the off-hand position: the best off-hand item, or failing that the
                    // best two-hander.
                    if (oldItem.Slot == LootSlot.MainHand)
                    {
                        if (newItem.Slot != LootSlot.OffHand)
                        {
                            AutoSelectItem(LootSlot.OffHand);
                            if (GetEquippedItem(LootSlot.OffHand) == null)
                            {
                                AutoSelectItem(LootSlot.TwoHand);
                            }
                        }
                    }

                    // First throws when no gear entry has the ID, so both items must come from the
                    // model's own gear list.
                    Model.GearItems.Where(g => g.ID == newItem.ID).First().Equipped = true;
                    Model.GearItems.Where(g => g.ID == oldItem.ID).First().Equipped = false;
                }
                // An empty property name tells WPF bindings that every property may have changed.
                OnPropertyChanged("");
            }
            else
            {
                Model.AutoEquip(slot);
                RaisePropertyChangedFromSlot(slot);
            }
        }

        /// <summary>
        /// Equips the highest item-level owned item in the slot that is not marked offspec; with
        /// items at 200, 213 and 213 it takes the first 213 found, and with none it does nothing.
        /// </summary>
        private void AutoSelectItem(LootSlot slot)
        {
            IEnumerable<GearViewModel> equippable = OwnedGear.Where(g => g.Loot.Slot == slot && !g.Offspec);
            if (equippable.Count() == 0) return;

            int maxLevel = equippable.Max(g => g.Loot.iLevel);

            var bestMatch = OwnedGear.Where(g => g.Loot.Slot == slot && !g.Offspec && g.Loot.iLevel == maxLevel)
                .FirstOrDefault();
            if (bestMatch != null)
            {
                // Only sets this item's flag; anything already equipped in the slot keeps its
                // flag.
                bestMatch.Gear.Equipped = true;
                RaisePropertyChangedFromSlot(slot);
            }
        }

        /// <summary>
        /// Builds property names from the enum text, so Head becomes "HeadItem" and Finger raises
        /// both "Finger1Item" and "Finger2Item"; the properties here must keep those names.
        /// </summary>
        private void RaisePropertyChangedFromSlot(LootSlot slot)
        {
            if (slot == LootSlot.Finger || slot == LootSlot.Trinket)
            {
                OnPropertyChanged(slot + "1Item");
                OnPropertyChanged(slot + "2Item");
            }
            else
            {
                OnPropertyChanged(slot + "Item");
            }
        }


        /// <summary>
        /// Cache for OwnedGear; each entry's PropertyChanged is hooked to GearPropertyChanged while
        /// it stays cached.
        /// </summary>
        private List<GearViewModel> _ownedGear;
        public IEnumerable<GearViewModel> OwnedGear
        {
            get
            {
                if (_ownedGear == null)
                {
                    // Pairs each owned LootItem with the gear entry of the same ID; loot without a
                    // gear entry is left out.
                    _ownedGear = Model.OwnedLoot
                       .Join(Model.GearItems, l => l.ID, g => g.ID,
                             (l, g) => new GearViewModel { Gear = g, Loot = l })
                       .ToList();
                    _ownedGear.ForEach(g => g.PropertyChanged += GearPropertyChanged);
                }
                return _ownedGear;
            }
        }

        /// <summary>
        /// Unhooks the old entries before dropping them, so discarded view models no longer call
        /// back into this one.
        /// </summary>
        private void ResetOwnedGear()
        {
            if (_ownedGear != null)
            {
                _ownedGear.ForEach(g => g.PropertyChanged -= GearPropertyChanged);
            }
            _ownedGear = null;
            OnPropertyChanged("");
        }

        /// <summary>
        /// Recomputed on each read from OwnedGear, lowest item level first.
        /// </summary>
        public IEnumerable<GearViewModel> UnequippedGear
        {
            get
            {
                return OwnedGear.Where(g => !g.Gear.Equipped).OrderBy(g => g.Loot.iLevel);
            }
        }

        /// <summary>
        /// Reacts to edits made on a single gear row: an offspec change only refreshes, while an
        /// equip change lets the model re-pick that slot before refreshing.
        /// </summary>
        private void GearPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var source = sender as GearViewModel;

            if (e.PropertyName == "Offspec")
            {
                OnPropertyChanged("");
            }
            else if (e.PropertyName == "Equipped")
            {
                // Runs SelectItem with the slot alone, which calls Model.AutoEquip for that slot.
                SelectItem(source.Loot.Slot);
                OnPropertyChanged("");
            }
        }

        /// <summary>
        /// Top3Gear and Bottom3Gear sort equipped loot by item level and take up to three items
        /// each.
        /// </summary>
        public IEnumerable<LootItem> Top3Gear
        {
            get
            {
                return Model.EquippedLoot.OrderByDescending(g => g.iLevel).Take(3);
            }
        }
        public IEnumerable<LootItem> Bottom3Gear
        {
            get
            {
                return Model.EquippedLoot.OrderBy(g => g.iLevel).Take(3);
            }
        }

        /// <summary>
        /// Each slot exposes three lists: the equipped item, every owned item in that slot, and the
        /// unequipped non-offspec choices, which show a placeholder when empty.
        /// </summary>
        public LootItem HeadItem
        {
            get { return GetEquippedItem(LootSlot.Head); }
        }

        public IEnumerable<LootItem> HeadItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Head); }
        }

        public IEnumerable<LootItem> UnequippedHeadItems
        {
            get { return GetSlotChoices(LootSlot.Head); }
        }



        public LootItem NeckItem
        {
            get { return GetEquippedItem(LootSlot.Neck); }
        }

        public IEnumerable<LootItem> NeckItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Neck); }
        }

        public IEnumerable<LootItem> UnequippedNeckItems
        {
            get { return GetSlotChoices(LootSlot.Neck); }
        }



        public LootItem ShoulderItem
        {
            get { return GetEquippedItem(LootSlot.Shoulder); }
        }

        public IEnumerable<LootItem> ShoulderItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Shoulder); }
        }

        public IEnumerable<LootItem> UnequippedShoulderItems
        {
            get { return GetSlotChoices(LootSlot.Shoulder); }
        }

        public LootItem BackItem
        {
            get { return GetEquippedItem(LootSlot.Back); }
        }

        public IEnumerable<LootItem> BackItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Back); }
        }

        public IEnumerable<LootItem> UnequippedBackItems
        {
            get { return GetSlotChoices(LootSlot.Back); }
        }



        public LootItem ChestItem
        {
            get { return GetEquippedItem(LootSlot.Chest); }
        }

        public IEnumerable<LootItem> ChestItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Chest); }
        }

        public IEnumerable<LootItem> UnequippedChestItems
        {
            get { return GetSlotChoices(LootSlot.Chest); }
        }



        public LootItem WristItem
        {
            get { return GetEquippedItem(LootSlot.Wrist); }
        }

        public IEnumerable<LootItem> WristItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Wrist); }
        }

        public IEnumerable<LootItem> UnequippedWristItems
        {
            get { return GetSlotChoices(LootSlot.Wrist); }
        }



        public LootItem HandsItem
        {
            get { return GetEquippedItem(LootSlot.Hands); }
        }

        public IEnumerable<LootItem> HandsItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Hands); }
        }

        public IEnumerable<LootItem> UnequippedHandsItems
        {
            get { return GetSlotChoices(LootSlot.Hands); }
        }



        public LootItem WaistItem
        {
            get { return GetEquippedItem(LootSlot.Waist); }
        }

        public IEnumerable<LootItem> WaistItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Waist); }
        }

        public IEnumerable<LootItem> UnequippedWaistItems
        {
            get { return GetSlotChoices(LootSlot.Waist); }
        }



        public LootItem LegsItem
        {
            get { return GetEquippedItem(LootSlot.Legs); }
        }

        public IEnumerable<LootItem> LegsItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Legs); }
        }

        public IEnumerable<LootItem> UnequippedLegsItems
        {
            get { return GetSlotChoices(LootSlot.Legs); }
        }



        public LootItem FeetItem
        {
            get { return GetEquippedItem(LootSlot.Feet); }
        }

        public IEnumerable<LootItem> FeetItems
        {
            get { return GetOwnedItemsInSlot(LootSlot.Feet); }
        }

        public IEnumerable<LootItem> UnequippedFeetItems
        {
            get { return GetSlotChoices(LootSlot.Feet); }
        }



        /// <summary>
        /// The two ring positions are the first and last equipped rings in query order; Finger2Item
        /// is null with fewer than two rings equipped.
        /// </summary>
        public LootItem Finger1Item
        {
            get { return GetEquippedItem(LootSlot.Finger, true); }
        }

        /// <summary>
        /// Both ring positions offer the same owned and unequipped lists.
        /// </summary>
        public IEnumerable<LootItem> Finger1Items
        {
            get { return GetOwnedItemsInSlot(LootSlot.Finger); }
        }

        public LootItem Finger2Item
        {
            get { return GetEquippedItem(LootSlot.Finger, false); }
        }

        public IEnumerable<LootItem> Finger2Items
        {
            get { return GetOwnedItemsInSlot(LootSlot.Finger); }
        }

        public IEnumerable<LootItem> UnequippedFingerItems
        {
            get { return GetSlotChoices(LootSlot.Finger); }
        }

        /// <summary>
        /// Trinkets follow the same first and second rule as rings.
        /// </summary>
        public LootItem Trinket1Item
        {
            get { return GetEquippedItem(LootSlot.Trinket, true); }
        }

        public IEnumerable<LootItem> Trinket1Items
        {
            get { return GetOwnedItemsInSlot(LootSlot.Trinket); }
        }

        public LootItem Trinket2Item
        {
            get { return GetEquippedItem(LootSlot.Trinket, false); }
        }

        public IEnumerable<LootItem> Trinket2Items
        {
            get { return GetOwnedItemsInSlot(LootSlot.Trinket); }
        }

        public IEnumerable<LootItem> UnequippedTrinketItems
        {
            get { return GetSlotChoices(LootSlot.Trinket); }
        }

        /// <summary>
        /// The main-hand, off-hand and ranged positions each span several slots, so they use their
        /// own helpers, and their "all items" and "unequipped" lists are the same.
        /// </summary>
        public LootItem MainHandItem
        {
            get { return GetEquippedMainHandItem(); }
        }

        public IEnumerable<LootItem> MainHandItems
        {
            get { return GetMainHandWeaponChoices(); }
        }

        public IEnumerable<LootItem> UnequippedMainHandItems
        {
            get { return GetMainHandWeaponChoices(); }
        }

        public LootItem OffHandItem
        {
            get { return GetEquippedOffHandItem(); }
        }

        public IEnumerable<LootItem> OffHandItems
        {
            get { return GetOffHandWeaponChoices(); }
        }

        public IEnumerable<LootItem> UnequippedOffHandItems
        {
            get { return GetOffHandWeaponChoices(); }
        }

        public LootItem RangedItem
        {
            get { return GetEquippedRangedItem(); }
        }

        public IEnumerable<LootItem> RangedItems
        {
            get { return GetRangedWeaponChoices(); }
        }

        public IEnumerable<LootItem> UnequippedRangedItems
        {
            get { return GetRangedWeaponChoices(); }
        }

        /// <summary>
        /// Returns the unequipped main-hand candidates, or the placeholder list when there are
        /// none.
        /// </summary>
        private IEnumerable<LootItem> GetMainHandWeaponChoices()
        {
            IEnumerable<LootItem> ret = GetUnequippedMainHandWeapons();
            ret = CheckForNoItems(ret);
            return ret;
        }

        private IEnumerable<LootItem> GetUnequippedMainHandWeapons()
        {
            // Union joins one-hand, two-hand and main-hand weapons and drops any item that appears
            // twice.
            return GetUnequippedThisSlot(LootSlot.OneHand)
                .Union(GetUnequippedThisSlot(LootSlot.TwoHand))
                .Union(GetUnequippedThisSlot(LootSlot.MainHand));
        }

        /// <summary>
        /// Looks in the MainHand slot first, then one-hand, then two-hand, keeping the first found.
        /// </summary>
        private LootItem GetEquippedMainHandItem()
        {
            LootItem mainHand = GetEquippedItem(LootSlot.MainHand);

            if (mainHand != null)
            {
                return mainHand;
            }
            else
            {
                mainHand = GetEquippedItem(LootSlot.OneHand);
                if (mainHand == null)
                {
                    mainHand = GetEquippedItem(LootSlot.TwoHand);
                }
                return mainHand;
            }
        }

        /// <summary>
        /// Returns the unequipped off-hand candidates, or the placeholder list when there are none.
        /// </summary>
        private IEnumerable<LootItem> GetOffHandWeaponChoices()
        {
            IEnumerable<LootItem> ret = GetUnequippedOffHandWeapons();
            ret = CheckForNoItems(ret);
            return ret;
        }

        private IEnumerable<LootItem> GetUnequippedOffHandWeapons()
        {
            // Two-handers are offered here as well as in the main-hand list.
            return GetUnequippedThisSlot(LootSlot.OffHand).Union(GetUnequippedThisSlot(LootSlot.TwoHand));
        }

        /// <summary>
        /// The off-hand position shows nothing while a MainHand-slot weapon is equipped; otherwise
        /// it shows the off-hand item, or the second equipped two-hander.
        /// </summary>
        private LootItem GetEquippedOffHandItem()
        {
            var mainHand = GetEquippedItem(LootSlot.MainHand);

            if (mainHand != null)
            {
                return null;
            }
            else
            {
                var offHand = GetEquippedItem(LootSlot.OffHand);
                if (offHand == null)
                {
                    // Passing false means a single equipped two-hander appears only in the
                    // main-hand position, not in both.
                    offHand = GetEquippedItem(LootSlot.TwoHand, false);
                }
                return offHand;
            }
        }

        /// <summary>
        /// Returns the unequipped ranged candidates, or the placeholder list when there are none.
        /// </summary>
        private IEnumerable<LootItem> GetRangedWeaponChoices()
        {
            IEnumerable<LootItem> ret = GetUnequippedRangedWeapons();
            ret = CheckForNoItems(ret);
            return ret;
        }

        private IEnumerable<LootItem> GetUnequippedRangedWeapons()
        {
            // Thrown, relic and ranged items share one ranged position.
            return GetUnequippedThisSlot(LootSlot.Thrown)
                .Union(GetUnequippedThisSlot(LootSlot.Relic))
                .Union(GetUnequippedThisSlot(LootSlot.Ranged));
        }

        private LootItem GetEquippedRangedItem()
        {
            // Checks thrown, then relic, then ranged, keeping the first equipped item found.
            var ranged = GetEquippedItem(LootSlot.Thrown);
            if (ranged == null)
            {
                ranged = GetEquippedItem(LootSlot.Relic);
            }
            if (ranged == null)
            {
                ranged = GetEquippedItem(LootSlot.Ranged);
            }
            return ranged;
        }

        /// <summary>
        /// Includes equipped and offspec items, unlike GetSlotChoices.
        /// </summary>
        private IEnumerable<LootItem> GetOwnedItemsInSlot(LootSlot slot)
        {
            return Model.OwnedLoot.Where(l => l.Slot == slot);
        }

        /// <summary>
        /// Unequipped, non-offspec items for one slot, swapped for the placeholder list when there
        /// are none.
        /// </summary>
        private IEnumerable<LootItem> GetSlotChoices(LootSlot slot)
        {
            IEnumerable<LootItem> ret = GetUnequippedThisSlot(slot);
            ret = CheckForNoItems(ret);
            return ret;
        }

        /// <summary>
        /// Count enumerates the query once here, and it is enumerated again by whoever reads the
        /// result.
        /// </summary>
        private IEnumerable<LootItem> CheckForNoItems(IEnumerable<LootItem> unequippedThisSlot)
        {
            if (unequippedThisSlot.Count() == 0)
            {
                return MakeDummyItemList();
            }
            return unequippedThisSlot;
        }

        /// <summary>
        /// A new one-item list on every call; its ID of -1 is what SelectItem and
        /// SelectItemBottomSlot check to ignore it.
        /// </summary>
        private IEnumerable<LootItem> MakeDummyItemList()
        {
            var ret = new List<LootItem>() { new LootItem() { ID = -1, Name = "No other items available" } };
            return ret;
        }

        /// <summary>
        /// Joins owned loot to gear entries by ID so the Equipped and Offspec flags, which live on
        /// the gear entries, can filter the loot.
        /// </summary>
        private IEnumerable<LootItem> GetUnequippedThisSlot(LootSlot slot)
        {
            return Model.OwnedLoot.Join(Model.GearItems, l => l.ID, g => g.ID, (l, g) => new { l, g })
                .Where(a => a.l.Slot == slot && !a.g.Equipped && !a.g.Offspec)
                .Select(a => a.l);
        }

        /// <summary>
        /// Defaults to the first equipped item of the slot.
        /// </summary>
        private LootItem GetEquippedItem(LootSlot slot)
        {
            return GetEquippedItem(slot, true);
        }

        /// <summary>
        /// Returns the first or last equipped item of a slot: with rings A then B equipped, true
        /// gives A and false gives B; with one ring, false gives null.
        /// </summary>
        private LootItem GetEquippedItem(LootSlot slot, bool firstItem)
        {
            var items = Model.OwnedLoot.Join(Model.GearItems, l => l.ID, g => g.ID, (l, g) => new { l, g })
                .Where(a => a.l.Slot == slot && a.g.Equipped)
                .Select(a => a.l);
            var count = items.Count();
            if (count > 0)
            {
                var item = items.First();
                if (!firstItem)
                {
                    if (count == 1)
                        return null;
                    else
                        item = items.Last();
                }

                // The result is looked up in LootTable by ID rather than returned from the owned
                // list.
                return LootTable[item.ID];
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Hooks every shared service plus each raid already in the history; RaidAdded and
        /// RaidRemoved keep the per-raid hooks in step as raids come and go.
        /// </summary>
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            RaidHistory.RaidAdded += RaidAdded;
            RaidHistory.RaidRemoved += RaidRemoved;

            RaidHistory.Raids.ForEach(r => r.AttendanceChanged += AttendanceChanged);

            Guild.CharacterDownloaded += GuildCharacterDownloaded;

            LootTable.ItemDownloaded += LootTableItemDownloaded;

            Calculator.Processed += OnDataProcessed;
        }

        /// <summary>
        /// Removes the handlers in reverse order and also unhooks cached gear rows, so nothing held
        /// by the shared services points back at this instance.
        /// </summary>
        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();

            Calculator.Processed -= OnDataProcessed;

            LootTable.ItemDownloaded -= LootTableItemDownloaded;

            Guild.CharacterDownloaded -= GuildCharacterDownloaded;

            RaidHistory.Raids.ForEach(r => r.AttendanceChanged -= AttendanceChanged);

            RaidHistory.RaidRemoved -= RaidRemoved;
            RaidHistory.RaidAdded -= RaidAdded;

            if (_ownedGear != null)
            {
                _ownedGear.ForEach(g => g.PropertyChanged -= GearPropertyChanged);
            }
        }

        /// <summary>
        /// The removed raid's handler is detached first, then all three raid caches are dropped and
        /// every binding refreshed.
        /// </summary>
        private void RaidRemoved(object sender, RaidsHistoryChangedEventArgs e)
        {
            e.Raid.AttendanceChanged -= AttendanceChanged;
            ResetRaidingHistory();
            ResetRecentRaids();
            ResetLastRaidDate();
            OnPropertyChanged("");
        }

        /// <summary>
        /// Hooks the new raid so later attendance edits on it reach this view model, then drops the
        /// raid caches and refreshes.
        /// </summary>
        private void RaidAdded(object sender, RaidsHistoryChangedEventArgs e)
        {
            e.Raid.AttendanceChanged += AttendanceChanged;
            ResetRaidingHistory();
            ResetRecentRaids();
            ResetLastRaidDate();
            OnPropertyChanged("");
        }

        /// <summary>
        /// The calculation pass may change any statistic, so every property is refreshed.
        /// </summary>
        private void OnDataProcessed()
        {
            OnPropertyChanged("");
        }

        /// <summary>
        /// Only a download of this raider's main character rebuilds the gear list.
        /// </summary>
        private void GuildCharacterDownloaded(object sender, CharacterDownloadedEventArgs e)
        {
            if (e.Name == Model.MainName)
            {
                ResetOwnedGear();
            }
        }

        /// <summary>
        /// Reacts only to items this raider owns: rebuilds the gear list, lets the model place the
        /// item, then refreshes that slot's bindings.
        /// </summary>
        private void LootTableItemDownloaded(object sender, ItemDownloadedEventArgs e)
        {
            if (Model.HasGear(e.Id))
            {
                ResetOwnedGear();
                LootItem newItem = LootTable[e.Id];
                // The loot table can return null for the ID, in which case no slot is refreshed.
                if (newItem != null)
                {
                    Model.AutoEquip(newItem);
                    RaisePropertyChangedFromSlot(newItem.Slot);
                }
            }
        }

        /// <summary>
        /// Attendance edits affect which raids count as attended, so the history and recent lists
        /// are rebuilt; the cached last raid date stays as it was.
        /// </summary>
        private void AttendanceChanged(Raid raid)
        {
            ResetRaidingHistory();
            ResetRecentRaids();
        }
    }
}
