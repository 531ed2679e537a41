/*
 * Raiders screen. When the view initialises, it creates its view model and a toolbar that shares
 * that model, and it registers the toolbar in the content container under a new Guid. The toolbar
 * is then activated whenever the view becomes visible and deactivated when it hides.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZentaRen.HeadCounter.Common;
using ZentaRen.HeadCounter.ViewModels;
using StructureMap;

namespace ZentaRen.HeadCounter.Views
{
    public partial class RaidersView : IDisposable
    {
        private Guid _toolbarContentId;
        /// <summary>
        /// Resolved through ObjectFactory when the view is constructed, so the container must
        /// already be configured by then.
        /// </summary>
        private readonly IActivatableContentContainer _contentContainer = ObjectFactory.GetInstance<IActivatableContentContainer>();


        public RaidersView()
        {
            InitializeComponent();
        }


        private void RaidersViewInitialized(object sender, EventArgs e)
        {
            ViewModel = new RaidersViewModel();
            ViewModel.Initialise();

            // This runs after ViewModel is set so the toolbar receives the same model instance.
            CreateInjectableContent();
        }

        private void RaidersView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var activating = (bool)e.NewValue;
            // When visibility turns false the old value was true, so the else branch covers the
            // hide transition.
            var deactivating = (bool)e.OldValue;

            if (activating)
            {
                _contentContainer.ActivateContent(_toolbarContentId);
            }
            else if (deactivating)
            {
                _contentContainer.DeactivateContent();
            }
        }


        public RaidersViewModel ViewModel
        {
            get { return DataContext as RaidersViewModel; }
            set { DataContext = value; }
        }

        
        private void CreateInjectableContent()
        {
            // The Guid is fixed before registration so the visibility handler activates the exact
            // item added below.
            _toolbarContentId = Guid.NewGuid();
            var toolbar = new RaidersViewToolbar { ViewModel = ViewModel };
            IsVisibleChanged += RaidersView_IsVisibleChanged;                   

            _contentContainer.AddContent(new UserControlContent(_toolbarContentId, toolbar));
            
        }
        

        public void Dispose()
        {
            // This removes the visibility subscription made in CreateInjectableContent.
            IsVisibleChanged -= RaidersView_IsVisibleChanged;
        }
    }
}
