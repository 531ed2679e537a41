/*
 * Contract for the raid list. AddRaid and RemoveRaid pair with the RaidAdded and RaidRemoved
 * events, and on RaidRemoved HeadCounterService prunes raiders absent from every remaining raid.
 * WeekOneDate is settable, while LatestRaidWeek is read-only.
 */
using System;
using System.Collections.Generic;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Data.Interfaces
{
    public interface IRaidHistory : IPersistable
    {
        DateTime WeekOneDate { get; set; }
        int LatestRaidWeek { get; }

        bool HasRaids { get; }
        IEnumerable<Raid> Raids { get; }

        void AddRaid( Raid raid );
        void RemoveRaid( Raid raid );

        event EventHandler<RaidsHistoryChangedEventArgs> RaidAdded;
        event EventHandler<RaidsHistoryChangedEventArgs> RaidRemoved;
    }
}
