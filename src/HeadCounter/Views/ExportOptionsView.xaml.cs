/*
 * Code-behind that, on initialisation, creates an ExportOptionsViewModel, makes it the DataContext
 * and initialises it. ViewModel gives typed access to DataContext and returns null if DataContext
 * holds anything else.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZentaRen.HeadCounter.ViewModels;

namespace ZentaRen.HeadCounter.Views
{
	public partial class ExportOptionsView : System.Windows.Controls.UserControl
	{
		public ExportOptionsView()
		{
			this.InitializeComponent();
		}

		public ExportOptionsViewModel ViewModel
		{
			get { return this.DataContext as ExportOptionsViewModel; }
			set { this.DataContext = value; }
		}

		private void OptionsExportInitialized(object sender, EventArgs e)
		{
			ViewModel = new ExportOptionsViewModel();
			// Initialise is called after assignment, reading the model back through DataContext.
			ViewModel.Initialise();
		}
	}
}
