/*
 * Plain records of a raider's history: per-raid summaries with the loot won, each drop with a
 * breakdown text and a value, and history lines that add attendance. They raise no change notices,
 * and only the ObservableCollection in LootWon reports its own changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class RaiderRaidSummary
    {
        public DateTime Date { get; set; }
        public bool Optional { get; set; }
        public string Location { get; set; }
        public ObservableCollection<LootDropSummary> LootWon { get; set; }
    }

    public class LootDropSummary
    {
        public LootItem Item { get; set; }
        public string Breakdown { get; set; }
        public double Value { get; set; }
    }

    public class RaiderRaidHistoryLine
    {
        public DateTime Date { get; set; }
        public bool Optional { get; set; }
        public bool Attended { get; set; }
        public string Location { get; set; }
        public IEnumerable<LootItem> LootWon { get; set; }
    }
}
