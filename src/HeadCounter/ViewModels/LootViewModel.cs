/*
 * Keeps an observable list of LootItemViewModel wrappers built from the ILootTable resolved
 * through StructureMap, and rebuilds that list when the table reports a downloaded item. The
 * rebuild and the LootTableUpdated event are posted together to the dispatcher captured in the
 * constructor. This happens only when the armoury service reports it is no longer working;
 * downloads reported while it is still busy cause no reload.
 */
namespace ZentaRen.HeadCounter.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Threading;
    using global::HeadCounter.Armourer;
    using global::HeadCounter.Armourer.Base;
    using ZentaRen.HeadCounter.Data.Common;
    using ZentaRen.HeadCounter.Data.Interfaces;
    using ZentaRen.HeadCounter.Data.Models;
    using StructureMap;

    public class LootViewModel : ViewModelBase
    {
        public LootViewModel()
        {
            // Captured first, on the constructing thread, so later reloads are posted back to that
            // thread whichever thread raises ItemDownloaded.
            _dispatcher = Dispatcher.CurrentDispatcher;
            this.LoadLootTable();
            this.Initialise();
        }

        private Dispatcher _dispatcher;

        private void LoadLootTable()
        {
            this.LootTable = new ObservableCollection<LootItemViewModel>();
            // Each load replaces the collection with a fresh one rather than clearing it, and the
            // setter raises LootTable changed so bindings switch to the new instance.
            ObjectFactory.GetInstance<ILootTable>().Items.ForEach(i => this.LootTable.Add(new LootItemViewModel(i)));
        }

        protected override void SubscribeEvents()
        {
            ObjectFactory.GetInstance<ILootTable>().ItemDownloaded += LootTableItemDownloaded;
        }

        protected override void UnsubscribeEvents()
        {
            ObjectFactory.GetInstance<ILootTable>().ItemDownloaded -= LootTableItemDownloaded;
        }

        #region Bindings

        private ObservableCollection<LootItemViewModel> _lootTable;

        public ObservableCollection<LootItemViewModel> LootTable
        {
            get
            {
                return _lootTable;
            }

            private set
            {
                _lootTable = value;
                this.OnPropertyChanged("LootTable");
            }
        }

        #endregion

        #region Events

        private static readonly IArmouryService ArmouryService = ObjectFactory.GetInstance<IArmouryService>();

        public event Action LootTableUpdated;

        private void LootTableItemDownloaded(object sender, ItemDownloadedEventArgs e)
        {
            if (ArmouryService.IsWorking() == false)
            {
                // Combining the delegates gives one dispatcher call that first reloads the table
                // and then notifies LootTableUpdated subscribers, so they see the new list;
                // handlers subscribed after this point are not included in that call.
                var lootTableUpdatedDelegate = new Action(this.LoadLootTable);
                if (LootTableUpdated != null)
                {
                    lootTableUpdatedDelegate += LootTableUpdated;
                }
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, lootTableUpdatedDelegate);
            }
        }

        #endregion
    }
}
