/*
 * Static helpers that wrap XML content in div elements for a 24-column grid layout, and that build
 * a styled link to a raider's own page. The raider is found by name through the guild from the
 * StructureMap container.
 */
using System;
using System.Xml.Linq;
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Exporters
{
    public static class HtmlSnippetHelper
    {
        private static readonly IGuild Guild = ObjectFactory.GetInstance<IGuild>();

        public static XElement ContentContainer(XElement content)
        {
            return new XElement("div", new XAttribute("class", "Container"), content);
        }

        /// <summary>
        /// Produces a class such as "span-24 last". The "last" marks the container as the end of
        /// its row.
        /// </summary>
        public static XElement ContentContainer(Int32 span, XElement content)
        {
            return new XElement("div", new XAttribute("class", String.Format("span-{0} last", span)), content);
        }

        public static XElement CenteredContentContainer(Int32 span, XElement content)
        {
            // Centres the content by putting half the unused columns in front of it. For example,
            // span 12 gives prepend-6, and span 11 gives 13 spare columns and prepend-6, since
            // integer division rounds down.
            var spareSpace = 24 - span;
            var prependSpace = spareSpace / 2;
            return new XElement("div", new XAttribute("class", String.Format("prepend-{0} span-{1} last", prependSpace, span)), content);
        }

        public static XElement MakeRaiderCell(string name)
        {
            Raider raider = Guild.FindRaider(name);

            // The class name is used as the CSS class, so the link can be styled to match the
            // raider's class.
            string css = raider.Class.ToString();
            return new XElement("a",
                new XAttribute("class", css),
                new XAttribute("href", raider.WebSafeName+".html"),
                raider.Name);
        }
    }
}
