/*
 * Gear screen code: picking an item in a slot's combo box runs the command stored in that box's
 * Tag, with the chosen LootItem as the parameter.
 */
using System.Windows.Controls;
using System.Windows.Input;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Views
{
    public partial class RaiderGearView : UserControl
    {
        public RaiderGearView()
        {
            InitializeComponent();
        }

        private void SlotChoiceSelected(object sender, SelectionChangedEventArgs e)
        {
            var choice = (ComboBox)sender;
            var item = choice.SelectedItem as LootItem;
            var command = choice.Tag as ICommand;
            // A cleared selection, an entry that is not a LootItem, a missing command or a command
            // that refuses the item does nothing.
            if (item != null && command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }
    }
}
