namespace HeadCounter.Armourer.Requesters
{
    public enum ReqeusterDataType
    {
        Item,
        Character
    }    
}
