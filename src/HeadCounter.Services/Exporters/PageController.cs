/*
 * Holds the report pages keyed by filename. `Add` lets pages be declared with a collection
 * initializer, enumerating the controller yields the pages, and `GenerateTabSection` turns them
 * into a tab menu that marks one page as current.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace ZentaRen.HeadCounter.Services.Exporters
{
    public class Page
    {
        public string Name { get; set; }
        public string Filename { get; set; }
        public ContentGenerator Generator;
    }

    public class PageController : IEnumerable<Page>
    {
        readonly Dictionary<string, Page> _pages = new Dictionary<string, Page>();

        public void Add(string filename, string pagename, ContentGenerator generator)
        {
            // `Dictionary.Add` throws `ArgumentException` if the filename is already registered.
            _pages.Add(filename, new Page { Name = pagename, Filename = filename, Generator = generator });
        }

        public Page this[string filename]
        {
            get
            {
                Page page;
                // An unknown filename leaves `page` null, so this indexer returns null rather than
                // throwing.
                _pages.TryGetValue(filename, out page);
                return page;
            }
        }

        public IEnumerator<Page> GetEnumerator()
        {
            return _pages.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public XElement GenerateTabSection(string selected)
        {
            // There is one list item per page. The page whose filename equals `selected` gets a
            // link with class "selected" and no href, and every other page gets a link whose href
            // is its filename.
            var s = new XElement("ul", new XAttribute("id", "tabmenu"),
                    from t in _pages
                    select new XElement("li", t.Key == selected
                                                 ? new XElement("a", new XAttribute("class", "selected"), t.Value.Name)
                                                 : new XElement("a", new XAttribute("href", t.Key), t.Value.Name)));
            return s;
        }
    }
}
