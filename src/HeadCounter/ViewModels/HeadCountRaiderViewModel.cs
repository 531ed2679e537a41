/*
 * Holds one raider's row in a head count: name, class, race and three time spans, with attended
 * time derived from them. Setting the name checks guild membership, so IsNewRaider always follows
 * the current name.
 */
using System;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using StructureMap;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class HeadCountRaiderViewModel : ViewModelBase
    {
        #region Services

        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        #endregion

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // IsNewRaider's own change notification fires before the one for Name.
                IsNewRaider = !Guild.IsMember(_name);
                OnPropertyChanged("Name");
            }
        }

        public CharacterClass Class { get; set; }

        public CharacterRace Race { get; set; }

        public TimeSpan TotalTime { get; set; }

        public TimeSpan WaitTime { get; set; }

        public TimeSpan Offline { get; set; }

        public TimeSpan ActualTime
        {
            // Example: 2h total, 15m wait and 30m offline give 1h45m; the result goes negative if
            // Offline exceeds total plus wait.
            get { return TotalTime + WaitTime - Offline; }
        }

        public int ActualMinutes
        {
            // Math.Round defaults to banker's rounding, so 90.5 minutes becomes 90 and 91.5
            // becomes 92.
            get { return Convert.ToInt32(Math.Round(ActualTime.TotalMinutes)); }
        }

        private bool _isNewRaider;
        public bool IsNewRaider
        {
            get { return _isNewRaider; }
            set
            {
                _isNewRaider = value;
                OnPropertyChanged("IsNewRaider");
            }
        }

        private bool _ignore;
        public bool Ignore
        {
            get { return _ignore; }
            set
            {
                _ignore = value;
                OnPropertyChanged("Ignore");
            }
        }
    }
}
