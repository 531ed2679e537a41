/*
 * Contract for the download service. Callers queue items or characters and start a run, then
 * receive each downloaded XML element, the progress text and the completion through events.
 * IsWorking reports whether queued work remains.
 */
using System;
using System.ComponentModel;
using HeadCounter.Armourer.Base;

namespace HeadCounter.Armourer
{
    public interface IArmouryService
    {
        void EnqueueGetItem(int itemId);
        event EventHandler<ItemDataDownloadedEventArgs> ItemDataDownloaded;

        void EnqueueGetCharacter(WowRegion region, string realm, string name);
        event EventHandler<CharacterDataDownloadedEventArgs> CharacterDownloaded;

        void RunArmouryServiceAsync();
        event EventHandler<RunWorkerCompletedEventArgs> ArmouryServiceCompleted;
        event EventHandler<ProgressChangedEventArgs> ArmouryServiceProgressChanged;
        bool IsWorking();
    }
}
