/*
 * Zips every file matching a file-name pattern, such as logs\*.txt, into a new archive, replacing
 * any archive already at that name.
 */
using System.IO;
using System.IO.Compression;

namespace ZentaRen.Utilities
{
    public class SimpleArchiveTool
    {
        public void MakeArchive(string archiveFileName, string wildcardPath)
        {
            var directory = Path.GetDirectoryName(wildcardPath);
            // With no folder part, as in "*.xml", the search runs in the current directory, and it
            // covers only the top folder.
            var files = Directory.GetFiles(string.IsNullOrEmpty(directory) ? "." : directory, Path.GetFileName(wildcardPath));

            // The delete is needed because opening in Create mode fails when the file already
            // exists.
            if (File.Exists(archiveFileName))
                File.Delete(archiveFileName);

            using (var archive = ZipFile.Open(archiveFileName, ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    // Entries take the bare file name, so the archive is flat.
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
        }
    }
}
