/*
 * Holds a raider's name, items-won count and minutes for the raid views; only ItemsWonCount raises
 * a change notice, so a later change to Minutes is not shown.
 */
namespace ZentaRen.HeadCounter.ViewModels
{
    public class RaidMemberViewModel : RaidMemberViewModelBase
    {
        private int _itemsWonCount;

        public RaidMemberViewModel(string name)
        {
            Name = name;
        }

        public int ItemsWonCount
        {
            get { return _itemsWonCount; }
            set
            {
                _itemsWonCount = value;
                OnPropertyChanged("ItemsWonCount");
            }
        }

        public int Minutes { get; set; }
    }
}
