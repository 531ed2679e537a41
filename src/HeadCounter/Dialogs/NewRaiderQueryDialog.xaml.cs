/*
 * Code-behind for a modal window that asks about a new raider. The constructor builds a
 * NewRaiderQueryController from the name, class, race and join date and makes it the DataContext.
 * The OK and Cancel buttons each run the controller's matching command before the window closes.
 */
using System;
using System.Windows;
using ZentaRen.HeadCounter.Data.Common;
using StructureMap;
using ZentaRen.HeadCounter.Services;
using ZentaRen.HeadCounter.ViewModels;

namespace ZentaRen.HeadCounter.Dialogs
{
    /// <summary>
    /// Interaction logic for NewRaiderQueryDialog.xaml
    /// </summary>
    public partial class NewRaiderQueryDialog : Window
    {
        public NewRaiderQueryDialog(string name, 
            CharacterClass characterClass,
            CharacterRace characterRace,
            DateTime joined)
        {
            InitializeComponent();

            Controller = new NewRaiderQueryController(name, characterClass, characterRace, joined);
        }

        /// <summary>
        /// Read back from DataContext with an as cast, so it returns null if the DataContext is
        /// replaced by something else.
        /// </summary>
        public NewRaiderQueryController Controller
        {
            get { return DataContext as NewRaiderQueryController; }
            set { DataContext = value; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Controller.OkCommand.Execute(null);
            // Setting DialogResult closes the window and makes ShowDialog return true; the OK
            // command has already run by then.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Controller.CancelCommand.Execute(null);
            Close();
        }
    }
}
