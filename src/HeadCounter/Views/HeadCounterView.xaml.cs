/*
 * Main window code. It puts the toolbar of whichever screen the shared content container activates
 * into toolbarHost, and it saves through IHeadCounterService when the window closes. The handlers
 * are hooked before InitializeComponent, and a toolbar activated before toolbarHost exists is held
 * in _toolbar and placed afterwards. Closing unhooks both handlers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using StructureMap;
using ZentaRen.HeadCounter.Common;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.ViewModels;

namespace ZentaRen.HeadCounter.Views
{
    public partial class HeadCounterView : Window
    {
        private readonly IActivatableContentContainer _contentContainer = ObjectFactory.GetInstance<IActivatableContentContainer>();
        private UserControl _toolbar;

        public HeadCounterView()
        {
            // The screens add their toolbars while InitializeComponent creates them.
            _contentContainer.ContentActivated += ContentActivated;
            _contentContainer.ContentDeactivated += ContentDeactivated;
            InitializeComponent();
            // Shows any toolbar that was activated while InitializeComponent ran, when toolbarHost
            // was still null.
            toolbarHost.Content = _toolbar;
        }

        public HeadCounterViewModel ViewModel
        {
            get { return DataContext as HeadCounterViewModel; }
            set { DataContext = value; }
        }

        private void ContentActivated(object sender, ContentActivatedEventArgs e)
        {
            _toolbar = e.ActivatedContent.Content;
            // toolbarHost is null until InitializeComponent has created it; until then the toolbar
            // is only stored.
            if (toolbarHost != null) toolbarHost.Content = _toolbar;
        }

        private void ContentDeactivated(object sender, EventArgs e)
        {
            _toolbar = null;
            if (toolbarHost != null) toolbarHost.Content = null;
        }

        private void HeadCounterViewClosing(object sender, CancelEventArgs e)
        {
            // Most edits leave the models clean, so save as File > Exit does.
            ObjectFactory.GetInstance<IHeadCounterService>().Save();
            // Unhooking lets the container drop its reference to the closed window.
            _contentContainer.ContentActivated -= ContentActivated;
            _contentContainer.ContentDeactivated -= ContentDeactivated;
        }
    }
}
