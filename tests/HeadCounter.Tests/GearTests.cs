/*
 * Tests how a raider's gear list picks which items are worn as gear is added and removed. Each
 * test starts with the single raider Aldor and registers its items, with slots, in the loot table.
 * Equipped returns the sorted IDs of worn items so that each pick can be compared as a plain
 * array.
 */
using System;
using System.Linq;
using Xunit;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;

namespace HeadCounter.Tests
{
    public class GearTests : HeadCounterTest
    {
        private readonly Raider _raider;

        public GearTests()
        {
            AddRaiders(new DateTime(2010, 3, 2), "Aldor");
            _raider = Guild.FindRaider("Aldor");
        }

        private int[] Equipped()
        {
            // Sorting by ID makes the comparison independent of the order in which items were
            // added or equipped.
            return _raider.GearItems.Where(g => g.Equipped).Select(g => g.ID).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void TwoRingsAndTwoTrinketsAreWornAndOffspecIsLeftOff()
        {
            AddItem(1, LootSlot.Finger, 245);
            AddItem(2, LootSlot.Finger, 245);
            AddItem(3, LootSlot.Finger, 245);
            AddItem(11, LootSlot.Trinket, 245);
            AddItem(12, LootSlot.Trinket, 245);
            AddItem(13, LootSlot.Trinket, 245);

            _raider.AddGear(1, false);
            // Item 1 is flagged offspec and unequipped right after being added. The later picks
            // must leave it off even though three rings are owned.
            _raider.GearItems.Single(g => g.ID == 1).Offspec = true;
            _raider.GearItems.Single(g => g.ID == 1).Equipped = false;
            _raider.AddGear(2, false);
            _raider.AddGear(3, false);
            // Only trinket 11 is added with true. The third-trinket check below expects 11 to stay
            // worn and 12 to give way to 13.
            _raider.AddGear(11, true);
            _raider.AddGear(12, false);
            Assert.Equal(new[] { 2, 3, 11, 12 }, Equipped());

            // A third trinket takes the place of the one not won in a raid.
            _raider.AddGear(13, false);
            Assert.Equal(new[] { 2, 3, 11, 13 }, Equipped());
        }

        [Fact]
        public void ATwoHanderUnequipsOneHandersAndRemovingGearRepicksTheSlot()
        {
            AddItem(21, LootSlot.OneHand, 245);
            AddItem(22, LootSlot.OffHand, 245);
            AddItem(23, LootSlot.TwoHand, 251);
            AddItem(31, LootSlot.Head, 245);
            AddItem(32, LootSlot.Head, 251);

            _raider.AddGear(21, false);
            _raider.AddGear(22, false);
            Assert.Equal(new[] { 21, 22 }, Equipped());
            // The two-hander is expected to leave only itself worn, pushing out both the one-hand
            // and off-hand items.
            _raider.AddGear(23, true);
            Assert.Equal(new[] { 23 }, Equipped());

            _raider.AddGear(31, false);
            _raider.AddGear(32, true);
            Assert.Equal(new[] { 23, 32 }, Equipped());
            // Removing the worn helm makes the slot pick again from what remains, so 31 becomes
            // worn and 32 is no longer owned.
            _raider.RemoveGear(32);
            Assert.Equal(new[] { 23, 31 }, Equipped());
            Assert.False(_raider.HasGear(32));

            // Gear the raider already owns, added again, is equipped in the slot's place.
            _raider.AddGear(32, true);
            _raider.AddGear(31, true);
            Assert.Equal(new[] { 23, 31 }, Equipped());
        }
    }
}
