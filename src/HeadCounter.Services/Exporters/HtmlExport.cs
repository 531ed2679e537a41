/*
 * Builds the HTML report pages for the guild. `CreatePages` registers three pages in a
 * `PageController`, each with a filename, a title and a static method that builds its raider
 * table. `Export` hands the guild name and that controller to `HtmlPageGenerator`, then asks it to
 * create each registered page in turn. Every table is built from `Guild.ActiveRaidersByMain` when
 * its page is generated, so it shows the raider data as it stands at that moment.
 */
using System.Xml.Linq;
using ZentaRen.HeadCounter.Data.Common;
using StructureMap;
using ZentaRen.HeadCounter.Data.Interfaces;
using System.Linq;

namespace ZentaRen.HeadCounter.Services.Exporters
{
    public class HtmlExport
    {

        /// <summary>
        /// Resolved from the container once for the class and shared by the three table builders.
        /// </summary>
        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        public void Export()
        {
            var pages = CreatePages();
            // The generator receives the whole controller as well as creating each page, which
            // lets it reach the full page set while building any one page.
            var pageGenerator = new HtmlPageGenerator(Guild.Name, pages);
            pages.ForEach(pageGenerator.CreatePage);
        }

        private static PageController CreatePages()
        {
            // The collection initializer calls `PageController.Add` for each entry, in the order
            // written here. The filenames become the dictionary keys and the tab link targets, so
            // they must be unique.
            var pageController = new PageController
                                                 {
                                                     {"att6.html", "6Wk Attendance", GenerateShortAttendanceContent }, 
                                                     {"att12.html", "12Wk Attendance", GenerateLongAttendanceContent}, 
                                                     {"priority.html", "Loot Priority", GeneratePriorityContent}
                                                 };
            return pageController;
        }

        private static XElement GenerateShortAttendanceContent()
        {
            // The LINQ query is nested inside the table element and is enumerated when that
            // element is built, so the rows reflect the raider list as it is during this call.
            var content = HtmlSnippetHelper.CenteredContentContainer(22,
                new XElement("table", new XElement("caption", "Raiders (By 6wkAtt%)"),
                    new XElement("tr", new XElement("th", "Name"), new XElement("th", "Class"), new XElement("th", "6WkAtt%"),
                                       new XElement("th", "Count"), new XElement("th", "Value"), new XElement("th", "Rate"),
                                       new XElement("th", "Priority")),
                    from r in Guild.ActiveRaidersByMain.OrderByDescending(r => r.ShortPeriodAttendance)
                    select
                        new XElement("tr",
                                     new XElement("td", HtmlSnippetHelper.MakeRaiderCell(r.MainName)),
                                     new XElement("td", r.Class),
                                     new XElement("td", r.ShortPeriodAttendance.ToString("F2") + " / " + r.ShortPeriodAllAttendance.ToString("F2")),
                                     new XElement("td", r.ShortPeriodLootCount),
                                     new XElement("td", r.ShortPeriodLootValue.ToString("F2")),
                                     new XElement("td", r.ShortPeriodLootRate.ToString("F2")),
                                     new XElement("td", r.ShortPeriodRelativeLootPriority.HasValue ? r.ShortPeriodRelativeLootPriority.Value.ToString("F2") : "--"))));
            return content;
        }

        private static XElement GenerateLongAttendanceContent()
        {
            // Has the same columns as the six-week table, but every figure uses the long-period
            // properties and rows are sorted by long-period attendance, highest first.
            var content = HtmlSnippetHelper.CenteredContentContainer(22,
                new XElement("table", new XElement("caption", "Raiders (By 12wkAtt%)"),
                      new XElement("tr", new XElement("th", "Name"), new XElement("th", "Class"), new XElement("th", "12WkAtt%"),
                                         new XElement("th", "Count"), new XElement("th", "Value"), new XElement("th", "Rate"),
                                         new XElement("th", "Priority")),
                      from r in Guild.ActiveRaidersByMain.OrderByDescending(r => r.LongPeriodAttendance)
                      select
                          new XElement("tr",
                                       new XElement("td", HtmlSnippetHelper.MakeRaiderCell(r.MainName)),
                                       new XElement("td", r.Class),
                                       new XElement("td", r.LongPeriodAttendance.ToString("F2") + " / " + r.LongPeriodAllAttendance.ToString("F2")),
                                       new XElement("td", r.LongPeriodLootCount),
                                       new XElement("td", r.LongPeriodLootValue.ToString("F2")),
                                       new XElement("td", r.LongPeriodLootRate.ToString("F2")),
                                       new XElement("td", r.LongPeriodRelativeLootPriority.HasValue ? r.LongPeriodRelativeLootPriority.Value.ToString("F2") : "--"))));
            return content;
        }

        private static XElement GeneratePriorityContent()
        {
            // Rows are sorted by `ShortPeriodLootPriority` from lowest to highest, with main name
            // breaking ties so the order stays stable. The cells use the short-period figures, the
            // same as the six-week page.
            var content = HtmlSnippetHelper.CenteredContentContainer(22,
                new XElement("table", new XElement("caption", "Raiders (By Priority)"),
                    new XElement("tr", new XElement("th", "Name"), new XElement("th", "Class"), new XElement("th", "6WkAtt%"),
                                       new XElement("th", "Count"), new XElement("th", "Value"), new XElement("th", "Rate"),
                                       new XElement("th", "Priority")),
                    from r in Guild.ActiveRaidersByMain.OrderBy(r => r.ShortPeriodLootPriority).ThenBy(r=>r.MainName)
                    select
                        new XElement("tr",
                                     new XElement("td", HtmlSnippetHelper.MakeRaiderCell(r.MainName)),
                                     new XElement("td", r.Class),
                                     new XElement("td", r.ShortPeriodAttendance.ToString("F2") + " / " + r.ShortPeriodAllAttendance.ToString("F2")),
                                     new XElement("td", r.ShortPeriodLootCount),
                                     new XElement("td", r.ShortPeriodLootValue.ToString("F2")),
                                     new XElement("td", r.ShortPeriodLootRate.ToString("F2")),
                                     new XElement("td", r.ShortPeriodRelativeLootPriority.HasValue ? r.ShortPeriodRelativeLootPriority.Value.ToString("F2") : "--"))));
            return content;
        }

    }
}
