/*
 * Shows a name as a possible extra attendee of a raid, reading and writing Attended straight
 * through the raid's extra-attendee list, so it keeps no flag of its own.
 */
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class NonRaidMemberViewModel : RaidMemberViewModelBase
    {
        private readonly Raid _raid;

        public NonRaidMemberViewModel(Raid raid, string identity)
        {
            _raid = raid;
            Name = identity;
        }

        public bool Attended
        {
            get { return _raid.IsExtraAttendee(Name); }
            set
            {
                if (value)
                    _raid.AddExtraAttendee(Name);
                else
                    _raid.RemoveExtraAttendee(Name);
                // The notice is raised even when the value did not change.
                OnPropertyChanged("Attended");
            }
        }
    }
}
