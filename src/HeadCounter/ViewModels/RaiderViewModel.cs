/*
 * Exposes one Raider model to views through read-only pass-through properties and an IsInactive
 * flag written straight into the model. Three commands each hand the whole model to the forum
 * posting service. Each command is created on first access and then reused. The posting service is
 * resolved from StructureMap every time a command runs rather than held by the view model.
 */
namespace ZentaRen.HeadCounter.ViewModels
{
    using System;
    using System.Windows.Input;
    using ZentaRen.HeadCounter.Commands;
    using ZentaRen.HeadCounter.Data.Common;
    using ZentaRen.HeadCounter.Data.Models;
    using ZentaRen.HeadCounter.Services;
    using StructureMap;

    public class RaiderViewModel : ViewModelBase
    {
        protected Raider _raider;

        public Raider Model
        {
            get
            {
                return _raider;
            }
        }

        /// <summary>
        /// Name, Class, Race and Joined read the model on every get and raise no change
        /// notifications, so edits made to the model elsewhere show only when a binding re-reads
        /// them.
        /// </summary>
        public string Name
        {
            get
            {
                return _raider.Name;
            }
        }

        public CharacterClass Class
        {
            get
            {
                return _raider.Class;
            }
        }

        public CharacterRace Race
        {
            get
            {
                return _raider.Race;
            }
        }

        public DateTime Joined
        {
            get
            {
                return _raider.Joined;
            }
        }

        public bool IsInactive
        {
            get
            {
                return Model.IsInactive;
            }

            // The setter changes the Raider object itself and then raises IsInactive so bound
            // controls refresh.
            set
            {
                Model.IsInactive = value;
                this.OnPropertyChanged("IsInactive");
            }
        }

        public RaiderViewModel(Raider raider)
        {
            _raider = raider;
            this.Initialise();
        }

        #region Post Raider Command

        private DelegateCommand _postRaiderCommand;

        public ICommand PostRaiderCommand
        {
            get
            {
                // Lazy creation keeps one command instance for the lifetime of the view model, so
                // every binding shares it.
                if (_postRaiderCommand == null)
                {
                    _postRaiderCommand = new DelegateCommand(PostRaider);
                }
                return _postRaiderCommand;
            }
        }

        private void PostRaider()
        {            
            var forumPostingService = ObjectFactory.GetInstance<IForumPostingService>();
            // The posting service receives the live Raider, so it sees any IsInactive change made
            // through this view model.
            forumPostingService.PostRaider(_raider);
        }

        #endregion

        #region Post Raider Gear Command

        private DelegateCommand _postRaiderGearCommand;

        public ICommand PostRaiderGearCommand
        {
            get
            {
                if (_postRaiderGearCommand == null)
                {
                    _postRaiderGearCommand = new DelegateCommand(PostRaiderGear);
                }
                return _postRaiderGearCommand;
            }
        }

        private void PostRaiderGear()
        {
            var forumPostingService = ObjectFactory.GetInstance<IForumPostingService>();
            // Same pattern as PostRaider; only the posting method that receives the model differs.
            forumPostingService.PostRaiderGear(_raider);
        }

        #endregion

        #region Post Raider Attendance Command

        private DelegateCommand _postRaiderAttendanceCommand;

        public ICommand PostRaiderAttendanceCommand
        {
            get
            {
                if (_postRaiderAttendanceCommand == null)
                {
                    _postRaiderAttendanceCommand = new DelegateCommand(PostRaiderAttendance);
                }
                return _postRaiderAttendanceCommand;
            }
        }

        private void PostRaiderAttendance()
        {
            var forumPostingService = ObjectFactory.GetInstance<IForumPostingService>();
            forumPostingService.PostRaiderAttendance(_raider);
        }

        #endregion
    }
}
