/*
 * Builds a view of one raid from an XML element. Load reads the zone, start time and difficulty,
 * then fills Raiders from the players/player elements and Loot from the loot/item elements. Loot
 * is sorted by time, boss and name, and one item named 'Item unavailable' is enough to set IsValid
 * false with a ValidationMessage. Each raider's PropertyChanged is watched, so toggling a raider's
 * Ignore flag copies the flag to every loot item whose looter name matches. Load attaches those
 * handlers directly, and UnsubscribeEvents, run by Dispose, detaches them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using ZentaRen.HeadCounter.Data.Common;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class HeadCountRaidViewModel : ViewModelBase
    {
        private DateTime _raidDate;
        private string _zone;
        private RaidDifficulty _difficulty;
        private bool _optional;
        private bool _isValid;
        private string _validationMessage;

        public string Zone
        {
            get { return _zone; }
            private set
            {
                _zone = value;
                OnPropertyChanged("Zone");
            }
        }

        public RaidDifficulty Difficulty
        {
            get { return _difficulty; }
            set
            {
                _difficulty = value;
                OnPropertyChanged("Difficulty");
            }
        }

        public bool Optional
        {
            get { return _optional; }
            set
            {
                _optional = value;
                OnPropertyChanged("Optional");
            }
        }

        /// <summary>
        /// Computed on each read and has no change notification of its own. It gives the zone, the
        /// Difficulty enum name in parentheses, then the short date, such as 'Vault (Normal25) '
        /// followed by the date.
        /// </summary>
        public string Description { get { return Zone + " (" + Difficulty + ") " + DisplayDate; } }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                _validationMessage = value;
                OnPropertyChanged("ValidationMessage");
            }
        }
        
        public DateTime RaidDate
        {
            get { return _raidDate; }
            private set
            {
                _raidDate = value;
                OnPropertyChanged("RaidDate");
                // DisplayDate has no setter, so its change is announced here whenever RaidDate
                // changes.
                OnPropertyChanged("DisplayDate");
            }
        }

        /// <summary>
        /// Drops the time of day and formats with the current culture's short date pattern.
        /// </summary>
        public string DisplayDate { get { return _raidDate.Date.ToShortDateString(); }}
        
        private ObservableCollection<HeadCountRaiderViewModel> _raiders;
        public ObservableCollection<HeadCountRaiderViewModel> Raiders
        {
            get { return _raiders; }
            private set { _raiders = value; }
        }

        private ObservableCollection<HeadCountLootViewModel> _loot;
        public ObservableCollection<HeadCountLootViewModel> Loot
        {
            get { return _loot; }
            private set { _loot = value; }
        }

        /// <summary>
        /// A missing start element casts to null, and DateTime.Parse throws on null. Raiders load
        /// before loot, and Loot must exist before any raider changes Ignore, because
        /// RaiderPropertyChanged joins against it.
        /// </summary>
        public void Load(XElement raidXml)
        {
            Zone = (string) raidXml.Element("zone");
            RaidDate = DateTime.Parse((string) raidXml.Element("start"));
            Difficulty = ParseDifficulty((string)raidXml.Element("difficulty"));
            
            LoadRaiders(raidXml);            
            LoadLoot(raidXml);
        }

        private void LoadLoot(XElement raidXml)
        {
            // Each Load replaces the collection rather than clearing it; the Loot setter raises no
            // notification.
            Loot = new ObservableCollection<HeadCountLootViewModel>();
            // The query is deferred. The int casts throw when id or cost is missing, and
            // DateTime.Parse throws on a missing time, each at the moment the query is enumerated.
            var loots = from lootElement in raidXml.Elements("loot").Elements("item")
                        select new HeadCountLootViewModel
                                   {
                                       Id = (int)lootElement.Element("id"),
                                       Name = (string)lootElement.Element("name"),
                                       LooterName = (string)lootElement.Element("looter"),
                                       Boss = (string)lootElement.Element("source"),
                                       Time = DateTime.Parse((string)lootElement.Element("time")),
                                       Cost = (int)lootElement.Element("cost"),
                                       LootType = (string)lootElement.Element("type"),
                                       LootSubType = (string)lootElement.Element("subType")
                                   };


            // Items with the same time and the same boss come out in alphabetical order of name.
            var orderedLoot = loots.OrderBy(l => l.Time)
                                   .ThenBy(l => l.Boss)
                                   .ThenBy(l => l.Name);

            orderedLoot.ForEach((l) => Loot.Add(l));

            // orderedLoot is still a deferred query, so this enumeration re-reads the XML and
            // builds new objects rather than reusing the ones added to Loot. Only names are
            // compared, so the result matches.
            CheckForInvalidLoot(orderedLoot);
        }

        void CheckForInvalidLoot(IOrderedEnumerable<HeadCountLootViewModel> loot)
        {
            // The match on the name is exact and case-sensitive.
            var firstInvalid = loot.FirstOrDefault(l => l.Name == "Item unavailable");
            if(firstInvalid != null)
            {
                
                ValidationMessage = "You have at least one 'Item unavailable' in your HeadCount data. Fix in-game and re-export.";
                IsValid = false;
            }
            else
            {
                // Cleared on a clean load so that a message left by a previous Load doesn't
                // linger.
                ValidationMessage = null;
                IsValid = true;
            }
        }

        /// <summary>
        /// Durations are whole seconds: a raidDuration of 5400 gives a TimeSpan of 1 hour 30
        /// minutes. A missing duration element makes the int cast throw.
        /// </summary>
        private void LoadRaiders(XContainer raidXml)
        {
            Raiders = new ObservableCollection<HeadCountRaiderViewModel>();
            var raiders = from playerElement in raidXml.Elements("players").Elements("player")
                          select new HeadCountRaiderViewModel
                          {
                              Name = (string)playerElement.Element("name"),
                              Class = ParseClass((string)playerElement.Element("class")),
                              Race = ParseRace((string)playerElement.Element("race")),
                              TotalTime = new TimeSpan(0, 0, (int)playerElement.Element("raidDuration")),
                              WaitTime = new TimeSpan(0, 0, (int)playerElement.Element("waitDuration")),
                              Offline = new TimeSpan(0, 0, (int)playerElement.Element("offlineDuration"))
                          };
            raiders.ForEach(r =>
            {
                Raiders.Add(r);
                // Subscribed per raider so that Ignore changes flow to that raider's loot;
                // UnsubscribeEvents removes these handlers again.
                r.PropertyChanged += RaiderPropertyChanged;
            });
        }

        void RaiderPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Ignore")
            {
                var raider = sender as HeadCountRaiderViewModel;
                if (raider != null)
                {
                    // Raiders with the sender's name are joined to loot by looter name. If two
                    // raiders share a name, each matching item appears twice, and every write sets
                    // the same value.
                    var lootReceived = from r in Raiders.Where(r => r.Name == raider.Name)
                                       join l in Loot on r.Name equals l.LooterName
                                       select l;

                    lootReceived.ForEach(l => l.Ignore = raider.Ignore);
                }
            }
        }

        private CharacterClass ParseClass(string classText)
        {
            // Null or empty text gives None. 'Death Knight' is special-cased because of its space;
            // any other text must match an enum member name exactly or Enum.Parse throws.
            if (string.IsNullOrEmpty(classText)) return CharacterClass.None;
            if (classText == "Death Knight") return CharacterClass.Deathknight;
            return (CharacterClass)Enum.Parse(typeof(CharacterClass), classText);
        }

        private CharacterRace ParseRace(string raceText)
        {
            if (string.IsNullOrEmpty(raceText)) return CharacterRace.None;
            // Spaces are stripped first, so 'Blood Elf' is looked up as BloodElf; unmatched text
            // makes Enum.Parse throw.
            return (CharacterRace)Enum.Parse(typeof(CharacterRace), raceText.Replace(" ", ""));
        }

        /// <summary>
        /// Missing or empty text defaults to Normal10. Any text other than the three exact strings
        /// checked below, including unknown text, falls through to Heroic25.
        /// </summary>
        private RaidDifficulty ParseDifficulty(string difficultyText)
        {
            if(string.IsNullOrEmpty(difficultyText))
            {
                return RaidDifficulty.Normal10;
            }
            
            if(difficultyText == "10 Player") return RaidDifficulty.Normal10;
            if (difficultyText == "25 Player") return RaidDifficulty.Normal25;
            if (difficultyText == "10 Player (Heroic)") return RaidDifficulty.Heroic10;
            return RaidDifficulty.Heroic25;
        }

        /// <summary>
        /// Detaches the handlers added in LoadRaiders; reached through Dispose.
        /// </summary>
        protected override void UnsubscribeEvents()
        {
            Raiders.ForEach(r =>
            {
                r.PropertyChanged -= RaiderPropertyChanged;
            });
        }        
    }
}
