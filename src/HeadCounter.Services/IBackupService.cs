/*
 * Contract for backing up data files matching a wildcard into a named archive, raising
 * BackupComplete afterwards.
 */
using System;

namespace ZentaRen.HeadCounter.Services
{
    public interface IBackupService
    {
        string DataLocation { get; set; }
        string DataWildcard { get; set; }
        string ArchiveLocation { get; set; }
        string ArchiveName { get; set; }
        void Backup();
        event Action BackupComplete;
    }
}
