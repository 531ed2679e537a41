/*
 * Extension methods that place a date in a week. GetWeekStart and the region-based GetWeekNumber
 * key off each region's first weekday (US Tuesday, EU Wednesday). The parameterless GetWeekNumber
 * counts whole weeks from the week-one date of the IRaidHistory resolved from the container.
 */
using System.Collections.Generic;
using System.Globalization;
using HeadCounter.Armourer.Base;
using ZentaRen.HeadCounter.Data.Interfaces;
using StructureMap;

namespace ZentaRen.HeadCounter.Data.Common
{
    public static class RaidDateHelper
    {
        /// <summary>
        /// A region without an entry here makes every indexer lookup below throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<WowRegion, System.DayOfWeek> WeekStartDays = new Dictionary<WowRegion, System.DayOfWeek>
        {
            {WowRegion.US, System.DayOfWeek.Tuesday},
            {WowRegion.EU, System.DayOfWeek.Wednesday}
        };

        public static System.DateTime GetWeekStart(this System.DateTime dateTime, WowRegion region)
        {
            // Steps back one day at a time, at most six times, and keeps the time of day. A date
            // already on the start weekday comes back unchanged.
            while (dateTime.DayOfWeek != WeekStartDays[region])
                dateTime = dateTime.AddDays(-1);

            return dateTime;
        }

        public static int GetWeekNumber(this System.DateTime dateTime, WowRegion region)
        {
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            return cultureInfo.Calendar.GetWeekOfYear(dateTime, CalendarWeekRule.FirstFullWeek, WeekStartDays[region]); 
        }

        public static int GetWeekNumber(this System.DateTime dateTime)
        {
            IRaidHistory history = ObjectFactory.GetInstance<IRaidHistory>();

            System.DateTime weekOne = history.WeekOneDate;

            while (dateTime.DayOfWeek != weekOne.DayOfWeek)
                dateTime = dateTime.AddDays(-1);

            // After the loop both dates share a weekday, so the day count divides by 7. For
            // example, week one on Tuesday the 5th and Thursday the 21st: the date aligns to the
            // 19th, 14 days later, which is week 2.
            return (dateTime - weekOne).Days/7;
        }
    }
}
