/*
 * Keeps a persisted raid history: raids keyed and sorted by date, plus the date of week one. It
 * loads the raids file when present or starts empty, and it raises events only when a raid is
 * actually added or removed. The first raid added to an empty history sets the start week from
 * that raid's date and the region option. Dirty state is a flag that only callers change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using ZentaRen.HeadCounter.Data.Interfaces;
using System.Xml.Serialization;
using ZentaRen.HeadCounter.Data.Common;
using StructureMap;
using ZentaRen.HeadCounter.Data.Domain;

namespace ZentaRen.HeadCounter.Data.Models
{
    [Serializable]
    public class RaidHistoryModel : IRaidHistory, IPersistable
    {
        private bool _isDirty;
        private RaidHistory _raidHistory;

        /// <summary>
        /// The date is the key, so the history holds one raid per DateTime value.
        /// </summary>
        private SerializableSortedList<DateTime, Raid> RaidsDictionary
        {
            get { return _raidHistory.RaidsDictionary; }
        }

        public DateTime WeekOneDate
        {
            get { return _raidHistory.WeekOneDate; }
            set { _raidHistory.WeekOneDate = value; }
        }

        public RaidHistoryModel()
        {
            if (File.Exists(Constants.RaidsFileName))
            {
                Load();
            }
            else
            {
                CreateDefault();
            }
        }

        private void CreateDefault()
        {
            _raidHistory = new RaidHistory { RaidsDictionary = new SerializableSortedList<DateTime, Raid>() };
        }

        public IEnumerable<Raid> Raids
        {
            // Returns the list's own values in ascending date order, a live view rather than a
            // copy.
            get { return RaidsDictionary.Values; }
        }

        public bool HasRaids
        {
            get { return (RaidsDictionary.Count() > 0); }
        }

        public void AddRaid(Raid raid)
        {
            // This runs before the duplicate check, so emptying the history and adding a raid
            // resets WeekOneDate from that raid.
            if (RaidsDictionary.Count == 0)
            {
                SetStartWeek(raid.Date);
            }

            // A second raid with the same Date is ignored silently, with no event.
            if (!RaidsDictionary.ContainsKey(raid.Date))
            {
                RaidsDictionary.Add(raid.Date, raid);
                OnRaidAdded(new RaidsHistoryChangedEventArgs(raid));
            }
        }

        public void RemoveRaid(Raid raid)
        {
            // Matching is by date only, so the stored raid with that Date is removed, and the
            // event carries the argument rather than the stored object.
            if (RaidsDictionary.ContainsKey(raid.Date))
            {
                RaidsDictionary.Remove(raid.Date);
                OnRaidRemoved(new RaidsHistoryChangedEventArgs(raid));
            }
        }

        public event EventHandler<RaidsHistoryChangedEventArgs> RaidAdded;

        public event EventHandler<RaidsHistoryChangedEventArgs> RaidRemoved;

        protected virtual void OnRaidAdded(RaidsHistoryChangedEventArgs e)
        {
            if (RaidAdded != null)
            {
                RaidAdded(this, e);
            }
        }

        protected virtual void OnRaidRemoved(RaidsHistoryChangedEventArgs e)
        {
            if (RaidRemoved != null)
            {
                RaidRemoved(this, e);
            }
        }

        private void SetStartWeek(DateTime firstRaidDate)
        {
            // The region is resolved from the container's IOptions at call time, so the week start
            // follows the current region setting.
            WeekOneDate = RaidDateHelper.GetWeekStart(firstRaidDate, ObjectFactory.GetInstance<IOptions>().Region);
        }

        public int LatestRaidWeek
        {
            get
            {
                // Last is the latest date because keys are sorted; on an empty history this
                // throws, so check HasRaids first.
                var latestRaid = RaidsDictionary.Last().Value;
                return RaidDateHelper.GetWeekNumber(latestRaid.Date);
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
        }

        public bool IsClean
        {
            get { return !_isDirty; }
        }

        public void SetClean()
        {
            _isDirty = false;
        }

        public void SetDirty()
        {
            _isDirty = true;
        }

        private void Load()
        {
            // Replaces the whole history, including WeekOneDate, with the file contents.
            _raidHistory = SerialisationHelper.Load<RaidHistory>(Constants.RaidsFileName);
        }

        public void Save()
        {
            SerialisationHelper.Save(Constants.RaidsFileName, _raidHistory);
        }
    }

    public class RaidsHistoryChangedEventArgs : EventArgs
    {
        public readonly Raid Raid;

        public RaidsHistoryChangedEventArgs(Raid raid)
        {
            Raid = raid;
        }
    }

}
