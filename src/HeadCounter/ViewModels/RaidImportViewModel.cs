/*
 * Imports a raid from XML text or from a file. The text is parsed into a HeadCountRaidViewModel
 * held as Raid, where the view can show it. ImportRaidCommand then hands it to
 * HeadCountRaidImporter and clears it. The command is enabled only while a Raid is held and
 * reports IsValid.
 */
using System.IO;
using System.Windows.Input;
using System.Xml.Linq;
using ZentaRen.HeadCounter.Commands;
using ZentaRen.HeadCounter.Services;

namespace ZentaRen.HeadCounter.ViewModels
{
    public class RaidImportViewModel : ViewModelBase
    {
        private HeadCountRaidViewModel _raid;
        private DelegateCommand _importRaidCommand;

        public bool IsViewInScope { get; set; }

        public HeadCountRaidViewModel Raid
        {
            get { return _raid; }
            private set
            {
                _raid = value;
                OnPropertyChanged("Raid");
            }
        }

        public void BeginRaidImport(string text)
        {
            var raid = new HeadCountRaidViewModel();
            // XElement.Parse throws XmlException on malformed text. Raid then keeps its old value,
            // because it is assigned only after Load returns.
            raid.Load(XElement.Parse(text));
            Raid = raid;
        }

        public void BeginRaidImportFromFile(string fileName)
        {
            BeginRaidImport(File.ReadAllText(fileName));
        }

        #region Import Raid Command

        public ICommand ImportRaidCommand
        {
            get
            {
                if (_importRaidCommand == null)
                {
                    // The command is created on first read and reused, so every binding shares one
                    // instance.
                    _importRaidCommand = new DelegateCommand(ImportRaid, CanImportRaid);
                }
                return _importRaidCommand;
            }
        }

        private void ImportRaid()
        {
            new HeadCountRaidImporter(Raid).ImportRaid();
            // Clearing Raid makes CanImportRaid false until the next import begins.
            Raid = null;
        }

        private bool CanImportRaid()
        {
            return Raid != null && Raid.IsValid;
        }

        #endregion
    }
}
