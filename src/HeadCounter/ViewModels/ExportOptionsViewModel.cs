/*
 * Exposes the export column switches as bindable booleans backed by an IOptions object taken from
 * the StructureMap container. Each getter reads straight from that object, and each setter writes
 * through to it and then raises PropertyChanged with the property's own name, so the view model
 * keeps no copy of the values. Whether other parts of the program see a change depends on whether
 * the container hands out one shared IOptions object. Attendance has a short-period, long-period
 * and lifetime switch plus an All variant of each. Every loot measure (count, value, rate,
 * weighted value, weighted rate, priority) has one switch per period.
 */
using ZentaRen.HeadCounter.Data.Interfaces;
using StructureMap;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class ExportOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved once, when the view model is constructed; if the container can't supply an
        /// IOptions, construction fails.
        /// </summary>
        private readonly IOptions _options = ObjectFactory.GetInstance<IOptions>();

        /// <summary>
        /// Short-period attendance switch. The getter doesn't cache, so a change made directly on
        /// the IOptions object shows on the next read, but the view is told only when this setter
        /// is used.
        /// </summary>
        public bool ShowShortPeriodAttendance
        {
            get { return _options.ShowShortPeriodAttendance; }
            set
            {
                _options.ShowShortPeriodAttendance = value;
                
                // Raised after the write so a listener that reads the property back gets the new
                // value; the string must match the property name exactly or bindings to it won't
                // refresh.
                OnPropertyChanged("ShowShortPeriodAttendance");
            }
        }

        /// <summary>
        /// The All variant is stored in its own IOptions flag, so it is independent of
        /// ShowShortPeriodAttendance and both can be true at once.
        /// </summary>
        public bool ShowShortPeriodAllAttendance
        {
            get { return _options.ShowShortPeriodAllAttendance; }
            set
            {
                _options.ShowShortPeriodAllAttendance = value;
                
                OnPropertyChanged("ShowShortPeriodAllAttendance");
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged even when the new value equals the old one, so bound
        /// controls are told on every assignment.
        /// </summary>
        public bool ShowLongPeriodAttendance
        {
            get { return _options.ShowLongPeriodAttendance; }
            set
            {
                _options.ShowLongPeriodAttendance = value;
                
                OnPropertyChanged("ShowLongPeriodAttendance");
            }
        }

        /// <summary>
        /// All variant of long-period attendance, with its own flag and the same write-then-notify
        /// order.
        /// </summary>
        public bool ShowLongPeriodAllAttendance
        {
            get { return _options.ShowLongPeriodAllAttendance; }
            set
            {
                _options.ShowLongPeriodAllAttendance = value;
                
                OnPropertyChanged("ShowLongPeriodAllAttendance");
            }
        }

        /// <summary>
        /// Lifetime attendance and the All variant after it complete the attendance group of six
        /// switches.
        /// </summary>
        public bool ShowLifetimeAttendance
        {
            get { return _options.ShowLifetimeAttendance; }
            set
            {
                _options.ShowLifetimeAttendance = value;
                
                OnPropertyChanged("ShowLifetimeAttendance");
            }
        }

        public bool ShowLifetimeAllAttendance
        {
            get { return _options.ShowLifetimeAllAttendance; }
            set
            {
                _options.ShowLifetimeAllAttendance = value;
                
                OnPropertyChanged("ShowLifetimeAllAttendance");
            }
        }


        /// <summary>
        /// Loot switches begin here. Unlike attendance, each loot measure has exactly one switch
        /// for each of the three periods.
        /// </summary>
        public bool ShowShortPeriodLootCount
        {
            get { return _options.ShowShortPeriodLootCount; }
            set
            {
                _options.ShowShortPeriodLootCount = value;
                
                OnPropertyChanged("ShowShortPeriodLootCount");
            }
        }

        /// <summary>
        /// Long-period loot count; it follows the same pattern as the short-period switch above.
        /// </summary>
        public bool ShowLongPeriodLootCount
        {
            get { return _options.ShowLongPeriodLootCount; }
            set
            {
                _options.ShowLongPeriodLootCount = value;
                
                OnPropertyChanged("ShowLongPeriodLootCount");
            }
        }

        /// <summary>
        /// Lifetime loot count, the last switch of the count triple.
        /// </summary>
        public bool ShowLifetimeLootCount
        {
            get { return _options.ShowLifetimeLootCount; }
            set
            {
                _options.ShowLifetimeLootCount = value;
                
                OnPropertyChanged("ShowLifetimeLootCount");
            }
        }

                /// <summary>
                /// Loot value triple: short period, long period, lifetime, each with its own
                /// IOptions flag.
                /// </summary>
                public bool ShowShortPeriodLootValue
                {
                    get { return _options.ShowShortPeriodLootValue; }
                    set
                    {
                        _options.ShowShortPeriodLootValue = value;
                        
                        OnPropertyChanged("ShowShortPeriodLootValue");
                    }
                }

                public bool ShowLongPeriodLootValue
                {
                    get { return _options.ShowLongPeriodLootValue; }
                    set
                    {
                        _options.ShowLongPeriodLootValue = value;
                        
                        OnPropertyChanged("ShowLongPeriodLootValue");
                    }
                }

                /// <summary>
                /// Lifetime loot value; changing it leaves the count and rate switches untouched,
                /// since no setter notifies or writes any other property.
                /// </summary>
                public bool ShowLifetimeLootValue
                {
                    get { return _options.ShowLifetimeLootValue; }
                    set
                    {
                        _options.ShowLifetimeLootValue = value;
                        
                        OnPropertyChanged("ShowLifetimeLootValue");
                    }
                }


                /// <summary>
                /// Loot rate triple, separate from the weighted loot rate triple further down.
                /// </summary>
                public bool ShowShortPeriodLootRate
                {
                    get { return _options.ShowShortPeriodLootRate; }
                    set
                    {
                        _options.ShowShortPeriodLootRate = value;
                        
                        OnPropertyChanged("ShowShortPeriodLootRate");
                    }
                }

                public bool ShowLongPeriodLootRate
                {
                    get { return _options.ShowLongPeriodLootRate; }
                    set
                    {
                        _options.ShowLongPeriodLootRate = value;
                        
                        OnPropertyChanged("ShowLongPeriodLootRate");
                    }
                }

                /// <summary>
                /// Lifetime loot rate switch.
                /// </summary>
                public bool ShowLifetimeLootRate
                {
                    get { return _options.ShowLifetimeLootRate; }
                    set
                    {
                        _options.ShowLifetimeLootRate = value;
                        
                        OnPropertyChanged("ShowLifetimeLootRate");
                    }
                }


                /// <summary>
                /// Weighted value triple. Its flags are distinct from both the plain value flags
                /// and the weighted rate flags.
                /// </summary>
                public bool ShowShortPeriodLootWeightedValue
                {
                    get { return _options.ShowShortPeriodLootWeightedValue; }
                    set
                    {
                        _options.ShowShortPeriodLootWeightedValue = value;
                        
                        OnPropertyChanged("ShowShortPeriodLootWeightedValue");
                    }
                }

                public bool ShowLongPeriodLootWeightedValue
                {
                    get { return _options.ShowLongPeriodLootWeightedValue; }
                    set
                    {
                        _options.ShowLongPeriodLootWeightedValue = value;
                        
                        OnPropertyChanged("ShowLongPeriodLootWeightedValue");
                    }
                }

                public bool ShowLifetimeLootWeightedValue
                {
                    get { return _options.ShowLifetimeLootWeightedValue; }
                    set
                    {
                        _options.ShowLifetimeLootWeightedValue = value;
                        
                        OnPropertyChanged("ShowLifetimeLootWeightedValue");
                    }
                }


                /// <summary>
                /// Weighted loot rate triple, one switch per period.
                /// </summary>
                public bool ShowShortPeriodWeightedLootRate
                {
                    get { return _options.ShowShortPeriodWeightedLootRate; }
                    set
                    {
                        _options.ShowShortPeriodWeightedLootRate = value;
                        
                        OnPropertyChanged("ShowShortPeriodWeightedLootRate");
                    }
                }

                public bool ShowLongPeriodWeightedLootRate
                {
                    get { return _options.ShowLongPeriodWeightedLootRate; }
                    set
                    {
                        _options.ShowLongPeriodWeightedLootRate = value;
                        
                        OnPropertyChanged("ShowLongPeriodWeightedLootRate");
                    }
                }

                public bool ShowLifetimeWeightedLootRate
                {
                    get { return _options.ShowLifetimeWeightedLootRate; }
                    set
                    {
                        _options.ShowLifetimeWeightedLootRate = value;
                        
                        OnPropertyChanged("ShowLifetimeWeightedLootRate");
                    }
                }


                /// <summary>
                /// Loot priority triple, the last group. Like every other switch it is not
                /// validated, so any combination of true and false is accepted.
                /// </summary>
                public bool ShowShortPeriodLootPriority
                {
                    get { return _options.ShowShortPeriodLootPriority; }
                    set
                    {
                        _options.ShowShortPeriodLootPriority = value;
                        
                        OnPropertyChanged("ShowShortPeriodLootPriority");
                    }
                }

                public bool ShowLongPeriodLootPriority
                {
                    get { return _options.ShowLongPeriodLootPriority; }
                    set
                    {
                        _options.ShowLongPeriodLootPriority = value;
                        
                        OnPropertyChanged("ShowLongPeriodLootPriority");
                    }
                }

                public bool ShowLifetimeLootPriority
                {
                    get { return _options.ShowLifetimeLootPriority; }
                    set
                    {
                        _options.ShowLifetimeLootPriority = value;
                        
                        // Only this one property name is announced; no related or grouped property
                        // is notified along with it.
                        OnPropertyChanged("ShowLifetimeLootPriority");
                    }
                }
    }
}
