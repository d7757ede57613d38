using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using NLog;

using MidaRo.ScLib;

//--------
// class HelpList
// Represents the instructions: every HelpPage read from the help file, and the current one.
//  The help file looks like
//   <HelpList>
//     <HelpPage Key="Contents">
//       <PageItem Over="-6" Down="-6" Font="Arial24Bold" Text="How to Play" />
//       <PageItem Over="100" Down="150" Font="Arial16Bold" Text="Some words." />
//       <PageItem Over="-4" Down="-1" Font="Arial18Bold" Text="Orders" Link="Orders" />
//       <PageItem Over="900" Down="150" Image="spock" />
//     </HelpPage>
//   </HelpList>
//  Over and Down are required; Text, Font, Image and Link are optional. An item with text
//  needs a font that SpriteFontList knows.
//
namespace MidaRo.BribeVan
{
    /// <summary>
    /// The list of help pages read from the help file. FindLink finds a page by its key.
    /// </summary>
    public class HelpList
    {
        //========
        // Public
        //========
        //--------------
        // Public Const
        //--------------
        public static String CLASS_NAME = typeof(HelpList).Name;

        //-----------
        // Properties
        //-----------
        public int CurIdx { get { return mCurIdx; } set { mCurIdx = value; } }

        //-------------
        // Constructor
        //-------------
        public HelpList()
        {
            mTheList = new List<HelpPage>();
            mCurIdx = 0;
        }

        //-----------
        // ReadFile
        //-----------
        public Boolean ReadFile(String aPath, SpriteFontList aFontList, TextureList aTextureList)
        {
            // The pages replace the list only when the whole file was read; on any failure the
            // list is left as it was and false is returned.
            List<HelpPage> pages = new List<HelpPage>();
            try
            {
                XDocument doc = XDocument.Load(aPath);
                foreach (XElement pageEl in doc.Root.Elements("HelpPage"))
                {
                    String key = (String)pageEl.Attribute("Key");
                    List<PageItem> items = new List<PageItem>();
                    foreach (XElement itemEl in pageEl.Elements("PageItem"))
                    {
                        PageItem pi = ReadItem(itemEl, aFontList, aTextureList,
                            "page '" + key + "' item " + items.Count);
                        if (pi == null)
                        { return false; }
                        items.Add(pi);
                    }
                    pages.Add(new HelpPage(key, items));
                }
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception reading '" + aPath + "': '" + e + "'");
                return false;
            }

            mTheList = pages;
            mCurIdx = 0;
            logger.Info(CLASS_NAME + ".ReadFile: read " + pages.Count + " pages from '" + aPath + "'");
            return true;
        }

        //-----------
        // GetCount
        //-----------
        public int GetCount()
        { return mTheList.Count; }

        //-----------
        // GetItem
        //-----------
        public HelpPage GetItem(int aIdx)
        {
            // An index out of range gives null.
            if (aIdx < 0 || aIdx >= mTheList.Count)
            { return null; }
            return mTheList[aIdx];
        }

        //-----------
        // FindLink
        //-----------
        public int FindLink(String aLink)
        {
            // The index of the first page whose key equals the link exactly, or -1.
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].Key == aLink)
                { return i; }
            }
            return -1;
        }

        //----------
        // Logit
        //----------
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            if (!logger.IsEnabled(lvl))
            { return; }
            logger.Log(lvl, indent + hdr + " HelpList: cnt=" + mTheList.Count + ", CurIdx=" + mCurIdx);
            for (int i = 0; i < mTheList.Count; i++)
            { mTheList[i].Logit(indent + "  ", "[" + i + "]", lvl); }
            logger.Log(lvl, indent + "End of HelpList");
        }

        //========
        // Private
        //========
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private List<HelpPage> mTheList;
        private int mCurIdx;

        //-----------
        // ReadItem
        //-----------
        private static PageItem ReadItem(XElement aEl, SpriteFontList aFontList,
            TextureList aTextureList, String aWhere)
        {
            // Returns null, after logging why, when the item cannot be used.
            PageItem pi = new PageItem();
            int over, down;
            if (!Int32.TryParse((String)aEl.Attribute("Over"), NumberStyles.Integer,
                    CultureInfo.InvariantCulture, out over) ||
                !Int32.TryParse((String)aEl.Attribute("Down"), NumberStyles.Integer,
                    CultureInfo.InvariantCulture, out down))
            {
                logger.Error(CLASS_NAME + ".ReadFile: " + aWhere + " needs whole-number Over and Down");
                return null;
            }
            pi.Over = over;
            pi.Down = down;
            pi.Text = (String)aEl.Attribute("Text") ?? "";
            pi.Image = (String)aEl.Attribute("Image") ?? "";
            pi.Link = (String)aEl.Attribute("Link") ?? "";

            String fontName = (String)aEl.Attribute("Font") ?? "";
            if (fontName.Length > 0)
            { pi.Font = aFontList.GetFont(fontName); }
            if (pi.Text.Length > 0 && pi.Font == null)
            {
                logger.Error(CLASS_NAME + ".ReadFile: " + aWhere + " has text but no known font '" + fontName + "'");
                return null;
            }

            // A missing picture is not fatal: the item keeps a null texture and draws nothing.
            if (pi.Image.Length > 0)
            {
                pi.ImageTx = aTextureList.GetTexture2D(pi.Image);
                if (pi.ImageTx == null)
                { logger.Warn(CLASS_NAME + ".ReadFile: " + aWhere + " image '" + pi.Image + "' not found"); }
            }
            return pi;
        }
    } // End of class HelpList
} // End of namespace BribeVan
