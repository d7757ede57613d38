using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NLog;

// <summary> Classes SpriteFontItem and SpriteFontList
//    A font loaded from content under its asset name, and the list the game looks its fonts up
//    in. A font that can't be loaded is replaced by the fallback given.
// </summary>
namespace MidaRo.ScLib
{
    public class SpriteFontItem
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(SpriteFontItem).Name;

        public String NameValue { get { return mName; } }
        public SpriteFont SpriteFontValue { get { return mFont; } }

        //-------------
        // Constructor - aFamily, aSize and aBold describe the asset for the log
        //-------------
        public SpriteFontItem(ContentManager aContent, String aAsset, String aFamily, int aSize,
            Boolean aBold, SpriteFont aFallback)
        {
            mName = aAsset;
            mDesc = aFamily + " " + aSize + (aBold ? " bold" : "");
            try
            {
                mFont = aContent.Load<SpriteFont>(aAsset);
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ": can't load '" + aAsset + "': " + e.Message);
                mFont = aFallback;
            }
        }

        public override String ToString()
        {
            return "'" + mName + "' (" + mDesc + ")" + (mFont == null ? " null" : "");
        }

        //================
        // Private section
        //================
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private String mName;
        private String mDesc;
        private SpriteFont mFont;
    } // END of class SpriteFontItem

    public class SpriteFontList
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(SpriteFontList).Name;

        public void AddItem(SpriteFontItem aItem) { mTheList.Add(aItem); }
        public int GetCount() { return mTheList.Count; }

        //---------
        // GetFont - null when no item has the name
        //---------
        public SpriteFont GetFont(String aName)
        {
            SpriteFontItem item = mTheList.Find(f => f.NameValue == aName);
            return item == null ? null : item.SpriteFontValue;
        }

        //--------
        // Logit
        //--------
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " SpriteFontList: count=" + mTheList.Count);
            foreach (SpriteFontItem item in mTheList)
                logger.Log(lvl, indent + "  " + item);
        }

        //================
        // Private section
        //================
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private List<SpriteFontItem> mTheList = new List<SpriteFontItem>();
    } // END of class SpriteFontList
} // END of namespace MidaRo.ScLib
