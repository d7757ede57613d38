using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// <summary> Class Title
//    A line of text centred across an area's width, its top at a given height. A blank Title
//    (no font) draws nothing. The three-colour form draws the text over a shadow, inside an
//    outline.
// </summary>
namespace MidaRo.BribeVan
{
    public class Title
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(Title).Name;

        //-------------
        // Constructor
        //-------------
        public Title()
        { }
        public Title(SpriteFont aFont, int aAreaWidth, int aY, String aText, Color aTextColor)
        {
            LoadSingleTitle(aFont, aAreaWidth, aY, aText, aTextColor);
        }
        public Title(SpriteFont aFont, int aAreaWidth, int aY, String aText, Color aTextColor,
            Color aShadowColor, Color aOutlineColor)
        {
            LoadSingleTitle(aFont, aAreaWidth, aY, aText, aTextColor);
            mShadowColor = aShadowColor;
            mOutlineColor = aOutlineColor;
        }

        //-----------------
        // LoadSingleTitle - re-inits this title as plain text in one colour
        //-----------------
        public void LoadSingleTitle(SpriteFont aFont, int aAreaWidth, int aY, String aText, Color aTextColor)
        {
            mFont = aFont;
            mText = aText;
            mTextColor = aTextColor;
            mShadowColor = null;
            mOutlineColor = null;
            mLoc = new Vector2((int)((aAreaWidth - aFont.MeasureString(aText).X) / 2), aY);
        }

        //------
        // Draw
        //------
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            if (mFont == null)
                return;
            if (mShadowColor.HasValue)
                aSpriteBatch.DrawString(mFont, mText, mLoc + new Vector2(3, 3), mShadowColor.Value);
            if (mOutlineColor.HasValue)
            {
                foreach (Vector2 offset in new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1) })
                    aSpriteBatch.DrawString(mFont, mText, mLoc + offset, mOutlineColor.Value);
            }
            aSpriteBatch.DrawString(mFont, mText, mLoc, mTextColor);
        }

        //================
        // Private section
        //================
        private SpriteFont mFont;
        private String mText;
        private Vector2 mLoc;
        private Color mTextColor;
        private Color? mShadowColor;
        private Color? mOutlineColor;
    } // END of class Title
} // END of namespace MidaRo.BribeVan
