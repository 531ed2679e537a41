/*
 * Base class for calculators that need raids grouped into time windows ending at a given raid
 * week. Initialise stores three sorted raid queries in a dictionary keyed by their length in
 * weeks. Subclasses read them through the ShortRaidingPeriod, LongRaidingPeriod and
 * LifetimeRaidingPeriod properties. GetAdjustedRaidingPeriod then narrows a window to a single
 * raider. The windows only exist after Initialise, so subclasses should use them from Process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Calculators
{
    public abstract class PeriodicCalculation : Processor<Raider>
    {
        private readonly IRaidHistory RaidHistory = ObjectFactory.GetInstance<IRaidHistory>();
        private readonly Dictionary<Int32, IEnumerable<Raid>> _raidingPeriods = new Dictionary<int, IEnumerable<Raid>>();

        private readonly Int32 _shortPeriod;
        private readonly Int32 _longPeriod;
        /// <summary>
        /// Set to longPeriod + 1 only so that it makes a dictionary key separate from the long
        /// period. It is not used as a number of weeks.
        /// </summary>
        private readonly Int32 _lifetimePeriod;
        private readonly Int32 _endWeek;

        public PeriodicCalculation(Int32 shortPeriod, Int32 longPeriod)
        {
            _shortPeriod    = shortPeriod;
            _longPeriod     = longPeriod;
            _lifetimePeriod = longPeriod + 1;

            // With no end week given, the windows end at the latest week in the raid history.
            _endWeek        = RaidHistory.LatestRaidWeek;
        }

        public PeriodicCalculation(Int32 shortPeriod, Int32 longPeriod, Int32 endWeek)
        {
            _shortPeriod    = shortPeriod;
            _longPeriod     = longPeriod;
            _lifetimePeriod = longPeriod + 1;

            _endWeek        = endWeek;
        }

        protected override void Initialise()
        {
            RecordRaidPeriods(_shortPeriod);
            RecordRaidPeriods(_longPeriod);
            RecordRaidPeriods(_lifetimePeriod);
        }

        /// <summary>
        /// Dictionary.Add throws on a key that already exists, so shortPeriod must differ from both
        /// longPeriod and longPeriod + 1.
        /// </summary>
        private void RecordRaidPeriods(Int32 periodWeeks)
        {
            var raids = periodWeeks == _lifetimePeriod ? GetAllRaids() : GetRaids(periodWeeks);
            _raidingPeriods.Add(periodWeeks, raids);
        }

        private IOrderedEnumerable<Raid> GetRaids(Int32 weeks)
        {
            // Includes every raid in week _endWeek - weeks or later. For example, with end week 20
            // and 4 weeks, that is week 16 onward. The query is deferred, so it reads
            // RaidHistory.Raids each time it is enumerated.
            var raids = RaidHistory.Raids
                                    .Where(r => r.WeekNumber >= _endWeek - weeks)
                                    .OrderBy(r => r.Date);
            return raids;
        }

        private IOrderedEnumerable<Raid> GetAllRaids()
        {
            var raids = RaidHistory.Raids
                                    .OrderBy(r => r.Date);
            return raids;
        }

        protected IEnumerable<Raid> ShortRaidingPeriod
        {
            get
            {
                return _raidingPeriods[_shortPeriod];
            }
        }

        protected IEnumerable<Raid> LongRaidingPeriod
        {
            get
            {
                return _raidingPeriods[_longPeriod];
            }
        }

        protected IEnumerable<Raid> LifetimeRaidingPeriod
        {
            get
            {
                return _raidingPeriods[_lifetimePeriod];
            }
        }

        protected IEnumerable<Raid> GetAdjustedRaidingPeriod(Raider raider, IEnumerable<Raid> raidingPeriod, bool includingOptionalRaids)
        {
            IEnumerable<Raid> raids = raidingPeriod;

            // The windows are ordered by date, so First gives the earliest raid. Raids before the
            // join date are only filtered out when the raider joined after that raid.
            DateTime firstRegisteredRaid = raidingPeriod.First().Date;
            if (raider.Joined > firstRegisteredRaid)
            {
                raids = raidingPeriod.Where(r => r.Date >= raider.Joined);
            }

            if (!includingOptionalRaids)
            {
                // Applied after the join-date filter, so both filters hold together.
                raids = raids.Where(r => !r.IsOptional);
            }

            return raids;
        }
    }
}
