/*
 * Maps each character class to a "#RRGGBB" colour string through two static lookup tables, read by
 * extension methods on CharacterClass. One table holds the standard colour; the other holds a
 * contrast variant that differs for five classes.
 */
using System.Collections.Generic;

namespace ZentaRen.HeadCounter.Data.Common
{
	public static class Warcraft
	{
		/// <summary>
		/// Holds ten entries, one per class listed. The indexer below throws KeyNotFoundException
		/// for any class value not present here.
		/// </summary>
		private static readonly Dictionary<CharacterClass, string> _colourLookup =
			new Dictionary<CharacterClass, string>
				{
					{CharacterClass.Deathknight, "#C41F3B"},
					{CharacterClass.Druid, "#FF7D0A"},
					{CharacterClass.Hunter, "#ABD473"},
					{CharacterClass.Mage, "#69CCF0"},
					{CharacterClass.Paladin, "#F58CBA"},
					{CharacterClass.Priest, "#FFFFFF"},
					{CharacterClass.Rogue, "#FFF569"},
					{CharacterClass.Shaman, "#2459FF"},
					{CharacterClass.Warlock, "#9482CA"},
					{CharacterClass.Warrior, "#C79C6E"},
				};

		/// <summary>
		/// Uses the same keys as _colourLookup. Hunter, Priest, Rogue, Warlock and Warrior get
		/// different strings here; the other five reuse the standard value.
		/// </summary>
		private static readonly Dictionary<CharacterClass, string> _contrastColourLookup =
			new Dictionary<CharacterClass, string>
				{
					{CharacterClass.Deathknight, "#C41F3B"},
					{CharacterClass.Druid, "#FF7D0A"},
					{CharacterClass.Hunter, "#007241"},
					{CharacterClass.Mage, "#69CCF0"},
					{CharacterClass.Paladin, "#F58CBA"},
					{CharacterClass.Priest, "#000000"},
					{CharacterClass.Rogue, "#FFCF00"},
					{CharacterClass.Shaman, "#2459FF"},
					{CharacterClass.Warlock, "#41046F"},
					{CharacterClass.Warrior, "#A68700"},
				};

		/// <summary>
		/// Uses the dictionary indexer, so an unmapped enum value throws instead of returning null.
		/// </summary>
		public static string ClassColourString(this CharacterClass wowClass)
		{
			return _colourLookup[wowClass];
		}

		/// <summary>
		/// Fails in the same way as ClassColourString for an unmapped class.
		/// </summary>
		public static string ClassContrastColourString(this CharacterClass wowClass)
		{
			return _contrastColourLookup[wowClass];
		}

	}
}
