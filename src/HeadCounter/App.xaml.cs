/*
 * Starts the application: it hooks the fatal-error handlers, creates the data folders, configures
 * the StructureMap container, initialises the head-counter service and shows the main window. On
 * exit it backs up the XML data and logs the shutdown. The container must be configured before any
 * ObjectFactory.GetInstance call, so InitialiseContainers runs before the first log write and
 * before the service starts.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using ZentaRen.Base;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Services;
using ZentaRen.HeadCounter.Views;
using ZentaRen.HeadCounter.ViewModels;
using StructureMap;


namespace ZentaRen.HeadCounter
{
    public partial class App
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            // Handlers are attached first so that failures during the later startup steps reach
            // them.
            DispatcherUnhandledException += AppDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += UnhandledException;
            
            EnsureDirectoriesExist();
            InitialiseContainers();

            ObjectFactory.GetInstance<ILog<App>>().Info("HeadCounter started " + DateTime.Now);

            ObjectFactory.GetInstance<IHeadCounterService>().Initialise();

            // The view model is assigned and initialised before Show, so the window first appears
            // with a prepared model.
            var headCounterView = new HeadCounterView() { ViewModel = new HeadCounterViewModel() };
            headCounterView.ViewModel.Initialise();
            headCounterView.Show();
        }


        /// <summary>
        /// Each folder is created only when it is absent, and CreateDirectory also creates any
        /// missing parent folders.
        /// </summary>
        private void EnsureDirectoriesExist()
        {
            if (!Directory.Exists(Constants.XmlDirectory))
                Directory.CreateDirectory(Constants.XmlDirectory);
            if (!Directory.Exists(Constants.HtmlDirectory))
                Directory.CreateDirectory(Constants.HtmlDirectory);
        }


        private void InitialiseContainers()
        {
            // Both registries are combined into the one global container that every later
            // GetInstance call resolves through.
            ObjectFactory.Initialize(x =>
                                         {
                                             x.AddRegistry<HeadCounterRegistry>();
                                             x.AddRegistry<DataRegistry>();
                                         });
        }        

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // The backup runs before the exit message is logged, so that message follows the
            // archive step.
            AutoBackup();

            ObjectFactory.GetInstance<ILog<App>>().Info("HeadCounter exited normally " + DateTime.Now);
        }


        private void AutoBackup()
        {
            var backupService = ObjectFactory.GetInstance<IBackupService>();

            // The archive is written into the same folder as the data it packs, and the wildcard
            // picks out the XML files there.
            backupService.ArchiveLocation = Constants.XmlDirectory;
            backupService.DataLocation = Constants.XmlDirectory;
            backupService.DataWildcard = @"/*.xml";
            backupService.ArchiveName = Constants.MainArchiveName;

            backupService.Backup();
        }


        /// <summary>
        /// This fires for unhandled exceptions on any thread, and the runtime ends the process
        /// afterwards, so the handler only logs, tells the user and asks for shutdown.
        /// </summary>
        private void UnhandledException(Object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var ex = (Exception)e.ExceptionObject;
                var logger = ObjectFactory.GetInstance<ILog<App>>();
                logger.Fatal(string.Format("Unhandled exception detected, closing application. Message: {0}", ex.Message), ex);

                MessageBox.Show(@"ZOMG! HeadCounter has stopped working.",@"Unhandled Error - Closing HeadCounter",MessageBoxButton.OK,MessageBoxImage.Error);
            }
            finally
            {
                // The finally block requests shutdown even if logging or the message box throws.
                // Dispatcher.Invoke moves the call onto the UI thread because this handler can run
                // on a worker thread, and exit code 1 marks the stop as abnormal.
                Dispatcher.Invoke(() => Shutdown(1));
            }
        }


        /// <summary>
        /// This catches exceptions raised on the UI thread. Setting Handled keeps the application
        /// running after the failure is logged instead of letting it terminate.
        /// </summary>
        private static void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var logger = ObjectFactory.GetInstance<ILog<App>>();

            logger.Fatal(string.Format("HeadCounter unhandled dispatcher exception. Message: {0}", e.Exception.Message), e.Exception);

            e.Handled = true;
        }
    }
}
