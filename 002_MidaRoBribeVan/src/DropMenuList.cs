#region include files
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using NLog;


#endregion include files
namespace MidaRo.BribeVan
{
  /// <summary>
  /// "Drop Down Menu" list, relies on ScottsImageButton. This class contains the actual array.
  /// </summary>
  [Serializable]
  public class DropMenuList
    {
        #region members

        /// <summary>
        /// Name of Class, for debug messages.
        /// </summary>
        public static string CLASS_NAME = typeof(DropMenuList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private Texture2D mBorderColor;
        private Texture2D mInnerColor;

        private SpriteFont mFont;
        private Color mTextColor;

        private DropMenuItem mHeader;
        private bool mIsExpanded;

        private List<DropMenuItem> mTheList;

        private Rectangle mListRect;

        #endregion members
        #region properties

        /// <summary>
        /// Font for Drop Down Items.
        /// </summary>
        [XmlIgnore]
        public SpriteFont FontValue
        {
            get { return mFont; }
            set { mFont = value; }
        }

        /// <summary>
        /// TextColor for item text.
        /// </summary>
        public Color TextColor
        {
            get { return mTextColor; }
            set { mTextColor = value; }
        }

        /// <summary>
        /// The header item, shown whether or not this item is expanded.
        /// </summary>
        public DropMenuItem Header
        {
            get { return mHeader; }
            set { mHeader = value; }
        }

        /// <summary>
        /// True if the item is showing the full menu.
        /// </summary>
        public bool IsExpanded
        {
            get { return mIsExpanded; }
            set { mIsExpanded = value; }
        }

        /// <summary>
        /// List of items to show in menu, when enough of them are active.
        /// </summary>
        public List<DropMenuItem> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }
     
        #endregion properties
        #region construction

        /// <summary>
        /// Default constructor
        /// </summary>
        public DropMenuList()
    {
            Reset();
    }

    /// <summary>
    /// Construct from given list and default colors and font.
    /// </summary>
    /// <param name="aHeaderItem">The header item, copied.</param>
    /// <param name="aFont">Font for the item text.</param>
    /// <param name="aTextColor">Colour of the item text.</param>
    public DropMenuList(DropMenuItem aHeaderItem, SpriteFont aFont, Color aTextColor, Texture2D aBorderColor, Texture2D aInnerColor)
    {
            Reset();

            mFont = aFont;
            mTextColor = aTextColor;
            mBorderColor = aBorderColor;
            mInnerColor = aInnerColor;

            if (aHeaderItem != null)
            {
                // The header is stored as a copy, so later changes to the caller's item do not
                // reach this menu.
                mHeader = new DropMenuItem(aHeaderItem);
            }
            else
            {
                logger.Info("DropMenuList(HeaderItem): null HeaderItem passed. Reset.");
            }
        }

        /// <summary>
        /// Construct from given list.
        /// </summary>
        /// <param name="aHeaderItem">The header item, copied.</param>
        public DropMenuList(DropMenuItem aHeaderItem)
        {
            Reset();

            if (aHeaderItem != null)
            {
                mHeader = new DropMenuItem(aHeaderItem);
            }
            else
            {
                logger.Warn("DropMenuList(HeaderItem): null HeaderItem passed. Reset.");
            }
    }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="aList">to create new list from.</param>
        public DropMenuList(DropMenuList aList)
        {
            // A null source gives the same blank state as the default constructor.
            if (aList != null)
            {
                Set(aList);
            }
            else Reset();
        }

        #endregion construction
        #region access

        /// <summary>
        /// Reset DropMenus.
        /// </summary>
        public void Reset()
        {
            mBorderColor = null;
            mInnerColor = null;

            mFont = null;
            mTextColor = Color.Black;

            mTheList = new List<DropMenuItem>();
            mHeader = new DropMenuItem();
            mListRect = Rectangle.Empty;
            mIsExpanded = false;

        }

        /// <summary>
        /// Set this DropMenuList from the given DropMenuList
        /// </summary>
        /// <param name="from">DropMenuList to copy from.</param>
        public void Set(DropMenuList from)
        {
            // The list is rebuilt from copies, so the two menus never share item objects. Textures
            // and the font are shared references.
            mTheList = new List<DropMenuItem>();

            if (from != null)
            {
                mBorderColor = from.mBorderColor;
                mInnerColor = from.mInnerColor;

                mFont = from.mFont;
                mTextColor = from.mTextColor;
                mIsExpanded = from.mIsExpanded;

                for (int i = 0; i < from.mTheList.Count; i++)
                {
                    mTheList.Add(new DropMenuItem(from.mTheList[i]));
                }
                if (from.mHeader != null)
                {
                    mHeader = new DropMenuItem(from.mHeader);
                }
                else
                {
                    mHeader = new DropMenuItem();
                }
            }
            else mHeader = new DropMenuItem();
        }

        /// <summary>
        /// Add an item to the drop down list.
        /// </summary>
        /// <param name="item">To add to list.</param>
        public void AddItem(DropMenuItem item)
        {
            mTheList.Add(item);
        }

        /// <summary>
        /// Get the number of items in the TheList array.
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            // -1 separates a null list from an empty one, which returns 0.
            if (mTheList == null) return -1;

            return mTheList.Count;
        }
        
        /// <summary>
        /// Return a pointer to the item given (by index).
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public DropMenuItem GetItem(int idx)
        {
            if (mTheList == null) return null;
            if (idx < 0) return null;
            if (idx >= mTheList.Count) return null;

            return mTheList[idx];
        }

        /// <summary>
        /// Remove the element at the given index.
        /// </summary>
        /// <param name="aIdx">Index of the item to remove.</param>
        /// <returns>True if the element was found and deleted, false otherwise.</returns>
        public bool RemoveAt(int aIdx)
        {
             if (mTheList == null) return false;
            if (aIdx < 0) return false;
            if (aIdx >= mTheList.Count) return false;

            mTheList.RemoveAt(aIdx);

            return true;
        }

       /// <summary>
        /// Search this menu for a item with the given Desc.
        /// </summary>
        /// <param name="aDropMenuDesc">DropMenu Item Description</param>
        /// <returns>-1 if not found, index into list otherwise.</returns>
        public int FindDropMenuDesc(string aDropMenuDesc)
        {
            if (aDropMenuDesc != null && mTheList != null)
            {
                 for (int i = 0; i < mTheList.Count; i++)
                 {
                    DropMenuItem dmi = mTheList[i];
                    if (dmi.Desc == aDropMenuDesc)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Get the DropMenu Item with this description from the menu.
        /// </summary>
        /// <param name="aDropMenuDesc">Desc to search TheList for.</param>
        /// <returns>The DropMenuItem found, or null.</returns>
        public DropMenuItem GetDropMenuDesc(string aDropMenuDesc)
        {
            if (aDropMenuDesc != null && mTheList != null)
            {
                for (int i = 0; i < mTheList.Count; i++)
                {
                    DropMenuItem dmi = mTheList[i];
                    if (dmi.Desc == aDropMenuDesc)
                    {
                        return dmi;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// De-Activate all items which have a command set to activate something via the MainGame, so that only the ones for the current context are active.
        /// </summary>
        public void DeactivateNamedItems()
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                DropMenuItem dmi = mTheList[i];
                // Only items with a non-empty Command are turned off. Items without a command keep
                // their state.
                if (dmi.Command.Length > 0) dmi.IsActive = false;
            }
        }

        /// <summary>
        /// Return a string representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string sHeader = "(null)";
            if (mHeader != null) sHeader = mHeader.ToString();

            string sFont = "(null)";
            if (mFont != null) sFont = mFont.ToString();

            string sCount = "(null)";
            if (mTheList != null) sCount = mTheList.Count.ToString();

            string str = "DropMenuList Header='" + sHeader + "'\r\n";
            str += "Font=" + sFont + ", TextColor=" + mTextColor +
                   ", item count=" + sCount + "\r\n";

            if (mTheList != null)
            {
                int iCnt = mTheList.Count();
                for (int i = 0; i < iCnt; i++)
                {
                    str += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
                }
            }
            str += "End of DropMenuList";

            return str;
        }

        /// <summary>
        /// logit the differences between this object and the one it replaces.
        /// </summary>
        /// <param name="indent">for dumping embedded structures</param>
        /// <param name="hdr">msg to prepend</param>
        /// <param name="lvl"></param>
        public void Logit(string indent, string hdr, NLog.LogLevel lvl)
        {
            string sHeader = "(null)";
            if (mHeader != null) sHeader = mHeader.ToString();

            string sFont = "(null)";
            if (mFont != null) sFont = "(set)";

            string sCount = "(null)";
            if (mTheList != null) sCount = mTheList.Count.ToString();

            string sTextureBorder = "(null)";
            if (mBorderColor != null) sTextureBorder = "(" + mBorderColor.Width + "," + mBorderColor.Height + ")";

            string sTextureInner = "(null)";
            if (mInnerColor != null) sTextureInner = "(" + mInnerColor.Width + "," + mInnerColor.Height + ")";

            logger.Log(lvl, indent + hdr + " DropMenuList: Header='" + sHeader + "'");
            logger.Log(lvl, indent + "  Font=" + sFont + 
                                    ", Border=" + sTextureBorder + ", Inner=" +  sTextureInner +
                                    ", TextColor=" + mTextColor);
            logger.Log(lvl, indent + "  IsExpanded=" + mIsExpanded + ", ListRect=" + mListRect +
                           ", item count=" + sCount + ":");

            if (mTheList != null)
            {
                int iCnt = mTheList.Count();
                for (int i = 0; i < iCnt; i++)
                {
                    mTheList[i].Logit(indent + "    ", "[" + i + "]:", lvl);
                }
            }
            logger.Log(lvl, indent + "  End of DropMenuList\r\n");
        }

        /// <summary>
        /// Log a one line version of this image button, in case its used in a TreeView or similar.
        /// </summary>
        /// <param name="indent"></param>
        /// <param name="hdr"></param>
        /// <param name="lvl"></param>
        public void LogitL(string indent, string hdr, NLog.LogLevel lvl)
        {
            string sHeader = "(null)";
            if (mHeader != null) sHeader = mHeader.ToString();

            string sFont = "(null)";
            if (mFont != null) sFont = mFont.ToString();

            string sCount = "(null)";
            if (mTheList != null) sCount = mTheList.Count.ToString();
       
            logger.Log(lvl, indent + hdr + " DropMenuList: Header='" + sHeader + "'");
            logger.Log(lvl, indent + "  Font=" + sFont +", TextColor=" + mTextColor +
                           ", item count=" + sCount + ":");

            if (mTheList != null)
            {
                int iCnt = mTheList.Count();
                for (int i = 0; i < iCnt; i++)
                {
                    mTheList[i].LogitL(indent + "    ", "[" + i + "]:", lvl);
                }
            }
            logger.Log(lvl, indent + "  End of DropMenuList\r\n");
        }
        #endregion access
        #region XML
        /// <summary>
        /// Create an XML serialization string from this object.
        /// </summary>
        /// <returns>XML serializaition string for this type.</returns>
        public string ToXML()
        {
            try
            {

                MemoryStream memStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(DropMenuList));
                XmlTextWriter xmlWriter = new XmlTextWriter(memStream, new UTF8Encoding(false));
                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.Indentation = 2;
                xs.Serialize(xmlWriter, this);
                // ToArray returns the whole buffer whatever its position, so all of the serialized
                // bytes are read. The UTF-8 decode converts the bytes, written with no byte-order
                // mark, back into a string for the caller.
                return UTF8ByteArrayToString(memStream.ToArray());
            }
            catch (Exception e)
            {
                logger.Error("DropMenuList.ToXML: Exception '" + e + "'");
                throw new Exception("DropMenuList_ToXML", e);
            }
        }

        /// <summary>
        /// Convert byte stream to UTF8 string, support function for ToXML.
        /// </summary>
        /// <param name="characters">Stream of bytes.</param>
        /// <returns>UTF8 encoded string version of characters.</returns>
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            return new UTF8Encoding().GetString(characters);
        }

        /// <summary>
        /// Restore this data object from its serialization string.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public DropMenuList FromXML(string xml)
        {
            DropMenuList newObj = null;

            // Null or empty input returns null without trying to parse. ReadFile passes that null
            // to Set, which clears the list and header but keeps the colours and font.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(DropMenuList));
                    XmlTextReader xmlReader = new XmlTextReader(new System.IO.StringReader(xml));
                    // DTDs are prohibited and no external resolver is used, so the parse reads
                    // only the given string.
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    xmlReader.XmlResolver = null;
                    newObj = ser.Deserialize(xmlReader) as DropMenuList;
                }
                catch (Exception e)
                {
                    logger.Error("DropMenuList.FromXML: Got exception '" + e + "'");
                    throw new Exception("DropMenuList_FromXML", e);
                }

            }
            return newObj;
        }

        /// <summary>
        /// Dump this object out to the file name given.
        /// </summary>
        /// <param name="fileName">Name of the file to write to.</param>
        /// <returns>True on success, false on failure.</returns>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter sw = new StreamWriter(fileName);
                string str = ToXML();
                sw.Write(str);
                sw.Close();
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Given a file name, clear this object and then read a create for it.
        /// </summary>
        /// <param name="fileName">Name of the file to read from.</param>
        /// <returns>True for success, false for failure.</returns>
        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader sr = new StreamReader(fileName);
                string str = sr.ReadToEnd();
                sr.Close();

                // Set copies from the new object, so this instance keeps its identity. The list
                // rect is not copied, so Propagate must run again before Draw.
                Set(FromXML(str));
            } catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + e + "'");
                return false;
            }

            return true;
        }
        #endregion XML

        /// <summary>
        /// Since the Drop Menu is initialized on a Content load, it needs to be re-sized/formated once the game context is established.
        /// </summary>
        /// <param name="aBarBox">Box (rectangle) where item lives.</param>
        /// <param name="aStartPos">Start Pos for Bar button on first menu.</param>
        /// <param name="aFont">Font for text of header menu item.</param>
        /// <param name="aTextColor">Color for text of header menu item.</param>
        public void Propagate(Rectangle aBarBox, Vector2 aStartPos, SpriteFont aFont, Color aTextColor, Texture2D aBorderColor, Texture2D aInnerColor)
        {

            mFont = aFont;
            mTextColor = aTextColor;
            mBorderColor = aBorderColor;
            mInnerColor = aInnerColor;

            if (mHeader != null)
            {
                mHeader.PropagateHeader(aBarBox, aStartPos, aFont, aTextColor);
            }
            else
            {
                logger.Warn(CLASS_NAME + ".Propagate: mHeader is null!");
            }

            if (mTheList == null)
            {
                mTheList = new List<DropMenuItem>();
                logger.Warn(CLASS_NAME + ".Propagate: mTheList is null, setting to empty list!");
            }

            // An empty list gets a zero-size rect here, and Draw then skips the frame because the
            // width is below 1.
            if (mTheList.Count < 1) // set size to zero
            {
                mListRect = Rectangle.Empty;
            }

            // Propagate the drop menu
            aStartPos.Y = aBarBox.Height;
            // -1 is the starting maximum, so on an empty list no width is ever set and the list
            // rect falls back to zero size below.
            int iMaxWidth = -1;
            for (int i = 0; i < mTheList.Count; i++)
            {
                DropMenuItem item = mTheList[i];
                item.PropagateItem(aBarBox, aStartPos, aFont, aTextColor);
                aStartPos.Y += item.Rect.Height;
                if (item.Rect.Width > iMaxWidth)
                {
                    iMaxWidth = item.Rect.Width;
                }
            }

            // This second pass runs only after all items are measured, so that every row takes the
            // widest item's width. That gives the frame an even right edge and gives each row the
            // same hit width.
            for (int i = 0; i < mTheList.Count; i++)
            {
                DropMenuItem item = mTheList[i];
                item.SetWidth(iMaxWidth);
            }

            // Compute the total size of the item
            if (mTheList != null && mTheList.Count > 0)
            {
                // The list rect runs from the first item's top left corner to the bottom of the
                // last item, at the common width. Three 30 pixel rows starting at Y = 30 give a
                // rect of height 90.
                int iULX = mTheList[0].Rect.X;
                int iULY = mTheList[0].Rect.Y;
                int iWidth = mTheList[0].Rect.Width;
                int iLREndY = mTheList[mTheList.Count - 1].Rect.Y + mTheList[mTheList.Count - 1].Rect.Height;
                int iHeight = iLREndY - iULY;
                mListRect = new Rectangle(iULX, iULY, iWidth, iHeight);

            }
            else mListRect = new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Get the command for the given ActiveFlag.
        /// </summary>
        /// <param name="aCommand">Of the command to turn on or off.</param>
        /// <param name="aActiveFlag">Set to make active or inactive.</param>
        /// <returns>True if given command string found.</returns>
        public bool MakeCommandActive(string aCommand, bool aActiveFlag)
        {
            // The header is matched before the items, and only the first match changes; later
            // items with the same command are left as they are.
            if (mHeader != null && mHeader.Command == aCommand)
            {
                mHeader.IsActive = aActiveFlag;
                return true;
            }

            if (mTheList != null)
            {
                for (int i = 0; i < mTheList.Count; i++)
                { 
                    if (mTheList[i].Command == aCommand)
                    {
                        mTheList[i].IsActive = aActiveFlag;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Iterate the bar of this menu and get the hit area.
        /// </summary>
        /// <param name="aMouseState"></param>
        /// <param name="newY"></param>
        public void GetMouseArea(MouseState aMouseState, out int newY)
        {

            // The header is tested first and returns -2, so it takes priority over any item under
            // the mouse. -1 means no hit, and 0 or more is an item index, which GetMouseArea,
            // ClearExisting and NewMouseLoc all rely on.
            if (mHeader.MouseInRect(aMouseState))
            {
                newY = -2;
                return;
            }

            // Items are only hit-tested while expanded, so a collapsed menu reports only header
            // hits or -1.
            if (mIsExpanded)
            {
                for (int i = 0; i < mTheList.Count; i++)
                {
                    if (mTheList[i].MouseInRect(aMouseState))
                    {
                        newY = i;
                        return;
                    }
                }
            }
            newY = -1;
        }

        /// <summary>
        /// Set the text colors back to normal in the current bars.
        /// </summary>
        /// <param name="aCurrentY"></param>
        public void ClearExisting(int aCurrentY)
        {
            // Any clear collapses the menu. NewMouseLoc expands it again on the next hit.
            mIsExpanded = false;

            // -1 restores the text colour on the header and on every item. -2 restores only the
            // header, and any other value restores the single item at that index.
            if (aCurrentY == -1)
            {
 
                if (mHeader != null)
                {

                    mHeader.TextColor = mTextColor;

                }

                if (mTheList != null && mTheList.Count > 0)
                {
                    for (int i = 0; i < mTheList.Count; i++)
                    {
                        mTheList[i].TextColor = mTextColor;
                    }
                }
            }
            else if (aCurrentY == -2)
            {
                if (mHeader != null) mHeader.TextColor = mTextColor;
            }
            else if (mTheList != null)
            {
                // The index is not range checked here; it must come from GetMouseArea on the same,
                // unchanged list.
                mTheList[aCurrentY].TextColor = mTextColor;
            }
         }

        /// <summary>
        /// The mouse moved within this list, mark the new item active.
        /// </summary>
        /// <param name="aCurrentY"></param>
        public void NewMouseLoc(int aCurrentY)
        {
            // No hit leaves both the expansion state and the colours as they are.
            if (aCurrentY == -1) return;
 
            // A hit on the header or on an item keeps the menu open and highlights the hit in
            // green.
            mIsExpanded = true;

            if (aCurrentY == -2)
            {
                if (mHeader != null)
                {

                    mHeader.TextColor = Color.Green;

                }
            }
            else if (mTheList != null)
            {
                mTheList[aCurrentY].TextColor = Color.Green;
            }
        }

        /// <summary>
        /// Draw this item when we have a content manager set.
        /// </summary>
        /// <param name="aSpriteBatch">The batch to draw with.</param>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {

            if (mHeader != null)
            {
                mHeader.Draw(gameTime, aSpriteBatch);
            }

            // The frame is drawn only after Propagate has given the list a non-zero width, so an
            // expanded menu that has not been laid out draws only its header.
            if (mIsExpanded && mListRect.Width >= 1)
            {
                if (mTheList != null && mTheList.Count >= 1)
                {
                    // Draw box around full list
                    aSpriteBatch.Draw(mBorderColor, mListRect, mListRect, Color.White);

                    // Draw expanded list box, inside of first
                    Rectangle rectInner = new Rectangle(mListRect.X + 2, mListRect.Y + 2, 
                                                      mListRect.Width - 4, mListRect.Height - 4);
                    aSpriteBatch.Draw(mInnerColor, rectInner, rectInner, Color.White);


                    if (mTheList != null)
                    {
                        for (int i = 0; i < mTheList.Count; i++)
                        {
                            mTheList[i].Draw(gameTime, aSpriteBatch);
                        }
                    }
                }
            }

        }
    }
}
