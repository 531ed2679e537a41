/*
 * Holds one loot drop with its item id, time, boss, winner name and outcome, and keeps raiders'
 * gear and the cached winner identity in step as the winner or outcome changes. SetWinner moves
 * gear from the old winner to the new one and raises WinnerChanged, while setting Outcome to
 * anything but Won raises OutcomeChanged and then clears the winner. The winner identity and the
 * item are resolved lazily from guild and loot-table services obtained through StructureMap and
 * cached per instance.
 */
using System;
using System.Xml.Serialization;

using ZentaRen.HeadCounter.Data.Domain;
using ZentaRen.HeadCounter.Data.Interfaces;

using StructureMap;


namespace ZentaRen.HeadCounter.Data.Models
{
  public class RaidLoot
    {
        private static IGuild _guild;
        private static IGuild Guild
        {
            get
            {
                if (_guild == null)
                {
                    _guild = ObjectFactory.GetInstance<IGuild>();
                }

                return _guild;
            }
        }

        /// <summary>
        /// Shared by all instances and fetched from the container on first use, like the guild.
        /// </summary>
        private static ILootTable _lootTable;
        private static ILootTable LootTable
        {
            get
            {
                if (_lootTable == null)
                {
                    _lootTable = ObjectFactory.GetInstance<ILootTable>();
                }

                return _lootTable;
            }
        }

        private LootItem _item;
        private LootOutcome _outcome;
        private string _winner;
        private string _winnerIdentity;

        public event EventHandler<WinnerChangedEventArgs> WinnerChanged;

        protected virtual void OnWinnerChanged(WinnerChangedEventArgs e)
        {
            if (WinnerChanged != null)
            {
                WinnerChanged(this, e);
            }
        }

        public event EventHandler<OutcomeChangedEventArgs> OutcomeChanged;

        protected virtual void OnOutcomeChanged(OutcomeChangedEventArgs e)
        {
            if (OutcomeChanged != null)
            {
                OutcomeChanged(this, e);
            }
        }

        [XmlAttribute]
        public int ID { get; set; }

        [XmlAttribute]
        public DateTime Time { get; set; }

        /// <summary>
        /// Plain assignment, as used by XML deserialization and object initializers, changes only
        /// the name; it clears the cached identity so WinnerIdentity re-resolves it, but touches no
        /// gear and raises no event.
        /// </summary>
        [XmlAttribute]
        public string Winner
        {
            get
            {
                return _winner;
            }

            set
            {
                if (_winner != value)
                {
                    _winner = value;

                    _winnerIdentity = null;
                }
            }
        }

        /// <summary>
        /// Writes _winner directly, so the cached identity is replaced only by the branches below.
        /// When Outcome is Won and the name resolves, the new raider gets the item and the identity
        /// is cached; under any other outcome the identity becomes empty. The previous winner's
        /// gear is removed after the new winner's is added, and the event carries both names.
        /// </summary>
        public void SetWinner(string winner)
        {
            if (_winner != winner)
            {
                var originalWinner = _winner;

                _winner = winner;

                if (Outcome == LootOutcome.Won)
                {
                    var raider = Guild.FindRaider(_winner);

                    if (raider != null)
                    {
                        if (Item != null)
                        {
                            raider.AddGear(Item.ID, true);
                        }

                        WinnerIdentity = raider.Identity;
                    }
                }
                else
                {
                    WinnerIdentity = string.Empty;
                }

                if (originalWinner != null)
                {
                    var raider = Guild.FindRaider(originalWinner);

                    if (raider != null && Item != null)
                    {
                        raider.RemoveGear(Item.ID);
                    }
                }

                OnWinnerChanged(new WinnerChangedEventArgs(originalWinner, _winner));
            }
        }

        /// <summary>
        /// Leaves both the name and the identity empty; it neither removes gear nor raises
        /// WinnerChanged.
        /// </summary>
        public void SetNoWinner()
        {
            Winner = string.Empty;
            WinnerIdentity = string.Empty;
        }

        [XmlAttribute]
        public string WinnerIdentity
        {
            // An empty cache is filled from the winner name on read; if the guild cannot resolve
            // the name it stays empty and the lookup repeats on the next read.
            get
            {
                if (string.IsNullOrEmpty(_winnerIdentity))
                {
                    if (!string.IsNullOrEmpty(_winner))
                    {
                        var raider = Guild.FindRaider(_winner);

                        if (raider != null)
                        {
                            WinnerIdentity = raider.Identity;
                        }
                    }
                }
                
                return _winnerIdentity;
            }

            set
            {
                _winnerIdentity = value;
            }
        }

        [XmlAttribute]
        public string ItemName { get; set; }

        [XmlAttribute]
        public string Boss { get; set; }

        [XmlElement]
        public LootOutcome Outcome
        {
            get
            {
                return _outcome;
            }

            set
            {
                if (_outcome != value)
                {
                    var originalOutcome = _outcome;

                    _outcome = value;

                    // The event fires before the winner is cleared, so handlers still see the old
                    // winner; assigning the current value does nothing at all.
                    OnOutcomeChanged(new OutcomeChangedEventArgs(originalOutcome, _outcome));

                    if (_outcome != LootOutcome.Won)
                    {
                        SetNoWinner();
                    }
                }
            }
        }

        [XmlIgnore]
        public LootItem Item
        {
            get
            {
                if (_item == null)
                {
                    // Looked up by ID once and cached, so changing ID after the first read does
                    // not change Item.
                    _item = LootTable[ID];
                }

                return _item;
            }
        }
    }

    public class WinnerChangedEventArgs : EventArgs
    {
        public readonly string OriginalWinner;
        public readonly string NewWinner;

        public WinnerChangedEventArgs(string originalWinner, string newWinner)
        {
            OriginalWinner = originalWinner;
            NewWinner = newWinner;
        }
    }

    public class OutcomeChangedEventArgs : EventArgs
    {
        public readonly LootOutcome OriginalOutcome;
        public readonly LootOutcome ChangedOutcome;

        public OutcomeChangedEventArgs(LootOutcome originalOutcome, LootOutcome changedOutcome)
        {
            OriginalOutcome = originalOutcome;
            ChangedOutcome = changedOutcome;
        }
    }
}
