/*
 * Exposes one loot drop of a raid to the view, passing ID, ItemName, Outcome and Winner through to
 * the RaidLoot model.
 */
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class RaidLootViewModel : ViewModelBase
    {
        public RaidLootViewModel(RaidLoot model)
        {
            Model = model;
        }

        public RaidLoot Model { get; private set; }

        public int ID
        {
            get { return Model.ID; }
        }

        public string ItemName
        {
            get { return Model.ItemName; }
        }

        public LootOutcome Outcome
        {
            get { return Model.Outcome; }
            set
            {
                Model.Outcome = value;
                OnPropertyChanged("Outcome");
                // Winner is announced as well, so views bound to it re-read Model.Winner after the
                // outcome changes.
                OnPropertyChanged("Winner");
            }
        }

        public string Winner
        {
            get { return Model.Winner; }
            set
            {
                // The name goes through Model.SetWinner. Only Winner is announced here, so views
                // bound to Outcome are not told to re-read it.
                Model.SetWinner(value);
                OnPropertyChanged("Winner");
            }
        }
    }
}
