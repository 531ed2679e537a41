/*
 * Turns a raid, one raider, or a list of raiders into forum text through one ForumRaiderPosting
 * and one ForumRaidPosting, both built on the same formatter. Every result is placed on the
 * Windows clipboard for pasting rather than sent anywhere.
 */
using System.Windows;
using System.Collections.Generic;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Data.Interfaces;

namespace ZentaRen.HeadCounter.Services.Forums
{
	public class ForumPostingService : IForumPostingService
	{
		private ForumRaidPosting _forumRaidPosting;
		private ForumRaiderPosting _raiderPosting;

		public ForumPostingService(IForumFormatter format)
		{
			_raiderPosting = new ForumRaiderPosting(format);
			_forumRaidPosting = new ForumRaidPosting(format);
		}

		public void PostGuildSummary(IEnumerable<Raider> raiders)
		{
			string post = "";
			// Concatenating per-raider summaries works because each Generate call resets the
			// shared post state first.
			raiders.ForEach(r => post += _raiderPosting.Generate(r));
			Clipboard.SetDataObject(post);
		}

		public void PostRaid(Raid raid)
		{
			Clipboard.SetDataObject(_forumRaidPosting.Generate(raid));
		}

		public void PostRaider(Raider raider)
		{
			Clipboard.SetDataObject(_raiderPosting.GenerateAll(raider));
		}

		public void PostRaiderGear(Raider raider)
		{
			Clipboard.SetDataObject(_raiderPosting.GenerateGear(raider));
		}

		public void PostRaiderAttendance(Raider raider)
		{
			Clipboard.SetDataObject(_raiderPosting.GenerateHistory(raider));
		}
	}
}
