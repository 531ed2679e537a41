/*
 * Per-user settings: the HeadCounter path, a backup limit and FTP connection details, saved
 * through IPersistable.
 */
namespace ZentaRen.HeadCounter.Data.Interfaces
{
    public interface IUserOptions : IPersistable
    {
        string HeadCounterPath { get; set; }
        int MaxBackups { get; set; }

        string FTPDomain { get; set; }
        string FTPPath { get; set; }
        string FTPUserName { get; set; }
        string FTPPassword { get; set; }
    }
}
