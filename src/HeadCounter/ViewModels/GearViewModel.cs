/*
 * Binds a gear entry to the view. Offspec and Equipped read and write the wrapped GearItem and
 * raise change notices, while Gear and Loot are plain properties with no notice.
 */
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class GearViewModel : ViewModelBase
    {
        public GearItem Gear { get; set; }

        public LootItem Loot { get; set; }

        public bool Offspec
        {
            // Gear must be set before a binding reads these properties, or they throw
            // NullReferenceException.
            get { return Gear.Offspec; }
            set
            {
                Gear.Offspec = value;
                OnPropertyChanged("Offspec");
            }
        }

        public bool Equipped
        {
            get { return Gear.Equipped; }
            set
            {
                Gear.Equipped = value;
                OnPropertyChanged("Equipped");
            }
        }
    }
}
