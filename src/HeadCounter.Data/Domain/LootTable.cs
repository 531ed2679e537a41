/*
 * Serializable holder for a list of loot items. The constructor leaves the list unset, so Items
 * returns null until a list is assigned. The setter stores a reference to the caller's list, not a
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Data.Domain
{
    [Serializable]
    public class LootTable
    {
        private List<LootItem> _items;

        #region Constructors

        public LootTable()
        {
        }

        #endregion

        #region Properties

        public List<LootItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items=value;
            }
        }

        #endregion
    }
}
