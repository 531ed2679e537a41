/*
 * Wraps the persisted user options, loading them from the options file when it exists or building
 * defaults otherwise, and exposes each setting as a pass-through property. Saving writes the whole
 * options object back to the same file, and a dirty flag is kept alongside for callers to manage.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Domain;
using ZentaRen.HeadCounter.Data.Interfaces;

namespace ZentaRen.HeadCounter.Data.Models
{
    [Serializable]
    public class UserOptionsModel : IUserOptions, IPersistable
    {
        private bool _isDirty;
        private UserOptions _userOptions;

        /// <summary>
        /// Loading happens in the constructor, so each instance reflects the file as it stands when
        /// created.
        /// </summary>
        public UserOptionsModel()
        {
            if (File.Exists(Constants.UserOptionsFileName))
            {
                Load();
            }
            else
            {
                CreateDefault();
            }
        }

        /// <summary>
        /// Only the add-on path is set here; the other settings keep whatever values a new
        /// UserOptions starts with.
        /// </summary>
        private void CreateDefault()
        {
            _userOptions = new UserOptions
            {
                HeadCounterPath = "C:\\World of Warcraft\\Interface\\AddOns\\Broker_HeadCounter",
            };
        }

        /// <summary>
        /// These setters write straight into the options object and never touch the dirty flag, so
        /// callers must call SetDirty themselves after a change.
        /// </summary>
        public string HeadCounterPath
        {
            get
            {
                return _userOptions.HeadCounterPath;
            }

            set
            {
                _userOptions.HeadCounterPath = value;
            }
        }

        public int MaxBackups
        {
            get
            {
                return _userOptions.MaxBackups;
            }

            set
            {
                _userOptions.MaxBackups = value;
            }
        }

        public string FTPDomain
        {
            get
            {
                return _userOptions.FTPDomain;
            }

            set
            {
                _userOptions.FTPDomain = value;
            }
        }

        public string FTPPath
        {
            get
            {
                return _userOptions.FTPPath;
            }

            set
            {
                _userOptions.FTPPath = value;
            }
        }

        public string FTPUserName
        {
            get
            {
                return _userOptions.FTPUserName;
            }

            set
            {
                _userOptions.FTPUserName = value;
            }
        }

        public string FTPPassword
        {
            get
            {
                return _userOptions.FTPPassword;
            }

            set
            {
                _userOptions.FTPPassword = value;
            }
        }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
        }

        public bool IsClean
        {
            get
            {
                return !(_isDirty);
            }
        }

        public void SetClean()
        {
            _isDirty = false;
        }

        public void SetDirty()
        {
            _isDirty = true;
        }

        private void Load()
        {
            _userOptions = SerialisationHelper.Load<UserOptions>(Constants.UserOptionsFileName);
        }

        /// <summary>
        /// Writes regardless of the dirty flag and does not reset it; call SetClean after saving if
        /// the flag should track unsaved changes.
        /// </summary>
        public void Save()
        {
            SerialisationHelper.Save<UserOptions>(Constants.UserOptionsFileName, _userOptions);
        }
    }
}
