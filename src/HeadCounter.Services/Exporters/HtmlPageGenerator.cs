/*
 * Builds one static HTML page by reading the default.html template line by line. Each line has its
 * {title}, {guild}, {tabs}, {content} and {footer} placeholders replaced before it is written into
 * the HTML output folder. The tab strip comes from the PageController, and the body comes from the
 * page's own generator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Exporters
{
    public class HtmlPageGenerator
    {
        private readonly PageController _pages = new PageController();
        private readonly String _guildName;

        public HtmlPageGenerator(String guildName, PageController pages)
        {
            // Replaces the controller made by the field initialiser with the one that was passed
            // in.
            _pages = pages;
            _guildName = guildName;
        }

        public void CreatePage(Page page)
        {
            // Both the tabs and the body are wrapped in a full-width container of span 24.
            XElement tabs = HtmlSnippetHelper.ContentContainer(24, _pages.GenerateTabSection(page.Filename));
            XElement content = HtmlSnippetHelper.ContentContainer(24, page.Generator());

            var injectableContent = new Dictionary<String, String>
                                        {
                                            {"{title}",   page.Name},
                                            {"{guild}",   _guildName},
                                            {"{tabs}",    tabs.ToString()},
                                            {"{content}", content.ToString()},
                                            {"{footer}",  MakeWebPageFooter().ToString()}
                                        };

            MakePageFromInjectableContent(page.Filename, injectableContent);
        }

        private void MakePageFromInjectableContent(String filename, Dictionary<String, String> injectableContent)
        {
            // The file name is added directly onto the HTML directory, so that constant has to end
            // with a separator.
            var fileLocation = Constants.HtmlDirectory + filename;
            if (File.Exists(fileLocation))
                File.Delete(fileLocation);

            using (var writer = File.CreateText((fileLocation)))
            {
                // The template is opened by a relative path, so it is looked up in the process's
                // current directory.
                using (var reader = File.OpenText("default.html"))
                {
                    String line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Every marker is applied to every line. A placeholder is only replaced
                        // when it sits whole on one line of the template.
                        injectableContent.ForEach((c) => line = Inject(line, c.Key, c.Value));
                        writer.WriteLine(line);
                    }
                }
            }
        }

        private String Inject(String line, String marker, String content)
        {
            if (line.Contains(marker))
            {
                line = line.Replace(marker, content);
            }

            return line;
        }

        private XElement MakeWebPageFooter()
        {
            var now = DateTime.Now;
            // The date is the long local date and the time is converted to UTC, all set in a small
            // monospace element centred in 12 columns.
            var footer = HtmlSnippetHelper.CenteredContentContainer(12, new XElement("tt", new XAttribute("class", "small"),
                now.ToLongDateString() + " " + now.ToUniversalTime().ToShortTimeString() + " UTC"));
            return footer;
        }
    }
}
