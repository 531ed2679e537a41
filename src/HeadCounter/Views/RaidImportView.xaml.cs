/*
 * Code-behind for the raid import view. On Initialized it creates and initialises its own
 * RaidImportViewModel as DataContext, then forwards visibility changes to it and turns
 * drag-and-drop into imports. Dropped text goes straight to BeginRaidImport. For dropped files
 * only the first path is used, and its import is posted to the dispatcher so the drop handler
 * returns first.
 */
namespace ZentaRen.HeadCounter.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using ZentaRen.HeadCounter.Common;
    using ZentaRen.HeadCounter.ViewModels;

    /// <summary>
    /// Interaction logic for RaidImportView.xaml
    /// </summary>
    public partial class RaidImportView : UserControl
    {
        public RaidImportView()
        {
            InitializeComponent();
        }

        public RaidImportViewModel ViewModel
        {
            get
            {
                // Returns null if DataContext holds anything other than a RaidImportViewModel.
                return this.DataContext as RaidImportViewModel;
            }

            set
            {
                this.DataContext = value;
            }
        }

        private readonly Action<RaidImportViewModel, string> LoadDroppedFile = (viewModel, filename) => viewModel.BeginRaidImportFromFile(filename);

        private void RaidImportViewInitialized(object sender, EventArgs e)
        {
            this.ViewModel = new RaidImportViewModel();
            this.ViewModel.Initialise();
        }

        private void RaidImportViewIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged carries a bool, so NewValue is unboxed directly into the view
            // model's scope flag.
            this.ViewModel.IsViewInScope = (bool)e.NewValue;
        }

        private void HyperlinkOnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Utilities.HyperlinkRequestNavigate(sender, e);
        }

        private void RaidImportViewDrop(object sender, DragEventArgs e)
        {
            // The two checks are independent, so a drop offering both Unicode text and a file list
            // starts both imports.
            if (e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                this.DoTextDrop(e);
            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                this.DoFileDrop(e);
            }
        }

        private void DoTextDrop(DragEventArgs e)
        {
            var droppedText = e.Data.GetData(DataFormats.UnicodeText);

            // Data that is not a string reaches the view model as null through the as cast.
            this.ViewModel.BeginRaidImport(droppedText as string);
        }

        private void DoFileDrop(DragEventArgs e)
        {
            // Any exception while reading the file list or scheduling the import is swallowed,
            // leaving the drop without effect.
            try
            {
                var droppedFiles = e.Data.GetData(DataFormats.FileDrop) as Array;

                if (droppedFiles != null && droppedFiles.Length > 0)
                {
                    // Get the first dropped file and send to the LoadDroppedFile delegate.
                    var droppedFile = droppedFiles.GetValue(0).ToString();
                    // The lambda reads this.ViewModel when the dispatcher runs it, not at drop
                    // time, and exceptions from the import itself are raised outside this try
                    // block.
                    this.Dispatcher.BeginInvoke(new Action(() => this.LoadDroppedFile(this.ViewModel, droppedFile)));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
