/*
 * Zips the files that match a wildcard in the data folder into the archive folder. It then trims
 * old archives down to the user's MaxBackups setting and raises BackupComplete. If no ArchiveName
 * is set, a fresh timestamped name comes from the ArchiveManager. Both folder properties store
 * their value with a trailing "/", so file names can be added directly onto them.
 */
using System;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.Utilities;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Backup
{
    public class BackupService : IBackupService
    {
        private String _dataLocation;
        private String _archiveLocation;
        /// <summary>
        /// The delegate behind the public BackupComplete event. It is null while no handler is
        /// attached.
        /// </summary>
        private event Action BackupCompleteHandlers;

        private readonly SimpleArchiveTool _archiver = new SimpleArchiveTool();
        private readonly ArchiveManager _archiveManager = new ArchiveManager();
        /// <summary>
        /// Read once per type from the StructureMap container. MaxBackups is read from it on each
        /// backup.
        /// </summary>
        private static readonly IUserOptions UserOptions = ObjectFactory.GetInstance<IUserOptions>();

        public String DataLocation
        {
            get { return _dataLocation; }
            set
            {
                _dataLocation = value;
                _dataLocation = EnsureTrailingSlash(_dataLocation);
            }
        }

        public String DataWildcard { get; set; }

        public String ArchiveLocation
        {
            get { return _archiveLocation; }
            set
            {
                _archiveLocation = value;
                _archiveLocation = EnsureTrailingSlash(_archiveLocation);
            }
        }

        public String ArchiveName { get; set; }

        public void Backup()
        {
            // The manager has to know the folder before it generates names or trims archives.
            _archiveManager.ArchiveLocation = ArchiveLocation;

            var fileName = ArchiveLocation;
            if (String.IsNullOrEmpty(ArchiveName))
            {
                fileName += _archiveManager.GenerateName();
            }
            else
            {
                fileName += ArchiveName;
            }

            _archiver.MakeArchive(fileName, DataLocation + DataWildcard);
            // Trimming runs after the new archive is written, so the new archive counts toward
            // MaxBackups and an older one is removed in its place.
            _archiveManager.TrimArchive(UserOptions.MaxBackups);

            OnBackupComplete();
        }

        public event Action BackupComplete
        {
            add { BackupCompleteHandlers += value; }
            remove { BackupCompleteHandlers -= value; }
        }

        private void OnBackupComplete()
        {
            // Checks for null because invoking a delegate with no handlers attached would throw.
            if (BackupCompleteHandlers != null)
            {
                BackupCompleteHandlers();
            }
        }

        private String EnsureTrailingSlash(String directoryName)
        {
            if (!directoryName.EndsWith("/"))
                directoryName += "/";

            return directoryName;
        }
    }
}
