/*
 * Queues item ids and downloads each item's tooltip XML, returning its itemTooltip element. It
 * also saves the item's icon image into a local icons folder when that file is not already there.
 * The queue is locked with _sync, as in Census. Unlike Census, a parse failure throws
 * SystemException. Thrown from Download, that exception reaches the completion event as its Error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.IO;

namespace HeadCounter.Armourer.Requesters
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class Itemiser : WebRequester
    {
        private readonly object _sync = new object();
        private readonly Queue<int> _itemQueue = new Queue<int>();

        public void EnqueueGetItem(int itemId)
        {
            lock (_sync)
            {
                // Ids are deduplicated by value, but only while still queued. Enqueuing 1234 twice
                // before it is dequeued gives one download.
                if (!_itemQueue.Contains(itemId))
                {
                    _itemQueue.Enqueue(itemId);
                }
            }
        }

        public override RequesterDataType GetDataType()
        {
            return RequesterDataType.Item;
        }

        public override bool HasWork()
        {
            lock (_sync)
            {
                return _itemQueue.Count() > 0;
            }
        }

        public override System.Xml.Linq.XElement RequestData(BackgroundWorker worker)
        {
            var id = 0;
            lock (_sync)
            {
                id = _itemQueue.Dequeue();
            }       
            worker.ReportProgress(0, "Downloading item " + id);
            return GetItem(id);
        }

        private System.Xml.Linq.XElement GetItem(int id)
        {
            var uri = GetItemUri(id);
            var data = GetWebData(uri);
            System.Xml.Linq.XElement item = null;
            // An empty response skips parsing and returns null, which Download reports as an
            // error.
            if(!string.IsNullOrEmpty(data))
            {
                try
                {
                    item =
                    System.Xml.Linq.XElement.Parse(data)
                        .Element("itemTooltips")
                        .Element("itemTooltip");

                    var icon = item.Element("icon");
                    if(icon != null)
                    {
                        var iconfile = GetIconFileName(icon.Value);
                        // An existing file is kept, so each icon is fetched once per working
                        // directory. A null name means the icon value would resolve outside the
                        // icons folder, and nothing is downloaded.
                        if (iconfile != null && !File.Exists(iconfile))
                        {
                            // Failures inside GetWebFile are either swallowed there or rethrown
                            // into the catch below.
                            GetWebFile(GetIconAddress(icon.Value), iconfile);
                        }
                    }                     
                }
                catch (Exception ex)
                {
                    throw new SystemException("Error parsing xml for item " + id + " " + ex.Message);
                }
            }
            return item;
        }

        private Uri GetItemUri(int id)
        {
            return new Uri(string.Format("http://www.wowarmory.com/item-tooltip.xml?i={0}", id));
        }

        private string GetIconAddress(string icon)
        {
            return string.Format("http://www.wowarmory.com//wow-icons//_images//64x64//{0}.jpg", icon);
        }

        private string GetIconFileName(string icon)
        {
            // Relative to the process's current working directory.
            if(!Directory.Exists("icons"))
            {
                Directory.CreateDirectory("icons");
            }
            var fileName = "icons//" + icon + ".jpg";
            // The trailing separator keeps a sibling folder such as icons2 from passing the prefix
            // check.
            var iconDir = Path.GetFullPath("icons").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                          + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(fileName);
            // For example, "inv_sword_01" resolves inside the folder and is accepted, while a
            // value starting with "../" resolves above it and gets null.
            if (!fullPath.StartsWith(iconDir, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return fileName;
        }
    }
}
