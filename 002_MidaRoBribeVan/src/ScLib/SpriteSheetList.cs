using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using NLog;

// <summary> Classes SpriteSheetItem and SpriteSheetList
//    A sprite sheet file names the frames of one texture strip, in order:
//      <SpriteSheet>
//        <Frame Name="normal" X="0" Y="0" Width="32" Height="32" />
//        ...
//      </SpriteSheet>
//    The sheets live in the XML folder as *strip.xml files.
// </summary>
namespace MidaRo.ScLib
{
    public class SpriteSheetItem
    {
        public String Name { get { return mName; } }
        public Rectangle Rect { get { return mRect; } }

        public SpriteSheetItem(String aName, Rectangle aRect)
        {
            mName = aName;
            mRect = aRect;
        }

        private String mName;
        private Rectangle mRect;
    } // END of class SpriteSheetItem

    public class SpriteSheetList
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(SpriteSheetList).Name;
        public const String SHEET_PATTERN = "*strip.xml";

        public String FileName { get { return mFileName; } }

        //-------------
        // Constructor - reads the sheet file; a file that can't be read throws
        //-------------
        public SpriteSheetList(String aFileName)
        {
            mFileName = aFileName;
            foreach (XElement frame in XDocument.Load(aFileName).Root.Elements("Frame"))
            {
                mTheList.Add(new SpriteSheetItem((String)frame.Attribute("Name"),
                    new Rectangle((int)frame.Attribute("X"), (int)frame.Attribute("Y"),
                        (int)frame.Attribute("Width"), (int)frame.Attribute("Height"))));
            }
        }

        public int GetCount() { return mTheList.Count; }

        public SpriteSheetItem GetItem(int aIdx) { return mTheList[aIdx]; }

        //----------
        // FindName - the frame's index, -1 if absent
        //----------
        public int FindName(String aName)
        {
            return mTheList.FindIndex(f => f.Name == aName);
        }

        //-------------------
        // LoadFromDirectory - adds every sheet file of aDir to aList; a bad file is logged and left out
        //-------------------
        public static void LoadFromDirectory(String aDir, List<SpriteSheetList> aList)
        {
            foreach (String fileName in Directory.GetFiles(aDir, SHEET_PATTERN))
            {
                try
                {
                    aList.Add(new SpriteSheetList(fileName));
                }
                catch (Exception e)
                {
                    logger.Error(CLASS_NAME + ".LoadFromDirectory: can't read '" + fileName + "': " + e.Message);
                }
            }
        }

        //-----------
        // LogSslList
        //-----------
        public static void LogSslList(List<SpriteSheetList> aList, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, hdr + " " + aList.Count + " sprite sheets");
            foreach (SpriteSheetList ssl in aList)
            {
                logger.Log(lvl, "  '" + ssl.mFileName + "':");
                foreach (SpriteSheetItem item in ssl.mTheList)
                    logger.Log(lvl, "    '" + item.Name + "' " + item.Rect);
            }
        }

        //================
        // Private section
        //================
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private String mFileName;
        private List<SpriteSheetItem> mTheList = new List<SpriteSheetItem>();
    } // END of class SpriteSheetList
} // END of namespace MidaRo.ScLib
