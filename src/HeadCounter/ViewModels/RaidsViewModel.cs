/*
 * Lists every raid in the raid history as RaidViewModel objects behind a ListCollectionView sorted
 * newest date first. It offers commands to delete the selected raid, post it through the forum
 * posting service, or remove the selected raider from it. The constructor loads the current raids
 * and then calls Initialise, which subscribes to the history's RaidAdded and RaidRemoved events so
 * the list follows later changes; Dispose detaches them. The delete commands never edit the list
 * themselves: items leave it only in the RaidRemoved handler.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ZentaRen.HeadCounter.Commands;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;
using StructureMap;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class RaidsViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved from the container at construction; the events subscribed below are this
        /// instance's.
        /// </summary>
        private readonly IRaidHistory RaidHistory = ObjectFactory.GetInstance<IRaidHistory>();

        private ObservableCollection<RaidViewModel> _raids;        

        private DelegateCommand _deleteRaidCommand;
        private DelegateCommand _postRaidCommand;
        private DelegateCommand _deleteRaiderCommand;

        private RaidViewModel _selectedRaid;
        /// <summary>
        /// Raises no change notification. The commands read it when they run and in their
        /// can-execute checks.
        /// </summary>
        public RaidViewModel SelectedRaid
        {
            get { return _selectedRaid; }
            set { _selectedRaid = value; }
        }
        
        private ListCollectionView _raidsView;
        public ListCollectionView Raids
        {
            get { return _raidsView; }
            private set { _raidsView = value; }
        }

        public RaidsViewModel()
        {
            LoadRaids();

            Initialise();
        }

        private void LoadRaids()
        {
            _raids = new ObservableCollection<RaidViewModel>();

            RaidHistory.Raids.ForEach(AddRaid);            

            // The view wraps _raids, so later adds and removes made by the event handlers show in
            // it without rebuilding.
            Raids = new ListCollectionView(_raids);
                        
            // Sorts on each RaidViewModel's Date property, newest first.
            Raids.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Descending));
        }

        #region Delete Raid Command

        public ICommand DeleteRaidCommand
        {
            get
            {
                // Created on first access and reused afterwards, so every binding shares one
                // command instance.
                if (_deleteRaidCommand == null)
                {
                    _deleteRaidCommand = new DelegateCommand(DeleteSelectedRaid, CanDeleteSelectedRaid);
                }
                return _deleteRaidCommand;
            }
        }

        private void DeleteSelectedRaid()
        {
            // Nothing is removed unless the user answers Yes.
            if (MessageBox.Show("Are you sure you want to delete the " + SelectedRaid.Zone + " raid of " + SelectedRaid.Date.ToShortDateString() + "?",
                                "Confirm Delete",
                                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                RaidHistory.RemoveRaid(SelectedRaid.Model);
            }
        }

        private bool CanDeleteSelectedRaid()
        {
            return SelectedRaid != null;
        }

        #endregion

        #region Post Raid Command

        public ICommand PostRaidCommand
        {
            get
            {
                if (_postRaidCommand == null)
                {
                    _postRaidCommand = new DelegateCommand(PostSelectedRaid, CanPostSelectedRaid);
                }
                return _postRaidCommand;
            }
        }

        private void PostSelectedRaid()
        {
            // The posting service is resolved on each run rather than held in a field.
            var service = ObjectFactory.GetInstance<IForumPostingService>();
            service.PostRaid(SelectedRaid.Model);
        }

        private bool CanPostSelectedRaid()
        {
            return SelectedRaid != null;
        }

        #endregion

        #region Delete Raider Command

        public ICommand DeleteRaiderCommand
        {
            get
            {
                if (_deleteRaiderCommand == null)
                {
                    _deleteRaiderCommand = new DelegateCommand(DeleteSelectedRaider, CanDeleteSelectedRaider);
                }
                return _deleteRaiderCommand;
            }
        }

        private void DeleteSelectedRaider()
        {
            var raiderName = SelectedRaid.SelectedRaider;
            // Counts loot by exact winner name so the prompt can say what goes with the raider.
            // For example, 2 wins add ' (And the 2 items they won)', while 0 wins leave null,
            // which concatenates as empty text.
            var lootCount = SelectedRaid.Model.Loot.Count(l => l.Winner == raiderName);

            var lootMessage = lootCount > 0 ? " (And the " + lootCount + " items they won)" : null;

            if (MessageBox.Show("Are you sure you want to remove " + raiderName + lootMessage + " from the raid of " + SelectedRaid.Date.ToShortDateString() + "?",
                                "Confirm Delete",
                                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                SelectedRaid.Model.RemoveRaider(raiderName);
            }
        }

        private bool CanDeleteSelectedRaider()
        {
            // Needs both a selected raid and a non-empty selected raider name.
            return SelectedRaid != null && !string.IsNullOrEmpty(SelectedRaid.SelectedRaider);
        }

        #endregion

        private void AddRaid(Raid raid)
        {
            var raidViewModel = new RaidViewModel(raid);
            // Initialise subscribes the child's events before it joins the list; RaidRemoved
            // disposes it to undo that.
            raidViewModel.Initialise();
            _raids.Add(raidViewModel);
        }

        #region Events
        protected override void SubscribeEvents()
        {
            RaidHistory.RaidAdded += RaidAdded;
            RaidHistory.RaidRemoved += RaidRemoved;
        }

        protected override void UnsubscribeEvents()
        {
            RaidHistory.RaidAdded -= RaidAdded;
            RaidHistory.RaidRemoved -= RaidRemoved;
        }

        private void RaidAdded(object sender, RaidsHistoryChangedEventArgs e)
        {
            AddRaid(e.Raid);
        }
        
        private void RaidRemoved(object sender, RaidsHistoryChangedEventArgs e)
        {
            // Raids are matched by Date alone, so the first view model with an equal Date is the
            // one removed.
            var raidViewModel = _raids.FirstOrDefault(r => r.Date == e.Raid.Date);
            if(raidViewModel != null)
            {
                _raids.Remove(raidViewModel);
                raidViewModel.Dispose();
            }
        }        
        #endregion
    }
}
