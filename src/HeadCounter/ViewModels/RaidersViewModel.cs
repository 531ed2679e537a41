/*
 * Backs the raider list by wrapping each raider from the guild's active-by-main list in a
 * RaiderDetailedViewModel. The wrappers sit in an observable collection, exposed through a
 * ListCollectionView sorted by name. Guild roster events add and remove wrappers in place, and the
 * calculation service's Processed event tells bindings to re-read Raiders. Commands post a guild
 * summary or the selected raider, run the calculation, and, after confirmation, queue armoury
 * downloads for the listed raiders. The options, guild and armoury services are static: each is
 * resolved once for the type and shared by every instance.
 */
namespace ZentaRen.HeadCounter.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using global::HeadCounter.Armourer;
    using ZentaRen.HeadCounter.Commands;
    using ZentaRen.HeadCounter.Data.Common;
    using ZentaRen.HeadCounter.Data.Interfaces;
    using ZentaRen.HeadCounter.Data.Models;
    using ZentaRen.HeadCounter.Services;
    using StructureMap;

    public class RaidersViewModel : ViewModelBase
    {
        private static readonly IOptions Options = ObjectFactory.GetInstance<IOptions>();

        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        private static readonly IArmouryService ArmouryService = ObjectFactory.GetInstance<IArmouryService>();

        private ObservableCollection<RaiderDetailedViewModel> _raiders;

        public ListCollectionView Raiders { get; private set; }

        /// <summary>
        /// Unlike the static services, this one is resolved per instance; it is the object whose
        /// Processed event this view model subscribes to.
        /// </summary>
        private readonly ICalculationService _calculator = ObjectFactory.GetInstance<ICalculationService>();

        private SortDescription ByNameAscending = new SortDescription("Name", ListSortDirection.Ascending);

        public RaidersViewModel()
        {
            this.LoadRaiders();
        }

        private void LoadRaiders()
        {
            // The view wraps this collection, so later Add and Remove calls on _raiders show up in
            // Raiders and are placed by the name sort without rebuilding the view.
            _raiders = new ObservableCollection<RaiderDetailedViewModel>();
            Guild.ActiveRaidersByMain.ForEach(r => _raiders.Add(new RaiderDetailedViewModel(r)));

            this.Raiders = new ListCollectionView(_raiders);
            this.Raiders.SortDescriptions.Add(this.ByNameAscending);
        }

        #region Bindings

        public RaiderDetailedViewModel SelectedRaider { get; set; }

        public static string ShortPeriodAttendanceLabel
        {
            get
            {
                // For example, a ShortPeriodLength of 4 gives the label "4WkAtt%"; options are
                // read again on every get.
                return string.Format("{0}WkAtt%", Options.ShortPeriodLength);
            }
        }

        public static string LongPeriodAttendanceLabel
        {
            get
            {
                return string.Format("{0}WkAtt%", Options.LongPeriodLength);
            }
        }

        #endregion

        #region Post Guild Summary

        private DelegateCommand _postAllRaidersCommand;

        public ICommand PostAllRaidersCommand
        {
            get
            {
                if (_postAllRaidersCommand == null)
                {
                    _postAllRaidersCommand = new DelegateCommand(PostAllRaiders);
                }
                return _postAllRaidersCommand;
            }
        }

        private void PostAllRaiders()
        {
            var guild = ObjectFactory.GetInstance<IGuild>();
            var forumPostingService = ObjectFactory.GetInstance<IForumPostingService>();

            // Uses ActiveRaiders, not the by-main list shown in the grid, and groups raiders by
            // class with the highest short-period attendance first within each class. The query is
            // deferred and runs only when the posting service enumerates it.
            var raiders = guild.ActiveRaiders.OrderBy(r => r.Class).ThenByDescending(r => r.ShortPeriodAttendance);
            forumPostingService.PostGuildSummary(raiders);
        }

        #endregion

        #region Post Raider Command

        private DelegateCommand _postRaiderCommand;

        public ICommand PostRaiderCommand
        {
            get
            {
                if (_postRaiderCommand == null)
                {
                    _postRaiderCommand = new DelegateCommand(PostRaider, CanPostRaider);
                }
                return _postRaiderCommand;
            }
        }

        private void PostRaider()
        {
            var forumPostingService = ObjectFactory.GetInstance<IForumPostingService>();
            // CanPostRaider gates this command on SelectedRaider being non-null, and the wrapper's
            // underlying Raider is what gets posted.
            forumPostingService.PostRaider(this.SelectedRaider.Model);
        }

        private bool CanPostRaider()
        {
            return this.SelectedRaider != null;
        }

        #endregion

        #region Process Button Command

        private DelegateCommand _processDataCommand;

        public ICommand ProcessDataCommand
        {
            get
            {
                if (_processDataCommand == null)
                {
                    _processDataCommand = new DelegateCommand(ProcessData);
                }
                return _processDataCommand;
            }
        }

        private void ProcessData()
        {            
            // Resolves the calculation service anew on each run instead of using the _calculator
            // field.
            var calculator = ObjectFactory.GetInstance<ICalculationService>();   
            calculator.Process();
        }

        #endregion

        #region Download All Raiders Command

        private DelegateCommand _downloadAllRaidersCommand;

        public ICommand DownloadAllRaidersCommand
        {
            get
            {
                if (_downloadAllRaidersCommand == null)
                {
                    _downloadAllRaidersCommand = new DelegateCommand(DownloadAllRaiders);
                }
                return _downloadAllRaidersCommand;
            }
        }

        private void DownloadAllRaiders()
        {
            // Answering No leaves everything untouched. Yes enqueues one request per raider in the
            // by-main list, using the configured region and realm, and only then starts the
            // asynchronous run, so every request is already queued when it begins.
            if (MessageBox.Show("Do you really want to download all raiders from the armoury?", "Confirm Download", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Guild.ActiveRaidersByMain.ForEach(r => ArmouryService.EnqueueGetCharacter(Options.Region, Options.Realm, r.Name));
                ArmouryService.RunArmouryServiceAsync();
            }
        }

        #endregion

        /// <summary>
        /// Each handler added here is removed in UnsubscribeEvents. The static Guild outlives this
        /// instance, so a handler left attached would keep the view model reachable.
        /// </summary>
        protected override void SubscribeEvents()
        {
            Guild.RaiderAdded += GuildRaiderAdded;
            Guild.RaiderRemoved += GuildRaiderRemoved;

            _calculator.Processed += DataUpdated;
        }

        protected override void UnsubscribeEvents()
        {
            Guild.RaiderAdded -= GuildRaiderAdded;
            Guild.RaiderRemoved -= GuildRaiderRemoved;

            _calculator.Processed -= DataUpdated;
        }

        void GuildRaiderAdded(object sender, RosterChangedEventArgs e)
        {
            var newRaider = new RaiderDetailedViewModel(e.Raider);
            // Wrappers for raiders added later are initialised here before joining the collection,
            // and the new row appears in its sorted place.
            newRaider.Initialise();

            _raiders.Add(newRaider);
        }

        void GuildRaiderRemoved(object sender, RosterChangedEventArgs e)
        {
            // Matches each wrapper's Name against the removed raider's Identity. Only the first
            // match is removed, and an unknown raider is ignored.
            var removedRaider = _raiders.FirstOrDefault(r => r.Name == e.Raider.Identity);

            if (removedRaider != null)
            {
                _raiders.Remove(removedRaider);
                // The wrapper has already left the collection and the view when it is disposed.
                removedRaider.Dispose();
            }
        }

        private void DataUpdated()
        {
            // The Raiders view object itself is unchanged; raising the notification makes bindings
            // re-read it after each calculation run.
            this.OnPropertyChanged("Raiders");
        }
    }
}
