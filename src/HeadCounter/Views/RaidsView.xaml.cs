/*
 * Raids screen code. On initialization it sets a new RaidsViewModel and registers a toolbar for it
 * with the shared content container under a new Guid. It then activates that toolbar while the
 * screen is visible and clears it when the screen is hidden. It also starts dragging a loot row
 * with the left button and, on a drop, runs the selected raid's AlterOutcomeCommand with the drop
 * target's Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZentaRen.HeadCounter.Common;
using ZentaRen.HeadCounter.ViewModels;
using StructureMap;

namespace ZentaRen.HeadCounter.Views
{
    public partial class RaidsView : IDisposable
    {
        private Guid _toolbarContentId;
        private readonly IActivatableContentContainer _contentContainer = ObjectFactory.GetInstance<IActivatableContentContainer>();

        public RaidsView()
        {
            InitializeComponent();
        }

        private void RaidsViewInitialized(object sender, EventArgs e)
        {
            ViewModel = new RaidsViewModel();

            _toolbarContentId = Guid.NewGuid();
            IsVisibleChanged += RaidsView_IsVisibleChanged;
            // The toolbar shares this view's model, so its buttons act on the same raid data.
            _contentContainer.AddContent(new UserControlContent(_toolbarContentId, new RaidsViewToolbar { ViewModel = ViewModel }));
        }

        private void RaidsView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                _contentContainer.ActivateContent(_toolbarContentId);
            }
            else
            {
                // DeactivateContent takes no key, so hiding this screen clears whatever toolbar is
                // active.
                _contentContainer.DeactivateContent();
            }
        }

        public RaidsViewModel ViewModel
        {
            get { return DataContext as RaidsViewModel; }
            set { DataContext = value; }
        }

        private void LootMouseMove(object sender, MouseEventArgs e)
        {
            // Walks up from the element under the mouse to its ListViewItem; between rows this is
            // null and no drag starts.
            var row = ItemsControl.ContainerFromElement((ItemsControl)sender, (DependencyObject)e.OriginalSource) as ListViewItem;
            // A move whose source is the ComboBox itself starts no drag.
            if (e.LeftButton == MouseButtonState.Pressed && row != null && !(e.OriginalSource is ComboBox))
            {
                DragDropManager.DraggedData = row.DataContext as RaidLootViewModel;
                // DoDragDrop blocks until the drop ends; the row's data is also kept in
                // DragDropManager for handlers that read it there.
                DragDrop.DoDragDrop(row, row.DataContext, DragDropEffects.Move);
            }
        }

        private void OutcomeDrop(object sender, DragEventArgs e)
        {
            if (ViewModel.SelectedRaid != null)
            {
                // The dragged data in e is not used here; only the Tag of the element dropped on
                // reaches the command, and nothing runs when no raid is selected.
                ViewModel.SelectedRaid.AlterOutcomeCommand.Execute(((FrameworkElement)sender).Tag);
            }
        }

        public void Dispose()
        {
            IsVisibleChanged -= RaidsView_IsVisibleChanged;
        }
    }
}
