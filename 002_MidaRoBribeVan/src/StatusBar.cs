/*
 * Draws a fixed-height bar along the bottom of the client with one line of text. The constructor
 * places it from the client size, SetText swaps text and colour together, and Draw fills a
 * bordered box before putting the text 10 pixels in from the left and centred vertically.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// <summary> Class StatusBar
//    A strip across the whole bottom of the client that shows one line of text.
// </summary>
namespace MidaRo.BribeVan
{
    [Serializable]
    public class StatusBar : SurfaceItem
    {
        //===============
        // Public section
        //===============
        public static new String CLASS_NAME = typeof(StatusBar).Name;
        /// <summary>
        /// Bar height in pixels; the top sits at client height minus this, so an 800-high client
        /// puts the bar at Y 770.
        /// </summary>
        public const int HEIGHT = 30;

        //-------------
        // Constructor
        //-------------
        public StatusBar(Texture2D aBorderTx, Texture2D aInnerTx, SpriteFont aFont, Color aTextColor,
            String aText, int aClientHeight, int aClientWidth)
            : base("statusbar", new Rectangle(0, aClientHeight - HEIGHT, aClientWidth, HEIGHT))
        {
            mBorderTx = aBorderTx;
            mInnerTx = aInnerTx;
            mFont = aFont;
            SetText(aText, aTextColor);
        }

        public void SetText(String aText, Color aTextColor)
        {
            mText = aText;
            mTextColor = aTextColor;
        }

        //------
        // Draw
        //------
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            DrawBox(aSpriteBatch, mBorderTx, mInnerTx, mScreenArea);
            // Centres by measured text height: at Y 770, height 30, a 20-high text starts at 775.
            float textY = mScreenArea.Y + (mScreenArea.Height - mFont.MeasureString(mText).Y) / 2;
            // The int cast keeps text on whole pixels.
            aSpriteBatch.DrawString(mFont, mText, new Vector2(mScreenArea.X + 10, (int)textY), mTextColor);
        }

        public override String GetDerivedType()
        { return (CLASS_NAME); }

        //================
        // Private section
        //================
        private Texture2D mBorderTx;
        private Texture2D mInnerTx;
        private SpriteFont mFont;
        private String mText;
        private Color mTextColor;
    } // END of class StatusBar
} // END of namespace MidaRo.BribeVan
