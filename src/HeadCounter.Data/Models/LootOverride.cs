/*
 * Serializable record pairing an item id with a replacement item level and slot.
 */
using System;
using ZentaRen.HeadCounter.Data.Common;

namespace ZentaRen.HeadCounter.Data.Models
{
	[Serializable]
	public class LootOverride
	{
		public int id { get; set; }
		public int iLevel { get; set; }
		public LootSlot Slot { get; set; }
	}
}
