/*
 * Backs the main window: the upper-cased guild name, a status message driven by armoury service
 * progress events, and commands to exit, export HTML or Lua, export both, publish and sync.
 * Services and data come from StructureMap's ObjectFactory; static fields are resolved once per
 * type, the others once per instance. Publishing events are attached when a publish starts and
 * detached when it completes, so each run pairs one subscription with one removal.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZentaRen.HeadCounter.Commands;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Services;
using StructureMap;

namespace ZentaRen.HeadCounter.ViewModels
{
   public class HeadCounterViewModel : ViewModelBase
	{
        /// <summary>
        /// Resolved when the instance's field initializers run, before the constructor body.
        /// </summary>
        readonly IHeadCounterService _headCounterService = ObjectFactory.GetInstance<IHeadCounterService>();

        public HeadCounterViewModel()
		{
		}

        public string GuildName
        {
            // ToUpper throws if GuildName is null.
            get { return Options.GuildName.ToUpper(); }
        }

        #region Tidy up

        /// <summary>
        /// These two handlers must be removed in UnsubscribeEvents exactly as added here, or the
        /// service keeps this instance alive and updating.
        /// </summary>
        protected override void SubscribeEvents()
        {
            ArmouryService.ArmouryServiceProgressChanged += ArmouryServiceProgressChanged;
            ArmouryService.ArmouryServiceCompleted += ArmouryServiceCompleted;
        }

        protected override void UnsubscribeEvents()
        {
            ArmouryService.ArmouryServiceProgressChanged -= ArmouryServiceProgressChanged;
            ArmouryService.ArmouryServiceCompleted -= ArmouryServiceCompleted;
        }
        
        #endregion

        void ArmouryServiceProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // UserState is cast to string: a null state gives a null message, and any other type
            // throws InvalidCastException.
            StatusMessage = (string)e.UserState;
            StatusMessageActive = true;
        }

        void ArmouryServiceCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The completion handler ignores e.Error and e.Cancelled, so the status clears the
            // same way on success, failure or cancellation.
            StatusMessage = "";
            StatusMessageActive = false;
        }

		#region Command Members

		private bool _statusMessageActive;

		public bool StatusMessageActive
		{
			get { return _statusMessageActive; }
			set { _statusMessageActive = value; OnPropertyChanged("StatusMessageActive"); }
		}

		string _statusMessage;
		public string StatusMessage
		{
			get { return _statusMessage; }
			set { _statusMessage = value; OnPropertyChanged("StatusMessage"); }
		}

		#endregion

		#region Commands

		DelegateCommand _exitCommand;
		/// <summary>
		/// Created on first access and cached, so bindings always get the same command instance.
		/// </summary>
		public ICommand ExitCommand
		{
			get
			{
				if (_exitCommand == null)
				{
					_exitCommand = new DelegateCommand(Exit);
				}
				return _exitCommand;
			}
		}

		private void Exit()
		{
			// Saving comes first; if Save throws, Shutdown is never reached.
			_headCounterService.Save();
			Application.Current.Shutdown();
		}

        DelegateCommand _exportHtmlCommand;
        public ICommand ExportHtmlCommand
        {
            get
            {
                if (_exportHtmlCommand == null)
                {
                    _exportHtmlCommand = new DelegateCommand(ExportHtml, CanExportHtml);
                }
                return _exportHtmlCommand;
            }
        }

        private void ExportHtml()
        {
            ObjectFactory.GetInstance<IExportService>().Export(ExportType.Html);
        }

        private bool CanExportHtml()
        {
            return RaidHistory.HasRaids;
        }

        DelegateCommand _exportLuaCommand;
        public ICommand ExportLuaCommand
        {
            get
            {
                if (_exportLuaCommand == null)
                {
                    _exportLuaCommand = new DelegateCommand(ExportLua, CanExportLua);
                }
                return _exportLuaCommand;
            }
        }

        private void ExportLua()
        {
            ObjectFactory.GetInstance<IExportService>().Export(ExportType.Lua);
        }

        private bool CanExportLua()
        {
            // Lua export also needs the HeadCounter directory to exist at the moment the check
            // runs.
            return System.IO.Directory.Exists(UserOptions.HeadCounterPath) && RaidHistory.HasRaids;
        }

        DelegateCommand _exportAllCommand;
        public ICommand ExportAllCommand
        {
            get
            {
                if (_exportAllCommand == null)
                {
                    _exportAllCommand = new DelegateCommand(ExportAll, CanExportAll);
                }
                return _exportAllCommand;
            }
        }

        private void ExportAll()
        {
            // HTML runs before Lua, each with a freshly resolved export service; if the HTML
            // export throws, the Lua export does not run.
            ExportHtml();
            ExportLua();
        }

        private bool CanExportAll()
        {
            // Enabled only when both checks pass, which means raids exist and the HeadCounter
            // directory exists.
            return CanExportHtml() && CanExportLua();
        }

        DelegateCommand _publishCommand;
        public ICommand PublishCommand
        {
            get
            {
                if (_publishCommand == null)
                {
                    _publishCommand = new DelegateCommand(Publish, CanPublish);
                }
                return _publishCommand;
            }
        }

        private void Publish()
        {
            // Handlers are added per run and removed in PublishingServiceCompleted, so repeated
            // publishes don't stack handlers.
            PublishingService.PublishingServiceProgressChanged += PublishingServiceProgressChanged;
            PublishingService.PublishingServiceCompleted += PublishingServiceCompleted;
            PublishingService.RunPublishingServiceAsync();
        }

        private bool CanPublish()
        {
            // Disabled while a publish is still running or while any FTP setting is missing.
            return IsFTPSetup() && !PublishingService.IsWorking();
        }

        private bool IsFTPSetup()
        {
            // All four FTP settings must be non-null and non-empty; a value of only spaces still
            // passes.
            return !string.IsNullOrEmpty(UserOptions.FTPDomain) && !string.IsNullOrEmpty(UserOptions.FTPUserName)
                   && !string.IsNullOrEmpty(UserOptions.FTPPassword) && !string.IsNullOrEmpty(UserOptions.FTPPath);
        }

        void PublishingServiceProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
        }

        void PublishingServiceCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Detaching here keeps the next Publish from adding a second copy of each handler.
            PublishingService.PublishingServiceProgressChanged -= PublishingServiceProgressChanged;
            PublishingService.PublishingServiceCompleted -= PublishingServiceCompleted;
        }

		#region Break

		DelegateCommand _synchCommand;
		public ICommand SynchCommand
		{
			get
			{
				if (_synchCommand == null)
				{
					_synchCommand = new DelegateCommand(Sync, CanSync);
				}
				return _synchCommand;
			}
		}

		private void Sync()
		{
		}

		private bool CanSync()
		{
			// Always false, so the command stays disabled and the empty Sync is never run through
			// it.
			return false;
		}

		#endregion
		#endregion

        #region Services

        /// <summary>
        /// Static, so every instance of this view model shares one options object.
        /// </summary>
        static readonly IOptions Options = ObjectFactory.GetInstance<IOptions>();
        readonly global::HeadCounter.Armourer.IArmouryService ArmouryService = ObjectFactory.GetInstance<global::HeadCounter.Armourer.IArmouryService>();
        readonly IPublishingService PublishingService = ObjectFactory.GetInstance<IPublishingService>();

        #endregion

        #region Data

        /// <summary>
        /// Static like Options and resolved only once per type.
        /// </summary>
        static readonly IUserOptions UserOptions = ObjectFactory.GetInstance<IUserOptions>();

        readonly IRaidHistory RaidHistory = ObjectFactory.GetInstance<IRaidHistory>();
		
		#endregion
	}
}
