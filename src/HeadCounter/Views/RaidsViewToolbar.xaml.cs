/*
 * A toolbar user control whose ViewModel property gets and sets its DataContext as a
 * RaidsViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using ZentaRen.HeadCounter.ViewModels;

namespace ZentaRen.HeadCounter.Views
{
    /// <summary>
    /// Interaction logic for RaidsViewToolbar.xaml
    /// </summary>
    public partial class RaidsViewToolbar : UserControl
    {
        public RaidsViewToolbar()
        {
            InitializeComponent();
        }

        public RaidsViewModel ViewModel
        {
            // Returns null when DataContext holds any other type.
            get { return DataContext as RaidsViewModel; }
            set { DataContext = value; }
        }
    }
}
