using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// <summary> Class MyButton
//    A text button: a border, an inner fill and a label. The button is sized to fit its label;
//    while the mouse is over it, it draws with its highlight fill and hover text colour.
//    MoveTo(-500,-500) parks it out of reach.
// </summary>
namespace MidaRo.BribeVan
{
    [Serializable]
    public class MyButton : SurfaceItem
    {
        //===============
        // Public section
        //===============
        public static new String CLASS_NAME = typeof(MyButton).Name;
        public const int PAD_X = 12;
        public const int PAD_Y = 6;

        //-------------
        // Constructor
        //-------------
        public MyButton(String aName, Vector2 aUpLeft, Texture2D aInnerTx, Texture2D aBorderTx,
            Texture2D aHighlightTx, SpriteFont aFont, Color aTextColor, Color aHoverColor, String aText)
            : base()
        {
            mInnerTx = aInnerTx;
            mBorderTx = aBorderTx;
            mHighlightTx = aHighlightTx;
            mFont = aFont;
            mTextColor = aTextColor;
            mHoverColor = aHoverColor;
            Set(aName, new Rectangle((int)aUpLeft.X, (int)aUpLeft.Y, 0, 0));
            SetText(aText);
        }

        //---------
        // SetText - re-sizes the button around the new label, keeping its corner
        //---------
        public void SetText(String aText)
        {
            mText = aText;
            Vector2 size = mFont.MeasureString(aText);
            mScreenArea.Width = (int)size.X + 2 * PAD_X;
            mScreenArea.Height = (int)size.Y + 2 * PAD_Y;
        }

        //--------
        // MoveTo
        //--------
        public void MoveTo(int aX, int aY)
        {
            mScreenArea.X = aX;
            mScreenArea.Y = aY;
        }

        //---------------------------
        // ClearExisting, NewMouseLoc - the hover highlight off and on
        //---------------------------
        public void ClearExisting(int aCurrentX, int aCurrentY)
        { mIsHighlighted = false; }
        public void NewMouseLoc(int aCurrentX)
        { mIsHighlighted = true; }

        //------
        // Draw
        //------
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            DrawBox(aSpriteBatch, mBorderTx, mIsHighlighted ? mHighlightTx : mInnerTx, mScreenArea);
            aSpriteBatch.DrawString(mFont, mText, new Vector2(mScreenArea.X + PAD_X, mScreenArea.Y + PAD_Y),
                mIsHighlighted ? mHoverColor : mTextColor);
        }

        public override String GetDerivedType()
        { return (CLASS_NAME); }

        //================
        // Private section
        //================
        private Texture2D mInnerTx;
        private Texture2D mBorderTx;
        private Texture2D mHighlightTx;
        private SpriteFont mFont;
        private Color mTextColor;
        private Color mHoverColor;
        private String mText;
        private Boolean mIsHighlighted;
    } // END of class MyButton
} // END of namespace MidaRo.BribeVan
