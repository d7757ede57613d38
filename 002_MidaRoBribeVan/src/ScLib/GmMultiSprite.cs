using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// <summary> Class GmMultiSprite
//    A texture strip drawn one frame at a time, the frames named by a sprite sheet. All frames
//    have the size of the first, and ScreenArea is that size at UpLeftPoint.
// </summary>
namespace MidaRo.ScLib
{
    public class GmMultiSprite
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(GmMultiSprite).Name;

        public Rectangle ScreenArea { get { return mScreenArea; } }
        public Vector2 UpLeftPoint
        {
            set { mScreenArea = new Rectangle((int)value.X, (int)value.Y, Width, Height); }
        }
        public int Width { get { return mSheet.GetItem(0).Rect.Width; } }
        public int Height { get { return mSheet.GetItem(0).Rect.Height; } }
        public Texture2D Tx { get { return mTx; } }
        public SpriteSheetList Sheet { get { return mSheet; } }

        //-------------
        // Constructor - aAnimated is kept for the callers; the frame is always chosen by Draw
        //-------------
        public GmMultiSprite(Vector2 aUpLeft, Boolean aAnimated, Texture2D aStrip, String aSheetPath)
            : this(aUpLeft, aAnimated, aStrip, new SpriteSheetList(aSheetPath))
        { }
        public GmMultiSprite(Vector2 aUpLeft, Boolean aAnimated, Texture2D aStrip, SpriteSheetList aSheet)
        {
            mTx = aStrip;
            mSheet = aSheet;
            UpLeftPoint = aUpLeft;
        }
        public GmMultiSprite(GmMultiSprite aFrom)
        {
            mTx = aFrom.mTx;
            mSheet = aFrom.mSheet;
            mScreenArea = aFrom.mScreenArea;
        }

        //------
        // Draw - frame 0 is the normal picture, frame 1 the highlighted one
        //------
        public void Draw(SpriteBatch aSpriteBatch, int aFrame)
        {
            aSpriteBatch.Draw(mTx, mScreenArea, mSheet.GetItem(aFrame).Rect, Color.White);
        }

        public override String ToString()
        {
            return "GmMultiSprite: ScreenArea=" + mScreenArea + ", frames=" + mSheet.GetCount();
        }

        //================
        // Private section
        //================
        private Texture2D mTx;
        private SpriteSheetList mSheet;
        private Rectangle mScreenArea;
    } // END of class GmMultiSprite
} // END of namespace MidaRo.ScLib
