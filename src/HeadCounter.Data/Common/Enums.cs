/*
 * Enumerations for character class and race, item subclass, loot slot and raid difficulty. Members
 * have no explicit values, so they number from zero in declaration order, and inserting or
 * reordering one shifts the number of every later member. Several members carry a
 * System.ComponentModel Description attribute whose display text differs from the name, such as
 * "Death Knight" for Deathknight.
 */
using System.ComponentModel;

namespace ZentaRen.HeadCounter.Data.Common
{
    public enum CharacterClass
    {
        Druid,
        [Description( "Death Knight" )]
        Deathknight,
        Hunter,
        Mage,
        Paladin,
        Priest,
        Rogue,
        Shaman,
        Warlock,
        Warrior,
        /// <summary>
        /// Declared last, None takes the value 10 here, after the ten real classes.
        /// </summary>
        None
    }

    public enum CharacterRace
    {
        [Description( "Night Elf" )]
        NightElf,
        Gnome,
        Human,
        Dwarf,
        Draenei,
        Orc,
        Troll,
        Undead,
        Tauren,
        [Description( "Blood Elf" )]
        BloodElf,
        /// <summary>
        /// None likewise takes the value 10, after the ten races.
        /// </summary>
        None
    }

    public enum ItemSubClass
    {
        Cloth,
        Mail,
        Leather,
        Plate,
        Axe,
        Mace,
        Sword,
        Dagger,
        [Description( "Fist" )]
        FistWeapon,
        Staff,
        Polearm,
        Bow,
        Crossbow,
        Gun,
        Wand,
        Thrown,
        Shield,
        Idol,
        Libram,
        Totem,
        Sigil,
        Arrow,
        Bullet,
        [Description( "" )]
        None
    };

    public enum LootSlot
    {
        Head,
        Chest,
        Legs,
        [Description( "Two Hand" )]
        TwoHand,
        Shoulder,
        Hands,
        Waist,
        Feet,
        Trinket,
        Wrist,
        Neck,
        Back,
        Finger,
        [Description( "Off Hand" )]
        OffHand,
        [Description( "One Hand" )]
        OneHand,
        [Description( "Main Hand" )]
        MainHand,
        Ranged,
        Other,
        Thrown,
        Relic
    }

    /// <summary>
    /// Values run from Normal10 at 0 to Heroic25 at 3, with normal and heroic alternating within
    /// each raid size.
    /// </summary>
    public enum RaidDifficulty
    {
        [Description( "Normal (10 Man)" )]
        Normal10,
        [Description( "Heroic (10 Man)" )]
        Heroic10,
        [Description( "Normal (25 Man)" )]
        Normal25,
        [Description( "Heroic (25 Man)" )]
        Heroic25
    };
}
