/*
 * Keeps a folder of zip backups from growing without limit. It makes timestamped archive names,
 * and it deletes the oldest archives beyond a given count. The zip files are ranked by their
 * creation time. ArchiveLocation must be set before TrimArchive is called, because the folder scan
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Common;

namespace ZentaRen.HeadCounter.Services.Backup
{
    class ArchiveManager
    {
        public String ArchiveLocation { get; set; }

        /// <summary>
        /// Creates the shared backup folder on construction if it does not exist yet.
        /// </summary>
        public ArchiveManager()
        {
            if (!Directory.Exists(Constants.BackupDirectory))
                Directory.CreateDirectory(Constants.BackupDirectory);
        }

        public String GenerateName()
        {
            // Uses a 12-hour clock with an AM/PM marker, so the names stay unique within each day.
            var name = String.Format("hcr-{0:yyyy-MM-dd_hh-mm-ss-tt}.zip", DateTime.Now);
            return name;
        }

        /// <summary>
        /// Keeps only the newest `depth` archives. A depth of 0 turns trimming off. For example,
        /// with depth 5 and 7 archives, the 2 oldest are deleted.
        /// </summary>
        public void TrimArchive(Int32 depth)
        {
            if (depth == 0) return;

            var archiveFiles = GetExistingArchives();
            var excessItems = archiveFiles.Count() - depth;

            if (excessItems > 0)
            {
                // The dictionary is sorted by creation time, oldest first, so Take removes the
                // oldest archives.
                var filesToBeDeleted = archiveFiles.Take(excessItems);
                filesToBeDeleted.ForEach((filename) => File.Delete(filename.Value));
            }
        }


        private IDictionary<DateTime, string> GetExistingArchives()
        {
            var archives = new SortedDictionary<DateTime, string>();
            var directory = new DirectoryInfo(ArchiveLocation);
            var archiveFiles = directory.GetFiles("*.zip");

            foreach (var file in archiveFiles)
            {
                var created = file.CreationTimeUtc;
                // Two files with the same creation time are nudged apart by single ticks, so that
                // both stay in the dictionary.
                while (archives.ContainsKey(created))
                    created = created.AddTicks(1);
                archives.Add(created, file.FullName);
            }

            return archives;
        }
    }
}
