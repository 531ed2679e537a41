/*
 * Loot screen code. When the control is initialized it sets a new LootViewModel as its DataContext
 * and refreshes the loot list each time the model raises LootTableUpdated, until Dispose unhooks
 * the handler.
 */
using System;
using ZentaRen.HeadCounter.ViewModels;

namespace ZentaRen.HeadCounter.Views
{
    public partial class LootView : IDisposable
    {
        public LootView()
        {
            InitializeComponent();
        }

        private void LootViewInitialized(object sender, EventArgs e)
        {
            ViewModel = new LootViewModel();
            // LootViewModel raises this after it reloads its table when the downloads end.
            ViewModel.LootTableUpdated += LootTableUpdated;
        }

        public LootViewModel ViewModel
        {
            get { return DataContext as LootViewModel; }
            set { DataContext = value; }
        }

        private void LootTableUpdated()
        {
            // Refresh rebuilds every row, so changes that the items do not announce also appear.
            listViewLoot.Items.Refresh();
        }

        public void Dispose()
        {
            ViewModel.LootTableUpdated -= LootTableUpdated;
        }
    }
}
