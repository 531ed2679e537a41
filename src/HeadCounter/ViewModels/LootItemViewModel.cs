/*
 * Exposes a loot table item to the UI as read-only properties and offers a command that downloads
 * the item again. While a download is pending the command is disabled. When the loot table reports
 * this item's id as downloaded, the view model re-enables the command through the dispatcher it
 * captured at construction. It also raises change notifications for every displayed property. The
 * event subscription goes through the base class's subscribe and unsubscribe hooks.
 */
using System;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Commands;
using System.Windows.Input;
using StructureMap;
using ZentaRen.HeadCounter.Data.Interfaces;
using System.Windows.Threading;
using ZentaRen.HeadCounter.Services.Publishers;
using ZentaRen.HeadCounter.Common;
using System.Windows;
using HeadCounter.Armourer.Base;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class LootItemViewModel : ViewModelBase
    {
        public LootItemViewModel(LootItem model) 
        {
            Model = model;
            // Captured at construction, so later command refreshes run on the thread that created
            // the view model.
            _dispatcher = Dispatcher.CurrentDispatcher;
            Initialise();
        }

        private readonly ILootTable _lootTable = ObjectFactory.GetInstance<ILootTable>();

        private Dispatcher _dispatcher;
        
        #region Properties

        public LootItem Model { get; private set; }

        /// <summary>
        /// Every display property reads straight from Model, so a single set of change
        /// notifications refreshes them all.
        /// </summary>
        public int ID { get { return Model.ID; } }
        public string Name { get { return Model.Name; } }
        public LootSlot Slot { get { return Model.Slot; } }
        public int iLevel { get { return Model.iLevel; } }
        public string Zone { get { return Model.Zone; } }
        public string Boss { get { return Model.Boss; } }
        #endregion

        protected override void SubscribeEvents()
        {
            _lootTable.ItemDownloaded += new EventHandler<global::HeadCounter.Armourer.Base.ItemDownloadedEventArgs>(LootTable_ItemDownloaded);
        }

        protected override void UnsubscribeEvents()
        {
            _lootTable.ItemDownloaded -= new EventHandler<global::HeadCounter.Armourer.Base.ItemDownloadedEventArgs>(LootTable_ItemDownloaded);
        }
       
        private void LootTable_ItemDownloaded(object sender, global::HeadCounter.Armourer.Base.ItemDownloadedEventArgs e)
        {
            // Other items' downloads are ignored; only this model's id triggers a refresh.
            if (e.Id == ID)
            {
                Action refreshCommands = RefreshCommands;
                // Queued rather than run directly, so the flag reset and the CanExecuteChanged
                // notification run on the captured dispatcher's thread.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, refreshCommands);
                OnPropertyChanged("ID");
                OnPropertyChanged("Name");
                OnPropertyChanged("Slot");
                OnPropertyChanged("iLevel");
                OnPropertyChanged("Zone");
                OnPropertyChanged("Boss");
                OnPropertyChanged("Model");
            }
        }

        private void RefreshCommands()
        {
            _isDownloading = false;
            // The command may never have been created if nothing bound to it, so there is nothing
            // to notify.
            if (_downloadItemCommand != null) _downloadItemCommand.RaiseCanExecuteChanged();
        }

        #region Commands

        #region Download Item Command
        private DelegateCommand _downloadItemCommand;
        public ICommand DownloadItemCommand
        {
            get
            {
                if (_downloadItemCommand == null)
                {
                    _downloadItemCommand = new DelegateCommand(DownloadItem, CanDownloadItem);
                }
                return _downloadItemCommand;
            }
        }

        private void DownloadItem()
        {
            // Set before the request so CanDownloadItem disables the command until RefreshCommands
            // clears the flag.
            _isDownloading = true;
            ObjectFactory.GetInstance<ILootTable>().DownloadItemAsynch(ID, true);
        }

        private bool _isDownloading;
        private bool CanDownloadItem()
        {
            return !_isDownloading;
        }
        #endregion
        #endregion
    }
}
