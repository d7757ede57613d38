using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;
using MidaRo.ScLib;

// <summary> Class SurfaceItem
//    The base of everything a BaseScreen hit-tests and draws: a name and an area of the screen.
//    Derived classes say what they are through GetDerivedType, which the screens switch on.
//    The name and area are set by the screens at run time, so they are not serialized with the
//    derived data classes.
// </summary>
namespace MidaRo.BribeVan
{
    [Serializable]
    public class SurfaceItem
    {
        //===============
        // Public section
        //===============
        //--------------
        // Public Const
        //--------------
        public static String CLASS_NAME = typeof(SurfaceItem).Name;

        //-----------
        // Properties
        //-----------
        [XmlIgnore]
        public String NameValue { get { return mName; } set { mName = value; } }
        [XmlIgnore]
        public Rectangle ScreenAreaValue { get { return mScreenArea; } set { mScreenArea = value; } }

        //-------------
        // Constructor
        //-------------
        public SurfaceItem()
        { Reset(); }
        public SurfaceItem(String aName, Rectangle aScreenArea)
        { Set(aName, aScreenArea); }

        public void Reset()
        {
            mName = "";
            mScreenArea = Rectangle.Empty;
        }
        public void Set(String aName, Rectangle aScreenArea)
        {
            mName = aName;
            mScreenArea = aScreenArea;
        }

        //-----------------------
        // CoordinatesWithinArea
        //-----------------------
        public Boolean CoordinatesWithinArea(int aX, int aY)
        {
            return mScreenArea.Contains(aX, aY);
        }

        //-----------------
        // GetDerivedType - a plain SurfaceItem matches none of the screens' cases
        //-----------------
        public virtual String GetDerivedType()
        { return (CLASS_NAME); }

        //-----------
        // ListLogit
        //-----------
        public static void ListLogit(List<SurfaceItem> aList, LogLevel aLevel, String aIndent,
            String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            logger.Log(aLevel, aIndent + aHeader + " SurfaceItem list (" + aDepth + "): count=" + aList.Count);
            for (int i = 0; i < aList.Count; i++)
            {
                String line = aIndent + "  [" + i + "] " + aList[i].GetDerivedType() + " '" + aList[i].mName + "'";
                if (aDepth == IdLibrary.LogDocDepth.LOG_DIRE)
                    line += " " + aList[i].mScreenArea;
                logger.Log(aLevel, line);
            }
        }

        //===============
        // Protected section
        //===============
        //----------
        // DrawBox - aArea filled with aBorderTx, and inside a 2 pixel border with aInnerTx
        //----------
        protected static void DrawBox(SpriteBatch aSpriteBatch, Texture2D aBorderTx, Texture2D aInnerTx, Rectangle aArea)
        {
            aSpriteBatch.Draw(aBorderTx, aArea, Color.White);
            aSpriteBatch.Draw(aInnerTx, new Rectangle(aArea.X + 2, aArea.Y + 2, aArea.Width - 4, aArea.Height - 4), Color.White);
        }

        protected static Logger logger = LogManager.GetCurrentClassLogger();

        protected String mName;
        protected Rectangle mScreenArea;
    } // END of class SurfaceItem
} // END of namespace MidaRo.BribeVan
