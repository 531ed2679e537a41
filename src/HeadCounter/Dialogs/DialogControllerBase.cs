/*
 * Supplies dialog controllers with lazily built OK and Cancel commands and property change
 * notification, and implements the controller that asks how an unknown character from an imported
 * raid should join the guild. NewRaiderQueryController starts in "new raider" mode and builds its
 * list of candidate mains from the guild's active raiders. When the dialog confirms, Ok either
 * registers a new raider or attaches the character to the chosen main, optionally making it that
 * main. Cancel only raises the IgnoreRaider flag, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using ZentaRen.HeadCounter.Commands;
using StructureMap;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Dialogs
{
    public abstract class DialogControllerBase : INotifyPropertyChanged
    {
        #region Ok Command
        DelegateCommand _okCommand;

        /// <summary>
        /// Called by OkCommand; subclasses put their confirm action here.
        /// </summary>
        protected abstract void Ok();

        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    // Built on first access, so every later read returns the same command
                    // instance.
                    _okCommand = new DelegateCommand(Ok, CanClickOk);
                }
                return _okCommand;
            }
        }

        protected virtual bool CanClickOk()
        {
            return true;
        }
        #endregion

        #region Cancel Command
        DelegateCommand _cancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(Cancel, CanClickCancel);
                }
                return _cancelCommand;
            }
        }


        protected virtual bool CanClickCancel()
        {
            return true;
        }

        /// <summary>
        /// Default does nothing; subclasses override it to record that the dialog was dismissed.
        /// </summary>
        protected virtual void Cancel()
        { }
        #endregion

        #region PropertyChanged events
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removing itself between the
            // null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    public class NewRaiderQueryController : DialogControllerBase
    {
        private List<string> _possibleAltNames;

        /// <summary>
        /// Resolved once from the container when the type is first used, and shared by every
        /// controller instance.
        /// </summary>
        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        private bool _isNew;
        private bool _isNewMain;
        private string _altName;

        public string Name { get; private set; }
        public CharacterClass Class { get; private set; }
        public CharacterRace Race { get; private set; }
        public DateTime Joined { get; private set; }

        public NewRaiderQueryController(string name, CharacterClass characterClass, CharacterRace characterRace, DateTime joined)
        {
            Name = name;
            Class = characterClass;
            Race = characterRace;
            Joined = joined;
            // Set through the property so IsNew and IsAlt change notifications fire and the dialog
            // opens in "new raider" mode.
            IsNew = true;
            InitialiseAltList();
        }

        private void InitialiseAltList()
        {
            _possibleAltNames = new List<string>();
            // Offers only mains that do not already own a character called Name, so the character
            // cannot be attached twice to the same raider.
            var mainRaiders = from raider in Guild.ActiveRaidersByMain
                              where !raider.HasCharacter(Name)
                              select raider;

            mainRaiders.ForEach(r => _possibleAltNames.Add(r.MainName));
        }

        public bool IsNew
        {
            get { return _isNew; }
            set 
            { 
                _isNew = value; 
                OnPropertyChanged("IsNew");
                // IsAlt is derived from IsNew, so both notifications are raised whenever either
                // one is set.
                OnPropertyChanged("IsAlt");
            }
        }

        public bool IsAlt
        {
            get { return !IsNew; }
            set { IsNew = !value; }
        }

        public string AltName
        {
            get { return _altName; }
            set 
            { 
                _altName = value;
                OnPropertyChanged("AltName");
            }
        }
        
        
        
        public bool IsNewMain
        {
            get { return _isNewMain; }
            set 
            { 
                _isNewMain = value;
                OnPropertyChanged("IsNewMain");
            }
        }

        public bool IgnoreRaider { get; private set; }

        public IEnumerable<string> PossibleAltNames
        {
            get
            {
                return _possibleAltNames;
            }
        }

        /// <summary>
        /// In alt mode AltName holds a main name taken from PossibleAltNames, and FindRaider looks
        /// up that raider. Otherwise the character is added as its own raider, with the raid date
        /// as its join date.
        /// </summary>
        protected override void Ok()
        {
            if (IsAlt)
            {
                var mainRaider = Guild.FindRaider(AltName);

                mainRaider.AddCharacter(Name, Class, Race);

                if (IsNewMain)
                {
                    mainRaider.SetMain(Name);
                }
            }
            else
            {
                Guild.AddRaider(Name, Class, Race, Joined);
            }
        }

        protected override void Cancel()
        {
            // Read by HeadCountRaidImporter after the dialog closes, which then marks the raider
            // as ignored.
            IgnoreRaider = true;
        }
    }
}
