/*
 * A mutable holder for the region, realm and name that identify a character. It has no equality
 * override, so queue lookups match only the same instance.
 */
using HeadCounter.Armourer.Base;

namespace HeadCounter.Armourer.Requesters
{
    public class CharacterIdentity
    {
        private string _name;
        private string _realm;
        private WowRegion _region;

        public CharacterIdentity(WowRegion region, string realm, string name)
        {
            Region = region;
            Realm = realm;
            Name = name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Realm
        {
            get { return _realm; }
            set { _realm = value; }
        }

        public WowRegion Region
        {
            get { return _region; }
            set { _region = value; }
        }
    }
}
