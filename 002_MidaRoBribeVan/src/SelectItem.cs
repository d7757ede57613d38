#region include files
using System;

using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Xml;
using System.Xml.Serialization;
using NLog;

#endregion include files
namespace MidaRo.BribeVan
{
    /// <summary>
    /// A simple check-box type item (with text Button next to it) for a ScottsSelectList item
    /// </summary>
    [Serializable]
    public class SelectItem
    {
        #region members

        /// <summary>
        /// Name of Class, for debug messages.
        /// </summary>
        public static string CLASS_NAME = typeof(SelectItem).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string mDesc;
        private MyImageButton mCheckBox;

        /// <summary>
        /// The bounding box for this item (use parent box?). (Updated via AlignTo)
        /// </summary>
        private Rectangle mRect;

        /// <summary>
        /// Upper left position where a SpriteFont would start including its baseline. (Updated via AlignTo)
        /// </summary>
        private Vector2 mULText;

        private SpriteFont mFont;

        private Color mTextColor;

        #endregion members
        #region properties

        /// <summary>
        /// Description of element 
        /// </summary>
        public string Desc
        {
            get { return mDesc; }
            set { mDesc = value; }
        }

        /// <summary>
        /// The check box we're using to control this item, if its checkable.
        /// </summary>
        public MyImageButton CheckBox
        {
            get { return mCheckBox; }
            set { mCheckBox = value; }
        }

        /// <summary>
        /// The bounding box for this item (use parent box?)
        /// </summary>
        public Rectangle Rect
        {
            get { return mRect; }
            set { mRect = value; }
        }

        /// <summary>
        /// Pointer to the SpriteFont we're using internally
        /// </summary>
        [XmlIgnore]
        public SpriteFont FontValue
        {
            get { return mFont; }
            set { mFont = value; }
        }

        /// <summary>
        /// Set/Get the text Color
        /// </summary>
        public Color TextColor
        {
            get { return mTextColor; }
            set { mTextColor = value; }
        }

        /// <summary>
        /// Upper left position where a SpriteFont would start including its baseline.
        /// </summary>
        public Vector2 ULText
        {
            get { return mULText; }
            set { mULText = value; }
        }

        #endregion properties
        #region construction

        /// <summary>
        /// Default constructor sets to initial values
        /// </summary>
        public SelectItem()        
        {
            Reset();
        }

        /// <summary>
        /// Constructor for making a new SelectItem
        /// </summary>
        /// <param name="aDesc">Description to show next to or overlayed on the this item.</param>
        /// <param name="aCheckBox">The control we're attached to this item (if not null).</param>
        /// <param name="aRect">Bounding Box for this item.</param>
        /// <param name="aFont">Pointer to font to use in drawing.</param>
        /// <param name="aTextColor">Text color to use.</param>
        public SelectItem(string aDesc, MyImageButton aCheckBox, Rectangle aRect, SpriteFont aFont, Color aTextColor)
        {
            Set(aDesc, aCheckBox, aRect, aFont, aTextColor);
        }

        /// <summary>
        /// Construct from a description and check box, with default position, font and text color.
        /// </summary>
        /// <param name="aDesc"></param>
        /// <param name="aCheckBox"></param>
        public SelectItem(string aDesc, MyImageButton aCheckBox)
        {
            Reset();
            Set(aDesc, aCheckBox);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="aItem"></param>
        public SelectItem(SelectItem aItem)
        {
            Set(aItem);
        }

        #endregion construction
        #region access

        /// <summary>
        /// Reset this item to blank
        /// </summary>
        public void Reset()
        {
            mDesc = "";
            mCheckBox = null;
            mRect = new Rectangle(0, 0, 0, 0);
            mULText = Vector2.Zero;
            mFont = null;
            mTextColor = Color.Black;

        }

        /// <summary>
        /// For use by constructor.
        /// </summary>
        /// <param name="aDesc">Description of item in list.</param>
        /// <param name="aCheckBox">Checkbox for item (can be null).</param>
        /// <param name="aRect">Region the item occupies.</param>
        /// <param name="aFont">Font to use in rendering this item.</param>
        /// <param name="aTextColor">TextColor to use in render.</param>
        public void Set(string aDesc, MyImageButton aCheckBox, Rectangle aRect, SpriteFont aFont, Color aTextColor)
        {
            mDesc = aDesc;
            if (mDesc == null) mDesc = "";
            if (aCheckBox != null)
            {
                // This overload stores a copy of the check box. The two-argument Set stores the
                // caller's instance itself.
                mCheckBox = new MyImageButton (aCheckBox);
            }
            else mCheckBox = null;
            mRect = aRect;
            mFont = aFont;
            mTextColor = aTextColor;
        }

        /// <summary>
        /// When we just want to set one text item, use this method so we don't have to set the Font and color over and over.
        /// </summary>
        /// <param name="aDesc">Description of item in list.</param>
        /// <param name="aCheckBox">Checkbox for item (can be null), kept as given.</param>
        public void Set(string aDesc, MyImageButton aCheckBox)
        {
            // Only the description and check box change; the rect, font, colour and text position
            // stay as they were.
            mDesc = aDesc;
            if (mDesc == null) mDesc = "";
            mCheckBox = aCheckBox;

        }

        /// <summary>
        /// Set this SelectItem from inputs.
        /// </summary>
        /// <param name="from">Source to copy from.</param>
        public void Set(SelectItem from)
        {
            // A null source leaves this item unchanged.
            if (from != null)
            {
                mDesc = from.mDesc;
                if (mDesc == null) mDesc = "";
                if (from.mCheckBox != null)
                {
                    mCheckBox = new MyImageButton(from.mCheckBox);
                }
                else mCheckBox = null;
                mRect = from.mRect;
                mULText = from.mULText;
                mFont = from.mFont;
                mTextColor = from.mTextColor;
            }
        }

        /// <summary>
        /// Named aligned because it assumes that we're in a grid.
        /// This assumes that we have a list that is aligned in a vertical column, which has 
        /// a fixed size in pixels.
        /// </summary>
        /// <param name="aX"></param>
        /// <param name="aY"></param>
        /// <param name="aWidth"></param>
        /// <param name="aHeight"></param>
        public void AlignTo(int aX, int aY, int aWidth, int aHeight)
        {
            mRect = new Rectangle(aX, aY, aWidth, aHeight);

            // Align the Check Box
            if (mCheckBox != null)
            {
                int iCBX = aX + 5;
                // The check box is centred vertically and sits 5 pixels in from the left edge. A
                // 30 pixel row with a 16 pixel box places it 7 pixels down.
                int iCBY = aY + (aHeight - mCheckBox.ImSprite.ScreenArea.Height) / 2;
                mCheckBox.MoveTo(iCBX, iCBY);
            }

            // Align the Text
            Vector2 dim;
            if (mFont != null)
            {
                dim = mFont.MeasureString(mDesc);
            }
            else
            {
                logger.Warn(CLASS_NAME + ".AlignTo: mFont is null!");
                dim = new Vector2(5, 10);
            }

            int iTX;
            if (mCheckBox != null)
            {
                // The text starts 10 pixels past the left edge plus the width of the check box, or
                // 10 pixels in when there is no check box.
                iTX = mRect.X + 10 + mCheckBox.ImSprite.ScreenArea.Width;
            }
            else
            {
                iTX = mRect.X + 10;
            }

            // The text is centred vertically using the measured string height.
            int iTY = (int)(mRect.Y + (mRect.Height - dim.Y) / 2);

            mULText = new Vector2(iTX, iTY);
        }

        /// <summary>
        /// Return a string representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string sFont = "(null)";
            if (mFont != null) sFont = "(set)";

            string sCheckBox = "(null)";
            if (mCheckBox != null) sCheckBox = mCheckBox.ToString();
            string str = "Desc='" + mDesc + "', CheckBox='" + sCheckBox + "', Rect=" + mRect +
                        ", Font=" + sFont + ", TextColor=" + mTextColor;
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
            string sFont = "(null)";
            if (mFont != null) sFont = "(set)";

            string sCheckBox = "(null)";
            if (mCheckBox != null) sCheckBox = mCheckBox.ToString();
            logger.Log(lvl, indent + hdr + " Desc='" + mDesc + "', CheckBox='" + sCheckBox +
                        "', Rect=" + mRect + ", Font=" + sFont);
            logger.Log(lvl, indent + "  TextColor=" + mTextColor + ", ULText=" + mULText);
        }

        /// <summary>
        /// Log a one line version of this image button, in case its used in a TreeView or similar.
        /// </summary>
        /// <param name="indent"></param>
        /// <param name="hdr"></param>
        /// <param name="lvl"></param>
        public void LogitL(string indent, string hdr, NLog.LogLevel lvl)
        {
            string sCheckBox = "(null)";
            if (mCheckBox != null) sCheckBox = mCheckBox.ToString();
            logger.Log(lvl, indent + hdr + " Desc='" + mDesc + "', CheckBox='" + sCheckBox + "'");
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
                XmlSerializer xs = new XmlSerializer(typeof(SelectItem));
                StringWriter sw = new StringWriter();
                xs.Serialize(sw, this);
                return sw.ToString();
            }
            catch (Exception e)
            {
                logger.Error("SelectItem.ToXML: Exception '" + e + "'");
                throw new Exception("SelectItem_ToXML", e);
            }
        }

        /// <summary>
        /// Restore this data object from its serialization string.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public SelectItem FromXML(string xml)
        {
            SelectItem newObj = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(SelectItem));
                    XmlTextReader xmlReader = new XmlTextReader(new System.IO.StringReader(xml));
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    xmlReader.XmlResolver = null;
                    newObj = ser.Deserialize(xmlReader) as SelectItem;
                }
                catch (Exception e)
                {
                    logger.Error("SelectItem.FromXML: Got exception '" + e + "'");
                    throw new Exception("SelectItem_FromXML", e);
                }
            }
            return newObj;
        }

        #endregion XML

        /// <summary>
        /// Used to "re-calculate" the positions of this item, based on the fonts, etc.
        /// Use this when the screen size changes.
        /// </summary>
        /// <param name="aBarBox"></param>
        /// <param name="aStartPos"></param>
        /// <param name="aFont"></param>
        /// <param name="aTextColor"></param>
        public void PropagateItem(Rectangle aBarBox, Vector2 aStartPos, SpriteFont aFont, Color aTextColor)
        {
            int iAddX = 10;
            mFont = aFont;
            mTextColor = aTextColor;

            Vector2 textDims;
            if (mFont != null)
            {
                textDims = mFont.MeasureString(mDesc);
            }
            else
            {
                logger.Error(CLASS_NAME + ".PropagateItem: mFont is null!");
                // A fallback of 5x10 keeps the layout going when no font has been set.
                textDims = new Vector2(5, 10);
            }

            int iHeight = aBarBox.Height;

            // The rect is the text width plus 10 pixels of padding on each side, at bar height.
            // Text 60 pixels wide gives a width of 80.
            mRect = new Rectangle((int)aStartPos.X, (int)aStartPos.Y, (int)textDims.X + 2 * iAddX, iHeight);
            // The text is centred vertically in the bar and then moved 2 pixels lower. In a 30
            // pixel bar with 18 pixel text it starts 8 pixels below the top.
            mULText = new Vector2((int)aStartPos.X + iAddX,
                                  (int)(aStartPos.Y + (iHeight - textDims.Y) / 2) + 2);
        }
  
        /// <summary>
        /// Draw this item when we have a content manager set.
        /// </summary>
        /// <param name="aSpriteBatch">The batch to draw with.</param>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            Color myColor = mTextColor;

            if (mCheckBox != null)
            {
                mCheckBox.Draw(gameTime, aSpriteBatch);
            }

            // mFont must be set by Set or PropagateItem before drawing, since this call uses it
            // directly.
            aSpriteBatch.DrawString(mFont, mDesc, mULText, myColor);
        }

        /// <summary>
        /// Set the width to the given new width.
        /// </summary>
        /// <param name="aWidth"></param>
        public void SetWidth(int aWidth)
        {
            // Only the width changes. The text position and check box stay where layout put them.
            mRect.Width = aWidth;
        }

        /// <summary>
        /// Is the mouse state in the rect of this check box?.
        /// </summary>
        /// <param name="aMouseState"></param>
        /// <returns></returns>
        public bool MouseInRect(MouseState aMouseState)
        {
            // An item without a check box is never hit, so only the check box area counts and the
            // text area does not.
            if (mCheckBox == null) return false;
             
            return mCheckBox.LocInButton(aMouseState.X, aMouseState.Y);
        }
    }
}
