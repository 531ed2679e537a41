/*
 * Checks the HTML and Lua exports against one shared setup: an item, two Warrior raiders in one
 * raid, and Aldor winning that item. Calculations run before any export. The HTML test reads three
 * generated pages from the html folder. The Lua test reads the data file the export writes into
 * the configured add-on folder.
 */
using System;
using System.IO;
using StructureMap;
using Xunit;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using ZentaRen.HeadCounter.Services;

namespace HeadCounter.Tests
{
    public class ExportTests : HeadCounterTest
    {
        private static readonly DateTime RaidDate = new DateTime(2010, 3, 2, 20, 0, 0);

        public ExportTests()
        {
            AddItem(50010, LootSlot.Head, 251);
            AddRaiders(RaidDate, "Aldor", "Brom");
            var raid = AddRaid(RaidDate, false, "Aldor", "Brom");
            raid.AddLoot(50010, RaidDate, "Item 50010", "Lord Marrowgar", "Aldor", LootOutcome.Won);
            // Process is called only after the raid and its loot are in place, so the figures it
            // produces include them.
            ObjectFactory.GetInstance<ICalculationService>().Process();
        }

        [Fact]
        public void HtmlExportWritesEachPageFromTheTemplate()
        {
            Guild.Name = "Knights of Test";
            ObjectFactory.GetInstance<IExportService>().Export(ExportType.Html);

            // Each entry holds a file name and a page heading split on '|'. For example,
            // "att6.html|6Wk Attendance" gives the file att6.html and the expected heading "6Wk
            // Attendance".
            foreach (var page in new[] { "att6.html|6Wk Attendance", "att12.html|12Wk Attendance", "priority.html|Loot Priority" })
            {
                var parts = page.Split('|');
                var html = File.ReadAllText(Path.Combine("html", parts[0]));
                Assert.Contains("<title>Knights of Test - " + parts[1] + "</title>", html);
                Assert.Contains("<a class=\"Warrior\" href=\"Aldor.html\">Aldor</a>", html);
                Assert.Contains("<a class=\"Warrior\" href=\"Brom.html\">Brom</a>", html);
                Assert.Contains("<a class=\"selected\">" + parts[1] + "</a>", html);
                // Splitting on the marker gives one more part than there are matches, so a length
                // of 2 means exactly one navigation link is marked selected.
                Assert.Equal(2, html.Split("class=\"selected\"").Length);
            }
        }

        [Fact]
        public void LuaExportWritesALinePerActiveRaiderIntoTheAddOnFolder()
        {
            var userOptions = ObjectFactory.GetInstance<IUserOptions>();
            var addOn = Path.Combine(WorkFolder, "Broker_HeadCounter");
            Directory.CreateDirectory(addOn);
            Guild.FindRaider("Brom").IsInactive = true;
            userOptions.HeadCounterPath = addOn;

            ObjectFactory.GetInstance<IExportService>().Export(ExportType.Lua);

            var lines = File.ReadAllLines(Path.Combine(addOn, "hcrData.lua"));
            Assert.Equal("hcr = {", lines[0]);
            Assert.StartsWith("    [\"Aldor\"] = { Class=\"Warrior\", Count=\"1\", ", lines[1]);
            Assert.Equal("};", lines[2]);

            // The same export is expected to throw FileNotFoundException when the path points at a
            // folder that was never created.
            userOptions.HeadCounterPath = Path.Combine(WorkFolder, "missing");
            Assert.Throws<FileNotFoundException>(() => ObjectFactory.GetInstance<IExportService>().Export(ExportType.Lua));
        }
    }
}
