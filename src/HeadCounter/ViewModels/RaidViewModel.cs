/*
 * Presents one raid for editing: it wraps a Raid model and builds observable collections with
 * ListCollectionViews for attendees, active guild raiders absent from the raid, won loot and all
 * other loot. Each loot model's winner and outcome events are handled here to move items between
 * the won and unassigned lists, adjust item counts and send the affected raiders to the
 * calculation service. A change in attendance rebuilds every collection and view, and selecting a
 * raider filters the won-loot view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using ZentaRen.HeadCounter.Commands;
using ZentaRen.HeadCounter.Common;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;
using StructureMap;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class RaidViewModel : ViewModelBase
    {
        #region Services

        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        #endregion

        #region Boring Properties

        public System.DateTime Date
        {
            get { return Model.Date; }
        }

        public string Zone
        {
            get { return Model.Zone; }
        }

        public RaidDifficulty Difficulty
        {
            get { return Model.Difficulty; }
        }

        public bool Optional
        {
            get { return Model.Optional; }
        }

        private ObservableCollection<RaidMemberViewModel> _raidMembers;
        private ObservableCollection<NonRaidMemberViewModel> _nonRaiders;
        private ObservableCollection<RaidLootViewModel> _loot;
        private ObservableCollection<RaidLootViewModel> _unassignedLoot;

        private string _selectedRaider;
        public string SelectedRaider
        {
            get { return _selectedRaider; }
            set
            {
                // Assigning the same value again leaves the filter alone and sends no
                // notification.
                if (_selectedRaider != value)
                {
                    _selectedRaider = value;
					if (value == null)
					{
						// A null filter makes LootView show every won item again.
						LootView.Filter = null;
					}
					else
					{
						// The lambda reads the _selectedRaider field each time it filters and
						// compares it with the loot's WinnerIdentity string.
						LootView.Filter = item => ((RaidLootViewModel) item).Model.WinnerIdentity == _selectedRaider;
					}
                    OnPropertyChanged("SelectedRaider");
                }
            }
        }

        #endregion

        #region Supporting Properties

        public ListCollectionView RaidMembersView { get; private set; }

        public ListCollectionView NonRaidersView { get; private set; }

        public ListCollectionView LootView { get; private set; }

        public ListCollectionView UnassignedLootView { get; private set; }

	    #endregion

        /// <summary>
        /// The constructor builds all four collections, so UnsubscribeLootEvents never sees a null
        /// _loot or _unassignedLoot; won counts are read from Model.Loot, so it does not matter
        /// that raiders load before loot.
        /// </summary>
        public RaidViewModel(Raid model) 
        {
            Model = model;
            LoadRaiders();
            LoadNonRaiders();
            LoadLoot();
        }

        protected override void SubscribeEvents()
        {
            Model.AttendanceChanged += AttendanceChanged;
        }

        protected override void UnsubscribeEvents()
        {
            Model.AttendanceChanged -= AttendanceChanged;

            // Removes the per-item handlers that AddLoot attached, so loot models stop calling
            // into this instance.
            UnsubscribeLootEvents();
        }

        private void UnsubscribeLootEvents()
        {
            _loot.ForEach(l =>
                              {
                                  l.Model.WinnerChanged -= RaidLootWinnerChanged;
                                  l.Model.OutcomeChanged -= RaidLootOutcomeChanged;
                              });

            _unassignedLoot.ForEach(l =>
                                        {
                                            l.Model.WinnerChanged -= RaidLootWinnerChanged;
                                            l.Model.OutcomeChanged -= RaidLootOutcomeChanged;
                                        });
        }


        public Raid Model { get; private set; }

        #region Load

        private void LoadRaiders()
        {
            _raidMembers = new ObservableCollection<RaidMemberViewModel>();
            // Each attendance record becomes one row named by RaidingAs, with its minutes and a
            // won-item count.
            Model.Attendees.ForEach(a => _raidMembers.Add(CreateRaiderViewModel(a)));
            RaidMembersView = new ListCollectionView(_raidMembers);
        }

        private RaidMemberViewModel CreateRaiderViewModel(RaidAttendance attendee)
        {
            string raiderName = attendee.RaidingAs;
            RaidMemberViewModel viewModel = new RaidMemberViewModel(raiderName)
            {
                ItemsWonCount = GetLootWonCount(raiderName), 
                Minutes = attendee.Minutes
            };

            return viewModel;
        }

        private void LoadNonRaiders()
        {
            _nonRaiders = new ObservableCollection<NonRaidMemberViewModel>();
            // Leaves out anyone in Model.Raiders and anyone who joined after the raid date;
            // someone who joined on Model.Date itself is included.
            var notRaiders = Guild.ActiveRaidersByMain.Where(r => !Model.Raiders.Contains(r) && r.Joined <= Model.Date);
            notRaiders.ForEach(n => _nonRaiders.Add(CreateNonRaiderViewModel(n.Identity)));
            NonRaidersView = new ListCollectionView(_nonRaiders);
        }

        private NonRaidMemberViewModel CreateNonRaiderViewModel(string identity)
        {
            NonRaidMemberViewModel viewModel = new NonRaidMemberViewModel(Model, identity) 
            { 
                Attended = Model.IsExtraAttendee(identity)
            };

            return viewModel;
        }

        public IEnumerable<RaidMemberViewModelBase> AllAttendees
        {
            // Union removes duplicates using the element types' equality.
            get { return _raidMembers.Cast<RaidMemberViewModelBase>().Union(_nonRaiders.Cast<RaidMemberViewModelBase>()); }
        }

        private int GetLootWonCount(string attendeeName)
        {
            // Counts every loot item whose Winner matches, whatever its Outcome.
            return Model.Loot.Where(l => l.Winner == attendeeName).Count();
        }

        private void LoadLoot()
        {
            _loot = new ObservableCollection<RaidLootViewModel>();
            // The two Where clauses split Model.Loot by Outcome, so each item goes into exactly
            // one list: Won items into _loot, everything else into _unassignedLoot.
            Model.Loot.Where(l => l.Outcome == LootOutcome.Won).ForEach(lootItem => AddLoot(_loot, lootItem));
            LootView = new ListCollectionView(_loot);

            _unassignedLoot = new ObservableCollection<RaidLootViewModel>();
            Model.Loot.Where(l => l.Outcome != LootOutcome.Won).ForEach(lootItem => AddLoot(_unassignedLoot, lootItem));
            UnassignedLootView = new ListCollectionView(_unassignedLoot);
        }

        private void AddLoot(ICollection<RaidLootViewModel> lootCollection, RaidLoot raidLoot)
        {
            RaidLootViewModel viewModel = new RaidLootViewModel(raidLoot);
            viewModel.Initialise();
            lootCollection.Add(viewModel);

            // Each subscription here must be matched in UnsubscribeLootEvents before the
            // collections are replaced.
            viewModel.Model.WinnerChanged += RaidLootWinnerChanged;
            viewModel.Model.OutcomeChanged += RaidLootOutcomeChanged;
        }

        private void RaidLootWinnerChanged(object sender, WinnerChangedEventArgs e)
        {
            ICalculationService calculationService = ObjectFactory.GetInstance<ICalculationService>();
            IGuild guild = ObjectFactory.GetInstance<IGuild>();

            var raidersToReSave = new List<Raider>();

            // Winners are matched by Name among the raid members only, so a winner who is not an
            // attendee gives null and is skipped.
            var originalRaiderViewModel = _raidMembers.FirstOrDefault(rm => rm.Name == e.OriginalWinner);
            var selectedRaiderViewModel = _raidMembers.FirstOrDefault(rm => rm.Name == e.NewWinner);

            if (originalRaiderViewModel != null)
            {
                // Example: moving an item from A to B gives A one fewer, B one more, and sends
                // both raiders to Process.
                originalRaiderViewModel.ItemsWonCount--;
                raidersToReSave.Add(guild.FindRaider(originalRaiderViewModel.Name));
            }
            if (selectedRaiderViewModel != null)
            {
                selectedRaiderViewModel.ItemsWonCount++;
                raidersToReSave.Add(guild.FindRaider(selectedRaiderViewModel.Name));
            }

            calculationService.Process(raidersToReSave);
            // Tells bindings that LootView changed so they pick up the new winner.
            OnPropertyChanged("LootView");
        }

        private void RaidLootOutcomeChanged(object sender, OutcomeChangedEventArgs e)
        {
            var raidLoot = (RaidLoot) sender;

            // Won maps to _loot and every other outcome to _unassignedLoot; Won to Disenchanted
            // moves the item, while Offspec to Banked keeps it in _unassignedLoot and only sends
            // the notifications.
            var oldListviewSelection = e.OriginalOutcome == LootOutcome.Won ? _loot : _unassignedLoot;
            var newListviewSelection = e.ChangedOutcome == LootOutcome.Won ? _loot : _unassignedLoot;

			// The sender is the model, not the view model, so the row is found by matching Time
			// and ID.
			var toMove = oldListviewSelection
				.Where(l => l.Model.Time == raidLoot.Time && l.ID == raidLoot.ID)
				.FirstOrDefault();

            if (oldListviewSelection != newListviewSelection)
            {
                oldListviewSelection.Remove(toMove);
                newListviewSelection.Add(toMove);
            }

            OnPropertyChanged("LootView");
            // Counts can change without any move, such as Offspec to Banked, so the summary is
            // refreshed on every outcome change.
            OnPropertyChanged("UnassignedLootSummary");
        }

	    #endregion

        #region Commands

        DelegateCommand<string> _alterOutcomeCommand;
        public ICommand AlterOutcomeCommand
        {
            get
            {
                if (_alterOutcomeCommand == null)
                {
                    _alterOutcomeCommand = new DelegateCommand<string>(AlterOutcome);
                }
                return _alterOutcomeCommand;
            }
        }

        private void AlterOutcome(string outcome)
        {
            // Anything dragged that is not a RaidLootViewModel is ignored.
            var loot = DragDropManager.DraggedData as RaidLootViewModel;
            if (loot != null)
            {
                // The parameter is parsed as an enum name, case-sensitive; an unknown name throws
                // ArgumentException.
                loot.Outcome = (LootOutcome) System.Enum.Parse(typeof(LootOutcome), outcome);
            }
        }

        #endregion

        #region Summary

        public string UnassignedLootSummary
        {
            get
            {
                var primary = _loot.Count;
                var unassigned = _unassignedLoot.Count;
                // Disenchanted, Offspec and Banked are counted only in the unassigned list, since
                // won items all have Outcome Won.
                var disenchanted = _unassignedLoot.Count(loot => loot.Outcome == LootOutcome.Disenchanted);
                var offspec = _unassignedLoot.Count(loot => loot.Outcome == LootOutcome.Offspec);
                var banked = _unassignedLoot.Count(loot => loot.Outcome == LootOutcome.Banked);

                // Example: 10 won and 4 unassigned, with 3 disenchanted and 1 banked, give "Total
                // = 14, Won = 10, D/E = 3, Banked=1"; Offspec and Banked are added only when they
                // are nonzero.
                string message = string.Format("Total = {0}, Won = {1}, D/E = {2}", primary + unassigned, primary, disenchanted);
                if (offspec > 0) message += string.Format(", Offspec={0}", offspec);
                if (banked > 0) message += string.Format(", Banked={0}", banked);

                return message;
            }
        }

        #endregion

        private void AttendanceChanged(Raid raid)
        {
            // Loot handlers are removed before LoadLoot replaces the collections, so old loot
            // models don't keep handlers on this instance; every view object is new, so each view
            // property is announced.
            LoadNonRaiders();
            LoadRaiders();
            UnsubscribeLootEvents();
            LoadLoot();
            OnPropertyChanged("RaidMembersView");
            OnPropertyChanged("NonRaidersView");
            OnPropertyChanged("LootView");
            OnPropertyChanged("UnassignedLootView");
            OnPropertyChanged("UnassignedLootSummary");
        }
    }
}
