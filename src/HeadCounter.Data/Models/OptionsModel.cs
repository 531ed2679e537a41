/*
 * Wraps a serialisable options object and exposes each setting as a pass-through property for
 * IOptions. The constructor loads the object from the options file when one exists, or builds
 * defaults that include item loot overrides added without duplicate IDs. No setter marks the model
 * dirty, so callers track changes with SetDirty and SetClean and persist them with Save. Because
 * Load replaces the object wholesale, a loaded file is used as stored and the default overrides
 * are not merged into it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Domain;
using ZentaRen.HeadCounter.Data.Interfaces;
using HeadCounter.Armourer.Base;

namespace ZentaRen.HeadCounter.Data.Models
{
	public class OptionsModel : IOptions, IPersistable
	{
		private bool _isDirty;
		private Options _options;

		/// <summary>
		/// The choice between file and defaults is made only here. After Load, _options is whatever
		/// SerialisationHelper returned, and every property dereferences it without a null check.
		/// </summary>
		public OptionsModel()
		{
			if (File.Exists(Constants.OptionsFileName))
			{
				Load();
			}
			else
			{
				CreateDefault();
			}
		}

		#region Default Options

		private void CreateDefault()
		{
			// Settings not assigned here, such as the Show* flags, MinAttendanceCount and
			// AutoApplyAttendanceCreditToDeletedRaiders, keep whatever value a new Options object
			// gives them.
			_options = new Options
				{
					GuildName = "<Guild>",
					Region = WowRegion.US,
					Realm = "<Realm>",
					ShortPeriodLength = 6,
					LongPeriodLength = 12,
					DefaultPeriod = Period.Short,
					iLevelBase = 226,
					iLevelProgression = 245,
					iLevelTierDifference = 13,
					MinAttendancePercent = 50,
					MaxEffectiveAttendancePercent = 90,
					HighAttendancePercentage = 90,
					GoodAttendancePercentage = 65,
					FairAttendancePercentage = 50,
					ReportOptionalRaids = true,
					PostInMono = false,
				};
			// Has to run after _options is assigned, because it writes into _options.Overrides.
			AddDefaultLootOverrides();
		}

		private void AddDefaultLootOverrides()
		{
			// Creates the list only when it is null, so an existing list is appended to rather
			// than replaced.
			if (_options.Overrides == null) _options.Overrides = new List<LootOverride>();

			// Tier-levels level for 245 iLvl base
			MakeLootOverride(47242, 245, LootSlot.Chest);
			MakeLootOverride(49644, 245, LootSlot.Head);

			// Tier-levels level for 264 iLvl base
			MakeLootOverride(52025, 264, LootSlot.Chest);
			MakeLootOverride(52026, 264, LootSlot.Chest);
			MakeLootOverride(52027, 264, LootSlot.Chest);

			// Tier-levels level for 277 iLvl base
			MakeLootOverride(52028, 277, LootSlot.Chest);
			MakeLootOverride(52029, 277, LootSlot.Chest);
			MakeLootOverride(52030, 277, LootSlot.Chest);

			// These two set the slot to TwoHand rather than a tier slot. Like the entries above,
			// they are skipped if their ID is already in the list.
			MakeLootOverride(50226, 277, LootSlot.TwoHand);
			MakeLootOverride(50231, 277, LootSlot.TwoHand);
		}

		/// <summary>
		/// Adds an override only when none with the same id exists, so the first values for an id
		/// are the ones kept. Example: calling twice with 47242, first with 245 Chest and then with
		/// any other values, leaves one entry at 245 Chest.
		/// </summary>
		private void MakeLootOverride(int id, int iLevel, LootSlot slot)
		{
			if (_options.Overrides.FirstOrDefault(o => o.id == id) == null)
			{
				_options.Overrides.Add(new LootOverride { id = id, iLevel = iLevel, Slot = slot });
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// This property and those below read and write the same-named member of _options directly.
		/// A change is visible at once to anything holding this model, but it is neither saved nor
		/// marked dirty.
		/// </summary>
		public string GuildName
		{
			get { return _options.GuildName; }
			set { _options.GuildName = value; }
		}

		public WowRegion Region
		{
			get { return _options.Region; }
			set { _options.Region = value; }
		}

		public string Realm
		{
			get { return _options.Realm; }
			set { _options.Realm = value; }
		}

		public int ShortPeriodLength
		{
			get { return _options.ShortPeriodLength; }
			set { _options.ShortPeriodLength = value; }
		}

		public int LongPeriodLength
		{
			get { return _options.LongPeriodLength; }
			set { _options.LongPeriodLength = value; }
		}

		public Period DefaultPeriod
		{
			get { return _options.DefaultPeriod; }
			set { _options.DefaultPeriod = value; }
		}

		#endregion

		#region Base

		/// <summary>
		/// The defaults set iLevelBase to 226, iLevelProgression to 245 and iLevelTierDifference to
		/// 13.
		/// </summary>
		public int iLevelBase
		{
			get { return _options.iLevelBase; }
			set { _options.iLevelBase = value; }
		}

		public int iLevelProgression
		{
			get { return _options.iLevelProgression; }
			set { _options.iLevelProgression = value; }
		}

		public int iLevelTierDifference
		{
			get { return _options.iLevelTierDifference; }
			set { _options.iLevelTierDifference = value; }
		}

		#endregion

		#region Loot Priority

		public int MaxEffectiveAttendancePercent
		{
			get { return _options.MaxEffectiveAttendancePercent; }
			set { _options.MaxEffectiveAttendancePercent = value; }
		}

		public int MinAttendancePercent
		{
			get { return _options.MinAttendancePercent; }
			set { _options.MinAttendancePercent = value; }
		}

		/// <summary>
		/// CreateDefault gives this no value, unlike MinAttendancePercent, which defaults to 50.
		/// </summary>
		public int MinAttendanceCount
		{
			get { return _options.MinAttendanceCount; }
			set { _options.MinAttendanceCount = value; }
		}

		#endregion

		#region Attendance Calculation & Reporting

		public bool ReportOptionalRaids
		{
			get { return _options.ReportOptionalRaids; }
			set { _options.ReportOptionalRaids = value; }
		}

		#endregion

		#region Attendance Benchmarks & Evaluation

		/// <summary>
		/// These thresholds are doubles, while the Min and Max attendance settings are ints. The
		/// defaults of 90, 65 and 50 run from high down to fair.
		/// </summary>
		public double HighAttendancePercentage
		{
			get { return _options.HighAttendancePercentage; }
			set { _options.HighAttendancePercentage = value; }
		}
		public double GoodAttendancePercentage
		{
			get { return _options.GoodAttendancePercentage; }
			set { _options.GoodAttendancePercentage = value; }
		}
		public double FairAttendancePercentage
		{
			get { return _options.FairAttendancePercentage; }
			set { _options.FairAttendancePercentage = value; }
		}

		#endregion

		#region Loot Overrides

		/// <summary>
		/// Returns the live list, so adding or removing overrides changes the options in place.
		/// </summary>
		public List<LootOverride> Overrides
		{
			get { return _options.Overrides; }
			set { _options.Overrides = value; }
		}

		#endregion

		#region Setup

		/// <summary>
		/// CreateDefault does not set this, so a new options object starts with whatever Options
		/// gives it.
		/// </summary>
		public bool AutoApplyAttendanceCreditToDeletedRaiders
		{
			get { return _options.AutoApplyAttendanceCreditToDeletedRaiders; }
			set { _options.AutoApplyAttendanceCreditToDeletedRaiders = value; }
		}

		#endregion

		#region Attendance

		/// <summary>
		/// The nine attendance flags below and the loot flags after them are plain pass-throughs;
		/// none is set in CreateDefault.
		/// </summary>
		public bool ShowShortPeriodAllAttendance
		{
			get { return _options.ShowShortPeriodAllAttendance; }
			set { _options.ShowShortPeriodAllAttendance = value; }
		}

		public bool ShowShortPeriodAttendance
		{
			get { return _options.ShowShortPeriodAttendance; }
			set { _options.ShowShortPeriodAttendance = value; }
		}

		public bool ShowLongPeriodAttendance
		{
			get { return _options.ShowLongPeriodAttendance; }
			set { _options.ShowLongPeriodAttendance = value; }
		}

		public bool ShowLongPeriodAllAttendance
		{
			get { return _options.ShowLongPeriodAllAttendance; }
			set { _options.ShowLongPeriodAllAttendance = value; }
		}

		public bool ShowLifetimeAttendance
		{
			get { return _options.ShowLifetimeAttendance; }
			set { _options.ShowLifetimeAttendance = value; }
		}

		public bool ShowLifetimeAllAttendance
		{
			get { return _options.ShowLifetimeAllAttendance; }
			set { _options.ShowLifetimeAllAttendance = value; }
		}

		public bool ShowShortPeriodEffectiveAttendance
		{
			get { return _options.ShowShortPeriodEffectiveAttendance; }
			set { _options.ShowShortPeriodEffectiveAttendance = value; }
		}

		public bool ShowLongPeriodEffectiveAttendance
		{
			get { return _options.ShowLongPeriodEffectiveAttendance; }
			set { _options.ShowLongPeriodEffectiveAttendance = value; }
		}

		public bool ShowLifetimeEffectiveAttendance
		{
			get { return _options.ShowLifetimeEffectiveAttendance; }
			set { _options.ShowLifetimeEffectiveAttendance = value; }
		}

		#endregion

		#region Loots

		public bool ShowShortPeriodLootCount
		{
			get { return _options.ShowShortPeriodLootCount; }
			set { _options.ShowShortPeriodLootCount = value; }
		}

		public bool ShowLongPeriodLootCount
		{
			get { return _options.ShowLongPeriodLootCount; }
			set { _options.ShowLongPeriodLootCount = value; }
		}

		public bool ShowLifetimeLootCount
		{
			get { return _options.ShowLifetimeLootCount; }
			set { _options.ShowLifetimeLootCount = value; }
		}

		public bool ShowShortPeriodLootValue
		{
			get { return _options.ShowShortPeriodLootValue; }
			set { _options.ShowShortPeriodLootValue = value; }
		}

		public bool ShowLongPeriodLootValue
		{
			get { return _options.ShowLongPeriodLootValue; }
			set { _options.ShowLongPeriodLootValue = value; }
		}

		public bool ShowLifetimeLootValue
		{
			get { return _options.ShowLifetimeLootValue; }
			set { _options.ShowLifetimeLootValue = value; }
		}

		public bool ShowShortPeriodLootRate
		{
			get { return _options.ShowShortPeriodLootRate; }
			set { _options.ShowShortPeriodLootRate = value; }
		}

		public bool ShowLongPeriodLootRate
		{
			get { return _options.ShowLongPeriodLootRate; }
			set { _options.ShowLongPeriodLootRate = value; }
		}

		public bool ShowLifetimeLootRate
		{
			get { return _options.ShowLifetimeLootRate; }
			set { _options.ShowLifetimeLootRate = value; }
		}

		public bool ShowShortPeriodLootWeightedValue
		{
			get { return _options.ShowShortPeriodLootWeightedValue; }
			set { _options.ShowShortPeriodLootWeightedValue = value; }
		}

		public bool ShowLongPeriodLootWeightedValue
		{
			get { return _options.ShowLongPeriodLootWeightedValue; }
			set { _options.ShowLongPeriodLootWeightedValue = value; }
		}

		public bool ShowLifetimeLootWeightedValue
		{
			get { return _options.ShowLifetimeLootWeightedValue; }
			set { _options.ShowLifetimeLootWeightedValue = value; }
		}

		public bool ShowShortPeriodWeightedLootRate
		{
			get { return _options.ShowShortPeriodWeightedLootRate; }
			set { _options.ShowShortPeriodWeightedLootRate = value; }
		}

		public bool ShowLongPeriodWeightedLootRate
		{
			get { return _options.ShowLongPeriodWeightedLootRate; }
			set { _options.ShowLongPeriodWeightedLootRate = value; }
		}

		public bool ShowLifetimeWeightedLootRate
		{
			get { return _options.ShowLifetimeWeightedLootRate; }
			set { _options.ShowLifetimeWeightedLootRate = value; }
		}

		public bool ShowShortPeriodLootPriority
		{
			get { return _options.ShowShortPeriodLootPriority; }
			set { _options.ShowShortPeriodLootPriority = value; }
		}

		public bool ShowLongPeriodLootPriority
		{
			get { return _options.ShowLongPeriodLootPriority; }
			set { _options.ShowLongPeriodLootPriority = value; }
		}

		public bool ShowLifetimeLootPriority
		{
			get { return _options.ShowLifetimeLootPriority; }
			set { _options.ShowLifetimeLootPriority = value; }
		}

		#endregion

		#region Data migration

		/// <summary>
		/// Backed by the PostInMono member rather than a member of the same name, and false by
		/// default.
		/// </summary>
		public bool UseBasicMode
		{
			get { return _options.PostInMono; }
			set { _options.PostInMono = value; }
		}

		#endregion

		#region IPersistable Members

		/// <summary>
		/// The flag changes only through SetDirty and SetClean; no property setter in this class
		/// touches it.
		/// </summary>
		public bool IsDirty
		{
			get { return _isDirty; }
		}

		public bool IsClean
		{
			get { return !_isDirty; }
		}

		public void SetClean()
		{
			_isDirty = false;
		}

		public void SetDirty()
		{
			_isDirty = true;
		}

		/// <summary>
		/// Replaces _options entirely with the deserialised object. No defaults or overrides are
		/// applied afterwards.
		/// </summary>
		private void Load()
		{
			_options = SerialisationHelper.Load<Options>(Constants.OptionsFileName);
		}

		/// <summary>
		/// Writes the current object to the options file. The dirty flag is left unchanged, so
		/// callers call SetClean themselves.
		/// </summary>
		public void Save()
		{
			SerialisationHelper.Save(Constants.OptionsFileName, _options);
		}

		#endregion
	}
}
