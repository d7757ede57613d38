using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

//--------
// class PageItem
// Represents one piece of a help page: a line of text or an image.
//  Contains
//   1) Over, Down (where it goes, in pixels once placed; negative values are layout codes
//      that the screen showing the page resolves before calling SetItemLoc)
//   2) Text and Font (what to write, and with which font)
//   3) Image and ImageTx (the texture's name and the texture itself)
//   4) Link (the key of the help page this item opens when clicked; "" = not a link)
//   5) ItemRect (the area, in screen units, occupied by this item)
//
namespace MidaRo.BribeVan
{
    /// <summary>
    /// One line of text or one image on a help page. An item with an image name is an image,
    /// otherwise it is text. A link item is drawn in yellow and underlined.
    /// </summary>
    public class PageItem
    {
        //========
        // Public
        //========
        //--------------
        // Public Const
        //--------------
        public static String CLASS_NAME = typeof(PageItem).Name;

        //-----------
        // Properties
        //-----------
        public int Over { get { return mOver; } set { mOver = value; } }
        public int Down { get { return mDown; } set { mDown = value; } }
        public String Text { get { return mText; } set { mText = value; } }
        public SpriteFont Font { get { return mFont; } set { mFont = value; } }
        public String Image { get { return mImage; } set { mImage = value; } }
        public Texture2D ImageTx { get { return mImageTx; } set { mImageTx = value; } }
        public String Link { get { return mLink; } set { mLink = value; } }
        public Rectangle ItemRect { get { return mItemRect; } }

        //-------------
        // Constructor
        //-------------
        public PageItem()
        {
            mOver = 0;
            mDown = 0;
            mText = "";
            mFont = null;
            mImage = "";
            mImageTx = null;
            mLink = "";
            mItemRect = Rectangle.Empty;
        }
        public PageItem(PageItem from)
        {
            // The font and texture are shared references; everything else is a value copy.
            mOver = from.mOver;
            mDown = from.mDown;
            mText = from.mText;
            mFont = from.mFont;
            mImage = from.mImage;
            mImageTx = from.mImageTx;
            mLink = from.mLink;
            mItemRect = from.mItemRect;
        }

        //------------
        // SetItemLoc
        //------------
        public void SetItemLoc(int aOver, int aDown)
        {
            // The area is the image's size for an image item, the measured text for a text item.
            // An image whose texture was not found, or text with no font, gets an empty size.
            mOver = aOver;
            mDown = aDown;
            int width = 0;
            int height = 0;
            if (mImage != null && mImage.Length > 0)
            {
                if (mImageTx != null)
                {
                    width = mImageTx.Width;
                    height = mImageTx.Height;
                }
            }
            else if (mFont != null && mText != null && mText.Length > 0)
            {
                Vector2 size = mFont.MeasureString(mText);
                width = (int)size.X;
                height = (int)size.Y;
            }
            mItemRect = new Rectangle(aOver, aDown, width, height);
        }

        //----------
        // Logit
        //----------
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " PageItem: Over=" + mOver + ", Down=" + mDown
                + ", Text='" + mText + "', Font=" + (mFont == null ? "(null)" : "set")
                + ", Image='" + mImage + "', ImageTx=" + (mImageTx == null ? "(null)" : "set")
                + ", Link='" + mLink + "', ItemRect=" + mItemRect);
        }

        // ---------
        // Draw
        // ---------
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Texture2D aWhite)
        {
            // The page heading (-6 in either axis) is shown by the screen's title, not here.
            if (mOver == HEADING_COORD || mDown == HEADING_COORD)
            { return; }

            Boolean isLink = (mLink != null && mLink.Length > 0);
            Color color = isLink ? Color.Yellow : Color.White;
            if (mImage != null && mImage.Length > 0)
            {
                if (mImageTx != null)
                { aSpriteBatch.Draw(mImageTx, new Vector2(mOver, mDown), Color.White); }
            }
            else if (mFont != null && mText != null && mText.Length > 0)
            { aSpriteBatch.DrawString(mFont, mText, new Vector2(mOver, mDown), color); }

            // A link is underlined, 2 pixels high along the bottom of its area.
            if (isLink && aWhite != null && mItemRect.Width > 0)
            {
                aSpriteBatch.Draw(aWhite, new Rectangle(mItemRect.X, mItemRect.Bottom - 2,
                    mItemRect.Width, 2), color);
            }
        }

        //========
        // Private
        //========
        private const int HEADING_COORD = -6;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private int mOver;
        private int mDown;
        private String mText;
        private SpriteFont mFont;
        private String mImage;
        private Texture2D mImageTx;
        private String mLink;
        private Rectangle mItemRect;
    } // End of class PageItem
} // End of namespace BribeVan
