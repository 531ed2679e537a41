/*
 * Uploads the files in the HTML directory, then the main data archive if it exists, to an FTP
 * location taken from user options, on a BackgroundWorker thread. RunPublishingServiceAsync
 * attaches the progress and completion handlers just before starting a run. Those handlers
 * re-raise BackgroundWorker's events as this service's own events, with this object as sender. On
 * completion they detach themselves again. Each progress report carries a two-string array: a
 * status line and a detail line.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.Utilities;
using StructureMap;
using System.IO;

namespace ZentaRen.HeadCounter.Services.Publishers
{
	public class Publisher : BackgroundWorker, IPublishingService
	{
		/// <summary>
		/// Options are resolved once from the StructureMap container when the class is first used,
		/// so every instance shares them.
		/// </summary>
		private static readonly IUserOptions UserOptions = ObjectFactory.GetInstance<IUserOptions>();

		public Publisher() 
		{
			// Without this flag, the ReportProgress calls in PublishWebsite would throw
			// InvalidOperationException.
			WorkerReportsProgress = true;
			DoWork += PublishWebsite;
		}

		public void RunPublishingServiceAsync()
		{
			// Starting while busy would make RunWorkerAsync throw, so a second request during a
			// run is ignored, and no duplicate handlers are attached.
			if (!IsBusy)
			{
				ProgressChanged += PublishingProgressChanged;
				RunWorkerCompleted += PublishingRunWorkerCompleted;
				RunWorkerAsync();
			}
		}

		private void PublishWebsite(object sender, DoWorkEventArgs e)
		{
			ReportProgress(0, new[] { "Connecting to website " + UserOptions.FTPDomain, "" });
			var ftpClient = new SimpleFTPClient(UserOptions.FTPDomain, new System.Net.NetworkCredential(UserOptions.FTPUserName, UserOptions.FTPPassword));
			var websiteFiles = Directory.GetFiles(Constants.HtmlDirectory);
			var uploadLocation = new Uri("ftp://" + ftpClient.HostId + UserOptions.FTPPath);
			// Each file advances progress by an equal share; with 4 files the step is 25, giving
			// reports of 25, 50, 75 and 100.
			var progressStep = 100.0/websiteFiles.Count();
			double progressPercent = 0;


			foreach (var websiteFile in websiteFiles)
			{
				var localFileName = Path.GetFileName(websiteFile);
				progressPercent += progressStep;
				// Progress is reported before each upload starts, so the detail line names the
				// file currently being sent.
				ReportProgress((int)progressPercent, new[] { "Connected to " + ftpClient.HostId, "Uploading " + localFileName });
				ftpClient.UploadFile(websiteFile, uploadLocation);
			}

			// The archive upload is reported at a fixed 98 percent, whatever the file loop last
			// reported.
			ReportProgress(98, new[] { "Connected to " + ftpClient.HostId, "Uploading Data backup" });
			if (File.Exists(Constants.MainArchivePathName))
			{
				ftpClient.UploadFile(Constants.MainArchivePathName, uploadLocation);
			}
			ReportProgress(100, new[] { "Upload Complete", "" });
		}

		public bool IsWorking()
		{
			return IsBusy;
		}

        public event EventHandler<RunWorkerCompletedEventArgs> PublishingServiceCompleted;

        public event EventHandler<ProgressChangedEventArgs> PublishingServiceProgressChanged;

		private void PublishingProgressChanged(object sender, ProgressChangedEventArgs e)
		{
            if (PublishingServiceProgressChanged != null)
            {
                PublishingServiceProgressChanged(this, e);
            }
		}

		private void PublishingRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
            if (PublishingServiceCompleted != null)
            {
                PublishingServiceCompleted(this, e);
            }
            // Detaching here keeps handlers from piling up, since each start attaches them again
            // and would otherwise raise every event once per earlier run.
            ProgressChanged -= PublishingProgressChanged;
            RunWorkerCompleted -= PublishingRunWorkerCompleted;
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detaching the work handler releases the subscription made in the constructor.
            DoWork -= PublishWebsite;
        }
	}
}
