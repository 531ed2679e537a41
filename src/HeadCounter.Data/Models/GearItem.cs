/*
 * Serializable gear entry: an item ID with equipped, from-raid and offspec flags. The empty
 * constructor allows creation before the properties are set.
 */
using System;

namespace ZentaRen.HeadCounter.Data.Models
{
    [Serializable]
    public class GearItem
    {
        public GearItem()
        {

        }

        public GearItem(int id, bool equipped, bool fromRaid, bool offspec)
        {
            ID = id;
            Equipped = equipped;
            FromRaid = fromRaid;
            Offspec = offspec;
        }


        public int ID { get; set; }
        public bool Equipped { get; set; }
        public bool FromRaid { get; set; }
        public bool Offspec { get; set; }
    }
}
