/*
 * Relative folder and file names for the stored data. Const values are compiled into each assembly
 * that uses them, while the static readonly UserOptionsFileName is read at run time. The file
 * paths spell out xml/ rather than reuse XmlDirectory.
 */
namespace ZentaRen.HeadCounter.Data
{
    public static class Constants
    {
        public const string
        XmlDirectory            = "xml/",
        HtmlDirectory           = "html/",
        RawXmlDirectory         = "importedxml/",
        BackupDirectory         = "backups/",
        OptionsFileName         = "xml/options.xml",
        GuildFileName           = "xml/guild.xml",
        LoottableFileName       = "xml/loottable.xml",
        RaidsFileName           = "xml/raids.xml",
        MainArchiveName         = "headcounter-data.zip",
        MainArchivePathName     = "xml/headcounter-data.zip";

        public readonly static string
        UserOptionsFileName     = "useroptions.xml";
    }
}
