/*
 * Runs queued item and character downloads on a BackgroundWorker thread and passes each downloaded
 * XML element to listeners through its own events. Callers queue work with EnqueueGetItem or
 * EnqueueGetCharacter, which hand it to the matching requester in _requesters, and then call
 * RunArmouryServiceAsync. Download keeps looping over the requesters until a pass finds none with
 * queued work. The progress and completion relays are attached at each start and detached when the
 * run completes, so handlers never pile up across runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using HeadCounter.Armourer.Base;
using HeadCounter.Armourer.Requesters;

namespace HeadCounter.Armourer
{
    public class ArmouryService : BackgroundWorker, IArmouryService 
    {
        /// <summary>
        /// Download is wired to DoWork once, here, and Dispose unhooks it.
        /// </summary>
        public ArmouryService()
        {
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            DoWork += Download;
        }
        #region private fields

        /// <summary>
        /// The enqueue methods cast each entry to its concrete class, so each key must map to the
        /// requester of that type.
        /// </summary>
        private readonly Dictionary<RequesterDataType, WebRequester> _requesters = new Dictionary<RequesterDataType, WebRequester>
                                                                                       {
                                                                                           { RequesterDataType.Item, new Itemiser() },
                                                                                           { RequesterDataType.Character, new Census() }
                                                                                       };
        #endregion

        #region Implementation of IArmouryService

        public void RunArmouryServiceAsync()
        {
            // While a run is active the call does nothing, which keeps the relays from being
            // attached twice. Work queued meanwhile is still picked up if the running loop has not
            // yet ended.
            if (!IsBusy)
            {
                ProgressChanged += ArmourerProgressChanged;
                RunWorkerCompleted += ArmourerRunWorkerCompleted;
                RunWorkerAsync();
            }
        }

        public bool IsWorking()
        {
            var result = false;
            // Reports queued work only, whether or not the worker is currently running.
            _requesters.Values.ForEach(req => { if (req.HasWork()) result = true; });
            return result;
        }

        public event EventHandler<ProgressChangedEventArgs> ArmouryServiceProgressChanged;
        public event EventHandler<RunWorkerCompletedEventArgs> ArmouryServiceCompleted;

        private void ArmourerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ArmouryServiceProgressChanged != null)
            {
                ArmouryServiceProgressChanged(this, e);
            }
        }
        
        private void ArmourerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ArmouryServiceCompleted != null)
            {
                ArmouryServiceCompleted(this, e);
            }
            // Detaching here lets the next RunArmouryServiceAsync attach the relays again without
            // duplicates.
            ProgressChanged -= ArmourerProgressChanged;
            RunWorkerCompleted -= ArmourerRunWorkerCompleted;
        }

        public void EnqueueGetItem(int itemId)
        {
            var req = (_requesters[RequesterDataType.Item] as Itemiser);
            req.EnqueueGetItem(itemId);
        }

        public event EventHandler<ItemDataDownloadedEventArgs> ItemDataDownloaded;

        public void EnqueueGetCharacter(WowRegion region, string realm, string name)
        {
            var req = (_requesters[RequesterDataType.Character] as Census);
            req.EnqueueGetCharacter(new CharacterIdentity(region, realm, name));
        }

        public event EventHandler<CharacterDataDownloadedEventArgs> CharacterDownloaded;

        #endregion

        /* Background task to perform downloads
         */
        private void Download(object sender, DoWorkEventArgs e)
        {
            // Each pass asks every requester for one element. Another pass follows only if some
            // requester succeeded in this one.
            var hasWork = true;
            while (hasWork)
            {
                hasWork = false;
                _requesters.Values.ForEach(
                    req =>
                    {
                        if (req.HasWork())
                        {
                            // RequestData dequeues one entry and returns null when the download or
                            // parse produced nothing.
                            var elem = req.RequestData(this);
                            if (elem != null)
                            {
                                // The download events are raised directly on the worker thread,
                                // not through ReportProgress, so their handlers run off the UI
                                // thread.
                                if(req.GetDataType() == RequesterDataType.Item)
                                {
                                    RaiseItemDownloadEvent(elem);
                                } else if (req.GetDataType() == RequesterDataType.Character)
                                {
                                    RaiseCharacterDownloadEvent(elem);
                                }
                            }
                            else
                            {
                                // The return leaves only this requester's lambda. Later requesters
                                // still run in this pass, and e.Result stays 1, so the success
                                // report below is skipped.
                                ReportProgress(100, "Error downloading");
                                e.Result = 1;
                                return;
                            }
                            hasWork = true;
                        }
                    });
            }
            // Result is still null only when no requester returned null during the whole run.
            if (e.Result == null)
            {
                ReportProgress(100, "Downloading completed");
                e.Result = 0;
            }
        }

        private void RaiseItemDownloadEvent(System.Xml.Linq.XElement xml)
        {
            if (ItemDataDownloaded != null)
            {
                ItemDataDownloaded(this, new ItemDataDownloadedEventArgs(xml));
            }
        }

        private void RaiseCharacterDownloadEvent(System.Xml.Linq.XElement xml)
        {
            if (CharacterDownloaded != null)
            {
                CharacterDownloaded(this, new CharacterDataDownloadedEventArgs(xml));
            }
        }

        /* Clean up resources if the object is disposed
         */
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            DoWork -= Download;
        }
    }
}
