/*
 * Works out each raider's attendance as a fraction from 0 to 1 over three raid windows supplied by
 * the base class: a short period, a long period and the raider's lifetime. Each window is scored
 * twice, once with only the required raids and once with the optional raids included. The base
 * class's Execute runs Initialise to build the windows before Process is called for any raider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services.Calculators;

namespace ZentaRen.HeadCounter.Services
{
    public class AttendanceCalculator : PeriodicCalculation
    {
        public AttendanceCalculator(int shortPeriod, int longPeriod) : base(shortPeriod, longPeriod)
        {}

        public AttendanceCalculator(int shortPeriod, int longPeriod, int endWeek) : 
            base(shortPeriod, longPeriod, endWeek)
        {}

        /// <summary>
        /// Fills all six attendance properties, so callers can read any of them after one Execute.
        /// </summary>
        protected override void Process(Raider raider)
        {
            raider.ShortPeriodAttendance    = CalculateAttendance(raider, ShortRaidingPeriod, false);
            raider.ShortPeriodAllAttendance = CalculateAttendance(raider, ShortRaidingPeriod, true);

            raider.LongPeriodAttendance     = CalculateAttendance(raider, LongRaidingPeriod, false);
            raider.LongPeriodAllAttendance  = CalculateAttendance(raider, LongRaidingPeriod, true);

            raider.LifetimeAttendance       = CalculateAttendance(raider, LifetimeRaidingPeriod, false);
            raider.LifetimeAllAttendance    = CalculateAttendance(raider, LifetimeRaidingPeriod, true);
        }

        /// <summary>
        /// The raids are first narrowed to those on or after the raider's join date, and optional
        /// raids are dropped unless asked for. A raid counts as attended if the raider is among its
        /// identities or its extra attendees. For example, 6 of 8 raids attended gives 0.75.
        /// </summary>
        private double CalculateAttendance(Raider raider, IEnumerable<Raid> raidingPeriod, Boolean includingOptionalRaids)
        {
            var raids = GetAdjustedRaidingPeriod(raider, raidingPeriod, includingOptionalRaids);

            Int32 totalRaids    = raids.Count();
            Int32 attendedRaids = raids.Where(r => r.RaiderIdentities.Contains(raider.Identity) || 
                                                   r.ExtraAttendees.Contains(raider.Identity)).Count();

            // Returning early when nothing was attended also covers an empty window, where
            // totalRaids is 0 and the division would give NaN.
            if (attendedRaids == 0) return 0;
            return (double)attendedRaids / totalRaids;
        }
    }
}
