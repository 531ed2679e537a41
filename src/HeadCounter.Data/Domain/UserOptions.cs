/*
 * Holds per-user settings, a HeadCounter path, a backup limit and FTP connection details, as
 * public properties that XmlSerializer can save and reload.
 */
using System;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;
using System.Xml.Serialization;

namespace ZentaRen.HeadCounter.Data.Domain
{
    [Serializable]
    public class UserOptions
    {
        public string HeadCounterPath { get; set; }
        public int MaxBackups { get; set; }

        // FTP Settings
        public string FTPDomain { get; set; }
        public string FTPPath { get; set; }
        public string FTPUserName { get; set; }
        public string FTPPassword { get; set; }
    }
}
