using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;

//--------
// class DropMenuItem
// Represents:
//   1) Each 'header' item in a Drop-Down menu
//   2) Each dropped item in a drop-down menu
//     So the Bar in the menu propagates both the header and the dropped list using this class
//  Contains
//   1) Desc (what to display in both header or item)
//   2) Command (what command to execute for the item
//   3) Rect (the area, in screen units, occupied by this item)
//   4) Font (the font to use to display the Desc of this item)
//   5) TextColor (the color to display the Desc of this item)
//   6) IsActive (whether or not this item is active.  
//      If not, it is always displayed as a gray color
//  Has
//   1) Constructor
//   2) Property Accessors
//   3) ToString
//   4) Logit (write what is in item to Logger)
//   5) LogitL (write what is in item to Logger in a single line)
//   6) ToXML, FromXML  (Serialization to/from XML strings)
//   7) PropagateHeader, PropagateItem
//      Used by DropMenuBar, appropriately propagates what to display for header, or
//      user items at right time.
//   8) Draw - Display this item on screen
//   9) SetWidth - Used by DropMenuBar to get all items the same width
//   10) MouseInRect
//   
namespace MidaRo.BribeVan
{
    /// <summary>
    /// One entry in a drop-down menu, used both for a header on the bar and for a dropped item. The
    /// bar places it with PropagateHeader or PropagateItem before Draw.
    /// </summary>
    [Serializable]
    public class DropMenuItem
    {
        //========
        // Public
        //========
        //--------------
        // Public Const
        //--------------
        public static String CLASS_NAME = typeof(DropMenuItem).ToString();

        //-----------
        // Properties
        //-----------
        public String Desc { get { return mDesc; } set { mDesc = value; } }
        public String Command { get { return mCommand; } set { mCommand = value; } }
        public Rectangle Rect { get { return mRect; } set { mRect = value; } }
        [XmlIgnore]
        public SpriteFont FontValue { get { return mFont; } set { mFont = value; } }
        public Color TextColor { get { return mTextColor; } set { mTextColor = value; } }
        public Boolean IsActive { get { return mIsActive; } set { mIsActive = value; } }

        //-------------
        // Constructor
        //-------------
        public DropMenuItem()
        { Reset(); }
        public DropMenuItem(String aDesc, String aCommand, Rectangle aRect,
            SpriteFont aFont, Color aTextColor, Boolean aIsActive)
        {
            // This overload does not reset, and it leaves the text origin at its default of zero
            // until a Propagate call sets it.
            Set(aDesc, aCommand, aRect, aFont, aTextColor, aIsActive);
        }
        public DropMenuItem(String aDesc, String aCommand, Boolean aIsActive)
        {
            Set(aDesc, aCommand, aIsActive);
        }
        public DropMenuItem(DropMenuItem aItem)
        { Set(aItem); }

        //-----------
        // Reset
        //-----------
        public void Reset()
        {
            // Reset leaves the font null. Draw needs a font to have been set first.
            mDesc = "";
            mCommand = "";
            mRect = new Rectangle(0, 0, 0, 0);
            mULText = Vector2.Zero;
            mFont = null;
            mTextColor = Color.Black;
            // New items start inactive, so they draw gray until IsActive is set.
            mIsActive = false;
        }

        //------
        // Set
        //------
        public void Set(String aDesc, String aCommand, Rectangle aRect,
            SpriteFont aFont, Color aTextColor, Boolean aIsActive)
        {
            mDesc = aDesc;
            mCommand = aCommand;
            mRect = aRect;
            mFont = aFont;
            mTextColor = aTextColor;
            mIsActive = aIsActive;
        }
        public void Set(String aDesc, String aCommand, Boolean aIsActive)
        {
            Reset();
            mDesc = aDesc;
            mCommand = aCommand;
            mIsActive = aIsActive;
        }
        public void Set(DropMenuItem from)
        {
            // A null source is ignored and leaves this item unchanged.
            if (from != null)
            {
                mDesc = from.mDesc;
                mCommand = from.mCommand;
                mRect = from.mRect;
                mFont = from.mFont;
                mTextColor = from.mTextColor;
                mULText = from.mULText;
                mIsActive = from.mIsActive;
            }
        }

        //----------
        // ToString
        //----------
        public override String ToString()
        {
            String retStr = "Desc='" + mDesc + "', Command='" + mCommand
                + "', Rect=" + mRect + ", Font=" + mFont + ", TextColor=" + mTextColor
                + ", IsActive=" + mIsActive;
            return retStr;
        }

        //----------
        // Logit
        //----------
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " Desc='" + mDesc + "', Command='" + mCommand
                + "', Rect=" + mRect + ", Font=" + mFont);
            logger.Log(lvl, indent + "  TextColor=" + mTextColor + ", IsActive=" + mIsActive);
        }
        //----------
        // LogitL
        //----------
        public void LogitL(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " Desc='" + mDesc + "', Command='" + mCommand + "', IsActive=" + mIsActive);
        }

        //-----------
        // ToXML
        //-----------
        public String ToXML()
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(DropMenuItem));
                StringWriter sw = new StringWriter();
                xs.Serialize(sw, this);
                return sw.ToString();
            }
            catch (Exception e)
            {
                logger.Error("DropMenuItem.ToXML: Exception '" + e + "'");
                throw new Exception("DropMenuItem_ToXML", e); // Just preserves stack trace.

            }
        }
        //------------
        // FromXML - Method to create a DropMenuItem out of a serialized string
        //------------
        public DropMenuItem FromXML(String xml)
        {
            DropMenuItem item = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(DropMenuItem));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    item = (DropMenuItem)xs.Deserialize(XmlReader.Create(new StringReader(xml), settings));
                }
                catch (Exception e)
                {
                    logger.Error("DropMenuItem.FromXML: Got exception '" + e + "'");
                    throw new Exception("DropMenuItem_FromXML", e); // Just preserves stack trace.
                }
            }
            return item;
        }
        // ---------
        // PropagateHeader
        //   Sets what is needed for this to be a header item in a bar
        // ---------
        public void PropagateHeader(Rectangle aBarBox, Vector2 aStartPos, SpriteFont aFont,
            Color aTextColor)
        {
            // With 10 pixels on each side, text 60 wide gives a rectangle 80 wide.
            int sideBorders = 10; // Extra space on either side of text
            mFont = aFont;
            mTextColor = aTextColor;
            Vector2 textSize;  // The dimensions of this header text
            if (mFont != null)
            { textSize = mFont.MeasureString(mDesc); }
            else
            {
                logger.Error(CLASS_NAME + ".PropagateHeader: mFont is null!");
                textSize = new Vector2(5.0f, 10.0f);
            }

            int barHeight = aBarBox.Height;
            mRect = new Rectangle((int)aStartPos.X, (int)aStartPos.Y,
                (int)textSize.X + 2 * sideBorders, barHeight);
            // The text is centred vertically and then pushed 2 pixels down. For example, a bar 30
            // high with text 20 high puts the text at Y+5+2 = Y+7.
            mULText = new Vector2((int)aStartPos.X + sideBorders,
                (int)(aStartPos.Y + ((barHeight - textSize.Y) / 2)) + 2);
        }
        // ---------
        // PropagateItem
        //   Sets what is needed for this to be an item item in a bar
        // ---------
        public void PropagateItem(Rectangle aBarBox, Vector2 aStartPos, SpriteFont aFont,
            Color aTextColor)
        {
            int sideBorders = 10; // Extra space on either side of text
            mFont = aFont;
            mTextColor = aTextColor;
            Vector2 textSize;  // The dimensions of this item text
            if (mFont != null)
            { textSize = mFont.MeasureString(mDesc); }
            else
            {
                logger.Error(CLASS_NAME + ".PropagateItem: mFont is null!");
                textSize = new Vector2(5.0f, 10.0f);
            }

            int barHeight = aBarBox.Height;
            // This uses the same geometry as PropagateHeader. Only the log message differs.
            mRect = new Rectangle((int)aStartPos.X, (int)aStartPos.Y,
                (int)textSize.X + 2 * sideBorders, barHeight);
            mULText = new Vector2((int)aStartPos.X + sideBorders,
                (int)(aStartPos.Y + ((barHeight - textSize.Y) / 2)) + 2);
        }
        // ---------
        // Draw
        // ---------
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            Color displayColor = mTextColor;
            // An inactive item always draws gray, whatever TextColor is set.
            if (!mIsActive)
            { displayColor = Color.Gray; }
            aSpriteBatch.DrawString(mFont, mDesc, mULText, displayColor);
        }
        // ---------
        // SetWidth
        // ---------
        public void SetWidth(int aWidth)
        {
            // Only the hit area gets wider. The text origin stays put, so the text stays
            // left-aligned.
            mRect.Width = aWidth;
        }
        // ---------
        // MouseInRect
        // ---------
        public Boolean MouseInRect(MouseState aMouseState)
        {
            // The test uses the stored rectangle. It is only right after a Propagate call or
            // SetWidth has placed the item.
            return (mRect.Contains(aMouseState.X, aMouseState.Y));
        }

        //========
        // Private
        //========
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private String mDesc;
        private String mCommand;
        private Rectangle mRect;
        private Vector2 mULText;
        private SpriteFont mFont;
        private Color mTextColor;
        private Boolean mIsActive;
    } // End of class DropMenuItem
} // End of namespace BribeVan
