/*
 * Sets up one shared environment for every test class. TestRegistry supplies the non-WPF services.
 * The static constructor runs once: it creates a scratch working folder, starts a local Armory
 * server, routes web requests to it through the default proxy, and only then initialises the
 * container and the program service. Each test's constructor waits for pending Armory work, then
 * empties the shared raids, raiders and loot table so the test starts clean. Parallel runs are
 * disabled for the assembly because all tests share the current directory, the container and these
 * models.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using HeadCounter.Armourer;
using HeadCounter.Armourer.Stubs;
using StructureMap;
using Xunit;
using ZentaRen.Base;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;
using ZentaRen.HeadCounter.Services.Backup;
using ZentaRen.HeadCounter.Services.Calculators;
using ZentaRen.HeadCounter.Services.Exporters;
using ZentaRen.HeadCounter.Services.Forums;
using ZentaRen.HeadCounter.Services.Publishers;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HeadCounter.Tests
{
    // The non-WPF registrations of the program's HeadCounterRegistry.
    public class TestRegistry : Registry
    {
        public TestRegistry()
        {
            // The open generic registration maps every ILog<T> to Log4NetLog<T> as a singleton.
            For(typeof(ILog<>)).Singleton().Use(typeof(Log4NetLog<>));
            For<IArmouryService>().Singleton().Use<ArmouryService>();
            For<ICalculationService>().Singleton().Use<CalculationService>();
            // Backup, export, forum and publishing services are not marked Singleton. The backup
            // test fetches a fresh backup service on each run and sets its locations every time.
            For<IBackupService>().Use<BackupService>();
            For<IExportService>().Use<ExporterService>();
            For<IForumFormatter>().Use<phpBBFormatter>();
            For<IPublishingService>().Use<Publisher>();
        }
    }

    // One container for the whole test run, in a scratch working folder laid out as the program's start lays it out;
    // the Armory stand-in answers every download from the Armoury folder beside the tests.
    public abstract class HeadCounterTest
    {
        /// <summary>
        /// A GUID in the name gives each test run its own folder under the system temp path.
        /// </summary>
        public static readonly string WorkFolder = Path.Combine(Path.GetTempPath(), "headcounter-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string ArmouryFolder = Path.Combine(AppContext.BaseDirectory, "Armoury");
        public static readonly ArmouryServer Armoury;

        static HeadCounterTest()
        {
            var output = AppContext.BaseDirectory;
            Directory.CreateDirectory(WorkFolder);
            // Changing the working directory makes the program's relative paths, such as the xml
            // and html folders, resolve inside the scratch folder.
            Directory.SetCurrentDirectory(WorkFolder);
            Directory.CreateDirectory(Constants.XmlDirectory);
            Directory.CreateDirectory(Constants.HtmlDirectory);
            // The HTML template is copied from the build output into the working folder, where the
            // program's relative paths look.
            File.Copy(Path.Combine(output, "default.html"), "default.html");

            Armoury = new ArmouryServer(0, ArmouryFolder);
            Armoury.Start();
            // The proxy is built from the port the started server reports, so web requests made
            // through the default proxy reach this server whatever host they name.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Armoury.Port);

            ObjectFactory.Initialize(x =>
                                         {
                                             x.AddRegistry<TestRegistry>();
                                             x.AddRegistry<DataRegistry>();
                                         });
            // Initialise is called once for the whole run, after both registries have been added.
            ObjectFactory.GetInstance<IHeadCounterService>().Initialise();
        }

        protected readonly IOptions Options;
        protected readonly IGuild Guild;
        protected readonly IRaidHistory RaidHistory;
        protected readonly ILootTable LootTable;

        protected HeadCounterTest()
        {
            WaitForArmoury();
            Options = ObjectFactory.GetInstance<IOptions>();
            Guild = ObjectFactory.GetInstance<IGuild>();
            RaidHistory = ObjectFactory.GetInstance<IRaidHistory>();
            LootTable = ObjectFactory.GetInstance<ILootTable>();

            // ToList copies each collection first, because the removal calls change the
            // collections being iterated.
            RaidHistory.Raids.ToList().ForEach(RaidHistory.RemoveRaid);
            Guild.Raiders.ToList().ForEach(r => Guild.RemoveRaider(r.Identity));
            // The loot table is cleared outright, so each test holds only the items it registers
            // through AddItem.
            LootTable.Items.Clear();
        }

        protected LootItem AddItem(int id, LootSlot slot, int iLevel)
        {
            // Every item gets the same zone and boss, which the forum and import tests expect in
            // their output.
            var item = new LootItem { ID = id, Name = "Item " + id, Slot = slot, iLevel = iLevel, Zone = "Icecrown Citadel", Boss = "Lord Marrowgar" };
            LootTable.Items.Add(item);
            return item;
        }

        protected void AddRaiders(DateTime joined, params string[] names)
        {
            foreach (var name in names)
                Guild.AddRaider(name, CharacterClass.Warrior, CharacterRace.Human, joined);
        }

        protected Raid AddRaid(DateTime date, bool optional, params string[] attendees)
        {
            // Each attendee gets 180 minutes in a Normal25 raid in the same zone.
            var raid = new Raid { Date = date, Zone = "Icecrown Citadel", Difficulty = RaidDifficulty.Normal25, Optional = optional };
            foreach (var name in attendees)
                raid.AddRaider(name, 180);
            RaidHistory.AddRaid(raid);
            return raid;
        }

        // Runs the Armory service until its queues are empty: a failed download ends a run and leaves the rest queued.
        protected static void WaitForArmoury()
        {
            var service = ObjectFactory.GetInstance<IArmouryService>();
            // Up to 400 rounds of 25 ms, about ten seconds. The loop continues while work is
            // queued or the worker is still busy.
            for (var i = 0; i < 400 && (service.IsWorking() || ((BackgroundWorker)service).IsBusy); i++)
            {
                // The run is started again only when the worker is idle, so a queue left by a
                // failed download is picked up without overlapping a run in progress.
                if (!((BackgroundWorker)service).IsBusy)
                    service.RunArmouryServiceAsync();
                Thread.Sleep(25);
            }
        }
    }
}
