using System;
using System.Collections.Generic;
using NLog;

//--------
// class HelpPage
// Represents one page of the instructions: a key (the name that link items use to open
// the page) and the ordered PageItems shown on it.
//
namespace MidaRo.BribeVan
{
    /// <summary>
    /// One help page: its key and its items, in the order they are laid out and drawn.
    /// </summary>
    public class HelpPage
    {
        //========
        // Public
        //========
        //--------------
        // Public Const
        //--------------
        public static String CLASS_NAME = typeof(HelpPage).Name;

        //-----------
        // Properties
        //-----------
        public String Key { get { return mKey; } }

        //-------------
        // Constructor
        //-------------
        public HelpPage(String aKey, List<PageItem> aItems)
        {
            // Used when reading the help file; the page keeps the given list.
            mKey = aKey;
            mTheList = aItems;
        }
        public HelpPage(HelpPage from)
        {
            // A deep copy: each item is copied, so laying out the copy leaves the source alone.
            mKey = from.mKey;
            mTheList = new List<PageItem>();
            foreach (PageItem pi in from.mTheList)
            { mTheList.Add(new PageItem(pi)); }
        }

        //-----------
        // GetCount
        //-----------
        public int GetCount()
        { return mTheList.Count; }

        //-----------
        // GetItem
        //-----------
        public PageItem GetItem(int aIdx)
        {
            // An index out of range gives null.
            if (aIdx < 0 || aIdx >= mTheList.Count)
            { return null; }
            return mTheList[aIdx];
        }

        //----------
        // Logit
        //----------
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            if (!logger.IsEnabled(lvl))
            { return; }
            logger.Log(lvl, indent + hdr + " HelpPage: Key='" + mKey + "', cnt=" + mTheList.Count);
            for (int i = 0; i < mTheList.Count; i++)
            { mTheList[i].Logit(indent + "  ", "[" + i + "]", lvl); }
        }

        //========
        // Private
        //========
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private String mKey;
        private List<PageItem> mTheList;
    } // End of class HelpPage
} // End of namespace BribeVan
