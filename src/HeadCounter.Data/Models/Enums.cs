/*
 * Value sets for attendance levels, loot outcomes, statistic periods and socket types, each
 * numbered from zero in declaration order.
 */
namespace ZentaRen.HeadCounter.Data.Models
{
    public enum AttendanceLevel
    {
        High,
        Good,
        Fair,
        Low
    }

    public enum LootOutcome
    {
        Won,
        Offspec,
        Banked,
        Disenchanted
    }

    public enum Period
    {
        Short,
        Long,
        Lifetime
    }

    public enum SocketType
    {
        Meta,
        Red,
        Blue,
        Yellow
    }
}
