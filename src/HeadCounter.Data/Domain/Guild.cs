/*
 * Serializable guild record holding a roster of raiders keyed by string, and precomputed means for
 * loot count, value, rate, weighted rate and priority over short, long and lifetime periods, plus
 * two standard deviations. It only stores these values and computes none of them.
 */
using System;
using System.Xml.Serialization;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Data.Domain
{
	[Serializable]
	public class Guild
	{
		/// <summary>
		/// This is a public field, not a property, and XmlSerializer writes it as a child element.
		/// </summary>
		public SerializableSortedList<string, Raider> Roster;

		/// <summary>
		/// Written as an XML attribute of the guild element rather than as a child element.
		/// </summary>
		[XmlAttribute]
		public string Name { get; set; }

		public double ShortPeriodLootCountMean { get; set; }
		public double ShortPeriodLootValueMean { get; set; }
		public double ShortPeriodLootRateMean { get; set; }
		public double ShortPeriodWeightedLootRateMean { get; set; }
		/// <summary>
		/// Nullable, unlike the other means, so a priority mean can be left unset.
		/// </summary>
		public double? ShortPeriodLootPriorityMean { get; set; }

		public double LongPeriodLootCountMean { get; set; }
		public double LongPeriodLootValueMean { get; set; }
		public double LongPeriodLootRateMean { get; set; }
		public double LongPeriodWeightedLootRateMean { get; set; }
		public double? LongPeriodLootPriorityMean { get; set; }

		public double LifetimeLootCountMean { get; set; }
		public double LifetimeLootValueMean { get; set; }
		public double LifetimeLootRateMean { get; set; }
		public double LifetimeWeightedLootRateMean { get; set; }
		public double? LifetimeLootPriorityMean { get; set; }

		// "Stats"
		public double LootRateStdDev { get; set; }
		public double WeightedLootRateStdDev { get; set; }
	}
}
