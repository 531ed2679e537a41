/*
 * Keys ArmouryService's requester map and selects which download event Download raises.
 */
namespace HeadCounter.Armourer.Requesters
{
    public enum RequesterDataType
    {
        Item,
        Character
    }    
}
