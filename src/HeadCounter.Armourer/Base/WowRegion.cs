/*
 * Armory regions. Census puts the member name into the request host, so EU becomes
 * EU.wowarmory.com.
 */
namespace HeadCounter.Armourer.Base
{
    public enum WowRegion
    {
        US,
        EU,
        KR,
        TW,
        CN
    }
}
