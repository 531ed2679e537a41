/*
 * Builds forum-post text about one raider by appending pieces to the shared _post string, using
 * the injected formatter for bold, italic, colour and item-link markup. Each public Generate
 * method first calls StartNewPost to reset _post and _commaCount, then runs section writers in a
 * fixed order and returns whatever _post holds at the end. Attendance, loot metrics and loot
 * priority each add only the items their Options flags enable, end with a newline and zero
 * _commaCount, so Separator starts the next section fresh. Options and raid history come from the
 * StructureMap container, and because the post lives in instance fields one instance can build
 * only one post at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Services.Forums
{
	public class ForumRaiderPosting
	{
		IForumFormatter format;
		/// <summary>
		/// Number of items Separator has placed on the current line; zero means the next item gets
		/// no leading separator.
		/// </summary>
		int _commaCount;
		string _post;

		/// <summary>
		/// Resolved once when the type is first used, so every instance reads the same options
		/// object.
		/// </summary>
		static readonly IOptions Options = StructureMap.ObjectFactory.GetInstance<IOptions>();

		public ForumRaiderPosting(IForumFormatter format)
		{
			this.format = format;
		}

		/// <summary>
		/// Summary only: the header and attendance items share the first line, then loot metrics
		/// and priority follow on their own lines, and a blank line closes the entry.
		/// </summary>
		public string Generate(Raider raider)
		{
			StartNewPost(raider);
			PostAttendance(raider);
			PostLootMetrics(raider);
			PostLootPriority(raider);

			_post += Environment.NewLine;

			return _post;
		}

		/// <summary>
		/// Same summary as Generate, followed by the gear list and the raid history, each section
		/// closed by an extra newline.
		/// </summary>
		public string GenerateAll(Raider raider)
		{
			StartNewPost(raider);
			PostAttendance(raider);
			PostLootMetrics(raider);
			PostLootPriority(raider);

			_post += Environment.NewLine;

			PostGear(raider);

			_post += Environment.NewLine;

			PostHistory(raider);

			_post += Environment.NewLine;

			return _post;
		}

		public string GenerateGear(Raider raider)
		{
			StartNewPost(raider);
			PostGear(raider);
			return _post;
		}

		public string GenerateHistory(Raider raider)
		{
			StartNewPost(raider);
			PostHistory(raider);
			return _post;
		}

		private void StartNewPost(Raider raider)
		{
			_commaCount = 0;
			// The header has no trailing newline, so the first attendance item continues on the
			// same line after " : ".
			_post = format.Colour(format.Bold(raider.WebSafeName), Warcraft.ClassContrastColourString(raider.Class)) + " : ";
		}

		private void PostAttendance(Raider raider)
		{
			if (Options.ShowShortPeriodAttendance)
				_post += Separator() + ShortPeriodAttendancePostlet(raider);

			if (Options.ShowLongPeriodAttendance)
				_post += Separator() + LongPeriodAttendancePostlet(raider);

			if (Options.ShowLifetimeAttendance)
				_post += Separator() + LifetimeAttendancePostlet(raider);

			if (Options.ShowShortPeriodAllAttendance)
				_post += Separator() + ShortPeriodAllAttendancePostlet(raider);

			if (Options.ShowLongPeriodAllAttendance)
				_post += Separator() + LongPeriodAllAttendancePostlet(raider);

			if (Options.ShowLifetimeAllAttendance)
				_post += Separator() + LifetimeAllAttendancePostlet(raider);

			_post += Environment.NewLine;
			// Resetting here means the next section's first item gets no leading ", ".
			_commaCount = 0;
		}

		private void PostLootMetrics(Raider raider)
		{
			if (Options.ShowShortPeriodLootCount)
				_post += Separator() + format.Italic(" 6wk Items = " + string.Format("{0}", raider.ShortPeriodLootCount));

			if (Options.ShowShortPeriodLootRate)
				_post += Separator() + format.Italic(" 6wk Rate = " + string.Format("{0:F2}", raider.ShortPeriodLootRate));

			if (Options.ShowShortPeriodWeightedLootRate)
				_post += Separator() + format.Italic(" 6wk Weighted Rate = " + string.Format("{0:F2}", raider.ShortPeriodWeightedLootRate));

			if (Options.ShowLongPeriodLootCount)
				_post += Separator() + format.Italic(" 12wk Items = " + string.Format("{0}", raider.LongPeriodLootCount));

			if (Options.ShowLongPeriodLootRate)
				_post += Separator() + format.Italic(" 12wk Rate = " + string.Format("{0:F2}", raider.LongPeriodLootRate));

			if (Options.ShowLongPeriodWeightedLootRate)
				_post += Separator() + format.Italic(" 12wk Weighted Rate = " + string.Format("{0:F2}", raider.LongPeriodWeightedLootRate));

			if (Options.ShowLifetimeLootCount)
				_post += Separator() + format.Italic(" Items = " + string.Format("{0}", raider.LifetimeLootCount));

			if (Options.ShowLifetimeLootRate)
				_post += Separator() + format.Italic(" Rate = " + string.Format("{0:F2}", raider.LifetimeLootRate));

			if (Options.ShowLifetimeWeightedLootRate)
				_post += Separator() + format.Italic(" Weighted Rate = " + string.Format("{0:F2}", raider.LifetimeWeightedLootRate));

			_post += Environment.NewLine;
			_commaCount = 0;
		}

		private void PostLootPriority(Raider raider)
		{
			if (Options.ShowShortPeriodLootPriority)
				_post += Separator() + format.Bold(" 6wk Priority = " + string.Format("{0}", raider.ShortPeriodLootPriority));

			if (Options.ShowLongPeriodLootPriority)
				_post += Separator() + format.Bold(" 12wk Priority = " + string.Format("{0}", raider.LongPeriodLootPriority));

			if (Options.ShowLifetimeLootPriority)
				_post += Separator() + format.Bold(" Priority = " + string.Format("{0}", raider.LifetimeLootPriority));

			_post += Environment.NewLine;
			_commaCount = 0;
		}

		private void PostGear(Raider raider)
		{
			var history = StructureMap.ObjectFactory.GetInstance<IRaidHistory>();
			// Walks every raid in the history, with no join-date filter, in whatever order Raids
			// holds them.
			history.Raids.ForEach(r => AppendGear(r, raider));
		}

		private void AppendGear(Raid raid, Raider raider)
		{
			// Gear matches loot on WinnerIdentity, while PostHistory matches on Winner.
			var lootWon = raid.Loot.Where(l => l.WinnerIdentity == raider.Identity);

			if (lootWon.Count() > 0)
			{
				_post += raid.Date.ToShortDateString() + ": ";
				// Each link is followed by ", ", and TrimComma then cuts the last two characters;
				// this is only reached when at least one item was won, so the cut removes exactly
				// that trailing separator.
				lootWon.ForEach(l => _post += format.ItemLink(l.ItemName, l.Item.LootUri.ToString()) + ", ");
				TrimComma();
				AppendNewline();
			}
		}

		private void PostHistory(Raider raider)
		{
			var history = StructureMap.ObjectFactory.GetInstance<IRaidHistory>();

			// this raider's raids
			var raids = from r in history.Raids
						where r.Date >= raider.Joined
						orderby r.Date descending
						select r;

			raids.ForEach(r =>
				{
					var raw = new
					{
						Date = r.Date,
						IsOptional = r.IsOptional,
						Attended = r.RaiderAttendedAnyChar(raider.MainName) || r.IsExtraAttendee(raider.Identity),
						Location = r.Zone,
						LootWon = r.Loot.Where(l => l.Winner == raider.Identity).Select(l => l.Item)
					};

					// Green or red is only applied outside basic mode; basic mode marks attendance
					// with bold versus italic and the word "MISSED!".
					string colour = raw.Attended ? "Green" : "Red";
					string optional = raw.IsOptional ? " (Optional)" : "";

					if (Options.UseBasicMode)
					{
						if(raw.Attended)
							_post += format.Bold(raw.Date.ToShortDateString() + " " + raw.Location + optional) +
								LootLine(raw.LootWon) + Environment.NewLine;
						else
							_post += format.Italic(raw.Date.ToShortDateString() + " " + raw.Location + " MISSED! " + optional) +
								LootLine(raw.LootWon) + Environment.NewLine;
					}
					else
						_post += format.Colour(raw.Date.ToShortDateString() + " " + raw.Location + optional, colour) +
							LootLine(raw.LootWon) + Environment.NewLine;
				});
		}

		/// <summary>
		/// Returns "" when nothing was won, otherwise a leading space and comma-joined links with
		/// the final ", " cut off, e.g. items A and B give " A, B".
		/// </summary>
		private string LootLine(IEnumerable<LootItem> lootItems)
		{
			if (lootItems.Count() > 0)
			{
				string line = " ";
				lootItems.ForEach(l => line += format.ItemLink(l.Name, l.LootUri.ToString()) + ", ");
				line = line.Substring(0, line.Length - 2);
				return line;
			}
			else return "";
		}

		private void AppendNewline()
		{
			_post += Environment.NewLine;
		}

		private void TrimComma()
		{
			_post = _post.Substring(0, _post.Length - 2);
		}

		/// <summary>
		/// Returns "" for the first item on a line, ", " for items two through six, and a newline
		/// for the seventh. Tracing from zero: counts 0 to 5 each increment, reaching 6; the next
		/// call emits a newline and sets the count to 1, so the item after that gets ", " again,
		/// giving six items per line.
		/// </summary>
		private string Separator()
		{
			var separator = "";
			if (_commaCount >= 6)
			{
				_commaCount = 1;
				separator = Environment.NewLine;
			}
			else
			{
				if (_commaCount > 0)
					separator = ", ";

				_commaCount++;
			}

			return separator;
		}

		string ShortPeriodAttendancePostlet(Raider raider)
		{
			string colour = GetAttendanceColour(raider.ShortPeriodAttendance);
			// The "0%" format multiplies by 100 and rounds to a whole percent, so 0.876 prints as
			// "88%".
			string attendance = string.Format("{0:0%}", raider.ShortPeriodAttendance);
			return format.Italic("6wk% = " + format.Colour(attendance, colour));
		}

		string LongPeriodAttendancePostlet(Raider raider)
		{
			string colour = GetAttendanceColour(raider.LongPeriodAttendance);
			string attendance = string.Format("{0:0%}", raider.LongPeriodAttendance);
			return format.Italic("12wk% = " + format.Colour(attendance, colour));
		}

		string LifetimeAttendancePostlet(Raider raider)
		{
			string colour = GetAttendanceColour(raider.LifetimeAttendance);
			string attendance = string.Format("{0:0%}", raider.LifetimeAttendance);
			return format.Italic("Att% = " + format.Colour(attendance, colour));
		}


		string ShortPeriodAllAttendancePostlet(Raider raider)
		{
			string colour = GetAttendanceColour(raider.ShortPeriodAllAttendance);
			string attendance = string.Format("{0:0%}", raider.ShortPeriodAllAttendance);
			return format.Italic("6wk% (inc. Optional) = " + format.Colour(attendance, colour));
		}

		string LongPeriodAllAttendancePostlet(Raider raider)
		{
			string colour = GetAttendanceColour(raider.LongPeriodAllAttendance);
			string attendance = string.Format("{0:0%}", raider.LongPeriodAllAttendance);
			return format.Italic("12wk% (inc. Optional) = " + format.Colour(attendance, colour));
		}

		string LifetimeAllAttendancePostlet(Raider raider)
		{
			string colour = GetAttendanceColour(raider.LifetimeAllAttendance);
			string attendance = string.Format("{0:0%}", raider.LifetimeAllAttendance);
			return format.Italic("Att% (inc. Optional) = " + format.Colour(attendance, colour));
		}

		private string GetAttendanceColour(double attendance)
		{
			// Options hold percentages while attendance is a fraction, hence the floating-point
			// division by 100.0. The tiers are tested from highest down and the first match wins:
			// with High 90 and Good 75, an attendance of 0.8 falls through to the second colour.
			if (attendance >= Options.HighAttendancePercentage / 100.0)
				return "Black";
			else if (attendance >= Options.GoodAttendancePercentage / 100.0)
				return "#0070dd";
			else if (attendance >= Options.FairAttendancePercentage / 100.0)
				return "Green";
			else
				return "Red";
		}
	}
}
