/*
 * Serializable record of raids sorted by date, plus the date that counts as week one.
 */
using System;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Data.Domain
{
    [Serializable]
    public class RaidHistory
    {
        public SerializableSortedList<DateTime, Raid> RaidsDictionary;

        public DateTime WeekOneDate { get; set; }
    }
}
