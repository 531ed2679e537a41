/*
 * Updates a raider from armoury character XML. It stores the raider in a field, then walks each
 * element under characterTab/items and adds that element's id attribute to the raider as gear.
 */
using System;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Data.Interfaces;
using System.Xml.Linq;

namespace ZentaRen.HeadCounter.Data.Parsers
{
	public class CharacterXmlParser
	{
		/// <summary>
		/// Set by each UpdateCharacter call and read by ParseItem, so one instance must not update
		/// two raiders at the same time.
		/// </summary>
		private Raider _raider;

		public void UpdateCharacter(Raider raider, XElement armouryData)
		{
			_raider = raider;
			// Both child elements must exist, because a missing one makes Element return null and
			// the next call throws NullReferenceException.
			ParseTalentSpec(armouryData.Element("characterTab").Element("talentSpecs"));
			ParseItems(armouryData.Element("characterTab").Element("items"));
		}

		private void ParseItems(XElement items)
		{
			items.Elements().ForEach(ParseItem);
		}

		private void ParseItem(XElement item)
		{
			// Each item element needs an id attribute whose value Convert.ToInt32 can parse;
			// otherwise this throws.
			int id = Convert.ToInt32(item.Attribute("id").Value);
			_raider.AddGear(id, false);
		}

		private void ParseTalentSpec(XElement talents)
		{
		}
	}
}
