/*
 * Thin code-behind for the raiders toolbar, whose ViewModel property reads and writes DataContext
 * and returns null when DataContext does not hold a RaidersViewModel.
 */
namespace ZentaRen.HeadCounter.Views
{
    using System.Windows.Controls;
    using ZentaRen.HeadCounter.ViewModels;

    /// <summary>
    /// Interaction logic for RaidersViewToolbar.xaml
    /// </summary>
    public partial class RaidersViewToolbar : UserControl
    {
        public RaidersViewToolbar()
        {
            InitializeComponent();
        }

        public RaidersViewModel ViewModel
        {
            get
            {
                return this.DataContext as RaidersViewModel;
            }

            set
            {
                this.DataContext = value;
            }
        }
    }
}
