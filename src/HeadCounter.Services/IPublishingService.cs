/*
 * Contract for a background publishing job that reports progress and completion and can be asked
 * whether it is running.
 */
using System;
using System.ComponentModel;

namespace ZentaRen.HeadCounter.Services
{
	public interface IPublishingService
	{
        event EventHandler<RunWorkerCompletedEventArgs> PublishingServiceCompleted;
        event EventHandler<ProgressChangedEventArgs> PublishingServiceProgressChanged;
        void RunPublishingServiceAsync();
		bool IsWorking();
	}
}
