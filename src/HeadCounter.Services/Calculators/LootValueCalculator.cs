/*
 * Works out how much a loot item is worth to a given raider: the item level's distance above a
 * configured base, divided by a configured tier step, times a weight for the item's slot, floored
 * at zero. The slot weight comes from one of four tables picked by the raider's class and role.
 * The base table is fixed, and the other three are copied from it on first use, with a few entries
 * changed. Options, resolved once from the container, supply the base, the tier step and per-item
 * overrides. `ValueCalculationDetails` repeats the same arithmetic and returns it as readable
 * text.
 */
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.Utilities;
using System.Collections.Generic;
using System.Linq;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Calculators
{
    public static class LootValueCalculator
    {
        /// <summary>
        /// Resolved once, when the class is first touched, so later changes to container
        /// registrations are not picked up.
        /// </summary>
        private static readonly IOptions Options = ObjectFactory.GetInstance<IOptions>();

        /// <summary>
        /// Default slot weights. A slot missing from whichever table is in use makes the indexer in
        /// the calculation throw `KeyNotFoundException`, so every slot an item can carry needs an
        /// entry here, and therefore in each copy.
        /// </summary>
        private static Dictionary<LootSlot, double> SlotWeights = new Dictionary<LootSlot, double>
                                                                      {                                                            
                                                                          { LootSlot.Head, 1 },
                                                                          { LootSlot.Neck, 1 },
                                                                          { LootSlot.Shoulder, 1 },
                                                                          { LootSlot.Chest, 2 },
                                                                          { LootSlot.Waist, 0.75 },
                                                                          { LootSlot.Wrist, 0.75 },
                                                                          { LootSlot.Back, 0.75 },
                                                                          { LootSlot.Hands, 0.75 },
                                                                          { LootSlot.Feet, 0.75 },                                                                         
                                                                          { LootSlot.Finger, 0.5 }, 
                                                                          { LootSlot.Trinket, 0.5 }, 
                                                                          { LootSlot.Legs, 0.5 }, 
                                                                          { LootSlot.Ranged, 0.5 },
                                                                          { LootSlot.MainHand, 1.5 },
                                                                          { LootSlot.OffHand, 1.5 },
                                                                          { LootSlot.OneHand, 1.5 },
                                                                          { LootSlot.TwoHand, 3 },
                                                                          { LootSlot.Thrown, 0.5 },
                                                                          { LootSlot.Relic, 0.5 },
                                                                          { LootSlot.Other, 0 }
                                                                      };


        /// <summary>
        /// These three tables are null until `InitialiseModifiedWeights` runs, and they are filled
        /// in together.
        /// </summary>
        private static Dictionary<LootSlot, double> HunterSlotWeights;
        private static Dictionary<LootSlot, double> TankSlotWeights;
        private static Dictionary<LootSlot, double> DualWieldSlotWeights;



        /// <summary>
        /// `HunterSlotWeights` is the marker because it is the first table that
        /// `InitialiseModifiedWeights` assigns.
        /// </summary>
        private static bool ModifiedWeightsInitialised()
        {
            return HunterSlotWeights != null;
        }

        /// <summary>
        /// Each derived table starts as a full copy of `SlotWeights`, so it keeps every slot, and
        /// then overrides only a few entries. Any slot not overridden keeps its base weight.
        /// </summary>
        private static void InitialiseModifiedWeights()
        {
            if (ModifiedWeightsInitialised())
                return;
            HunterSlotWeights = new Dictionary<LootSlot, double>();
            SlotWeights.ForEach(kvp => HunterSlotWeights.Add(kvp.Key, kvp.Value));
            // Hunters: chest drops from 2 to 1, and melee weapons are weighted well below the base
            // (two-hand 3 to 1).
            HunterSlotWeights[LootSlot.Chest] = 1;
            HunterSlotWeights[LootSlot.MainHand] = 0.5;
            HunterSlotWeights[LootSlot.OffHand] = 0.5;
            HunterSlotWeights[LootSlot.OneHand] = 0.5;
            HunterSlotWeights[LootSlot.TwoHand] = 1;

            TankSlotWeights = new Dictionary<LootSlot, double>();
            SlotWeights.ForEach(kvp => TankSlotWeights.Add(kvp.Key, kvp.Value));
            // Shield tanks: weapon weights match the hunter table, while legs rise from 0.5 to
            // 1.5.
            TankSlotWeights[LootSlot.MainHand] = 0.5;
            TankSlotWeights[LootSlot.OffHand] = 0.5;
            TankSlotWeights[LootSlot.OneHand] = 0.5;
            TankSlotWeights[LootSlot.TwoHand] = 1;
            TankSlotWeights[LootSlot.Legs] = 1.5;

            DualWieldSlotWeights = new Dictionary<LootSlot, double>();
            SlotWeights.ForEach(kvp => DualWieldSlotWeights.Add(kvp.Key, kvp.Value));
            // Dual wielders: each one-hand slot goes from 1.5 to 1 and two-hand from 3 to 2.
            DualWieldSlotWeights[LootSlot.MainHand] = 1;
            DualWieldSlotWeights[LootSlot.OffHand] = 1;
            DualWieldSlotWeights[LootSlot.OneHand] = 1;
            DualWieldSlotWeights[LootSlot.TwoHand] = 2;
        }


        public static double LootValue(this LootItem item, Raider raider)
        {
            // Must run before `GetSlotWeights`, which would otherwise return a null table for
            // hunters, dual wielders and tanks.
            InitialiseModifiedWeights();
            var weights = GetSlotWeights(raider);          
            return CalculateLootValue(item, weights);
        }

        public static string ValueCalculationDetails(this LootItem item, Raider raider)
        {
            InitialiseModifiedWeights();
            var weights = GetSlotWeights(raider);
            int iLevel = item.iLevel;
            LootSlot slot = item.Slot;
            // The first override whose id matches the item replaces both its level and its slot.
            // With no match, the item's own values are used.
            var lootOverride = Options.Overrides.FirstOrDefault(o => o.id == item.ID);
            if (lootOverride != null)
            {
                iLevel = lootOverride.iLevel;
                slot = lootOverride.Slot;
            }
            double itemLevel = iLevel - Options.iLevelBase;
            // Worked example: level 226, base 200, tier step 13 gives 26 / 13 = 2.00. A two-hand
            // weight of 3 then makes the value 6.00.
            double levelValue = itemLevel / Options.iLevelTierDifference;
            // An item below the base level gives a negative level value, which the `Max` call
            // turns into 0.
            double value = System.Math.Max(weights[slot] * levelValue, 0);
            return ("iLevel " + levelValue.ToString("F2") + " * " + "Slot " + weights[slot] + " = Value " + value.ToString("F2"));
        }

        /// <summary>
        /// Shares its arithmetic with `ValueCalculationDetails`, so a change to one must be matched
        /// in the other, or the shown text will disagree with the value used.
        /// </summary>
        private static double CalculateLootValue(LootItem item, IDictionary<LootSlot, double> weights)
        {
            int iLevel = item.iLevel;
            LootSlot slot = item.Slot;
            var lootOverride = Options.Overrides.FirstOrDefault(o => o.id == item.ID);
            if(lootOverride != null)
            {
                iLevel = lootOverride.iLevel;
                slot = lootOverride.Slot;
            }
            double itemLevel = iLevel - Options.iLevelBase;
            double levelValue = itemLevel / Options.iLevelTierDifference;
            return System.Math.Max(weights[slot] * levelValue, 0);
        }

        /// <summary>
        /// The order of checks decides ties. A hunter always gets the hunter table, even when
        /// marked dual wield, and a dual-wield shield tank gets the dual-wield table rather than
        /// the tank table.
        /// </summary>
        private static Dictionary<LootSlot, double> GetSlotWeights(Raider raider)
        {
            if (raider.Class == CharacterClass.Hunter)
                return HunterSlotWeights;
            if (raider.Class == CharacterClass.Rogue || raider.IsDualWield)
                return DualWieldSlotWeights;
            if (raider.IsShieldTank)
                return TankSlotWeights;
            return SlotWeights;
        }           

    }
}
