using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NLog;

// <summary> Classes TextureItem and TextureList
//    A texture under a name, loaded from content or made in code, and the list the game looks
//    its textures up in by name. A texture that can't be loaded is replaced by the fallback
//    given, so a missing picture shows as that fallback instead of stopping the game.
// </summary>
namespace MidaRo.ScLib
{
    public class TextureItem
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(TextureItem).Name;

        public String NameValue { get { return mName; } }
        public Texture2D TextureValue { get { return mTexture; } }

        //-------------
        // Constructor
        //-------------
        public TextureItem(ContentManager aContent, String aFolder, String aName, Texture2D aFallback)
        {
            mName = aName;
            try
            {
                mTexture = aContent.Load<Texture2D>(aFolder + "/" + aName);
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ": can't load '" + aFolder + "/" + aName + "': " + e.Message);
                mTexture = aFallback;
            }
        }
        public TextureItem(Texture2D aTexture, String aName, Texture2D aFallback)
        {
            mName = aName;
            mTexture = aTexture ?? aFallback;
        }

        //================
        // Private section
        //================
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private String mName;
        private Texture2D mTexture;
    } // END of class TextureItem

    public class TextureList
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(TextureList).Name;

        public void AddItem(TextureItem aItem) { mTheList.Add(aItem); }
        public int GetCount() { return mTheList.Count; }

        //------------
        // SortAscend - by name
        //------------
        public void SortAscend()
        {
            mTheList.Sort((a, b) => String.CompareOrdinal(a.NameValue, b.NameValue));
        }

        //--------------
        // GetTexture2D - null when no item has the name
        //--------------
        public Texture2D GetTexture2D(String aName)
        {
            TextureItem item = mTheList.Find(t => t.NameValue == aName);
            return item == null ? null : item.TextureValue;
        }

        //--------
        // Logit
        //--------
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " TextureList: count=" + mTheList.Count);
            foreach (TextureItem item in mTheList)
            {
                String size = item.TextureValue == null ? "(null)"
                    : "(" + item.TextureValue.Width + "," + item.TextureValue.Height + ")";
                logger.Log(lvl, indent + "  '" + item.NameValue + "' " + size);
            }
        }

        //================
        // Private section
        //================
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private List<TextureItem> mTheList = new List<TextureItem>();
    } // END of class TextureList
} // END of namespace MidaRo.ScLib
