using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;

// <summary> Class DropMenuBar
//    The menu bar across the top of the client. It holds DropMenuLists, laid out left to right
//    by Propagate, and answers the mouse with a list index (x) and that list's code (y):
//    -2 its header, 0 or more one of its dropped items, -1 nothing.
// </summary>
namespace MidaRo.BribeVan
{
    [Serializable]
    public class DropMenuBar : SurfaceItem
    {
        //===============
        // Public section
        //===============
        public static new String CLASS_NAME = typeof(DropMenuBar).Name;
        public const int BAR_HEIGHT = 30;

        //-------------
        // Constructor
        //-------------
        public DropMenuBar(Texture2D aBorderTx, Texture2D aInnerTx, SpriteFont aFont, Color aTextColor, int aBarWidth)
            : base("menubar", new Rectangle(0, 0, aBarWidth, BAR_HEIGHT))
        {
            mBorderTx = aBorderTx;
            mInnerTx = aInnerTx;
            mFont = aFont;
            mTextColor = aTextColor;
        }

        public void AddItem(DropMenuList aList)
        { mTheList.Add(aList); }

        //-----------
        // Propagate - places each list's header after the one before it
        //-----------
        public void Propagate()
        {
            Vector2 startPos = Vector2.Zero;
            foreach (DropMenuList list in mTheList)
            {
                list.Propagate(mScreenArea, startPos, mFont, mTextColor, mBorderTx, mInnerTx);
                startPos.X += list.Header.Rect.Width;
            }
        }

        //--------------------------------------------
        // DeactivateNamedItems, MakeCommandActive
        //--------------------------------------------
        public void DeactivateNamedItems()
        {
            foreach (DropMenuList list in mTheList)
                list.DeactivateNamedItems();
        }
        public void MakeCommandActive(String aCommand, Boolean aActiveFlag)
        {
            foreach (DropMenuList list in mTheList)
                list.MakeCommandActive(aCommand, aActiveFlag);
        }

        //--------------
        // GetMouseArea - both -1 when the mouse is on no header and no dropped item
        //--------------
        public void GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                mTheList[i].GetMouseArea(aMouseState, out newY);
                if (newY != -1)
                {
                    newX = i;
                    return;
                }
            }
            newX = -1;
            newY = -1;
        }

        //------------------------------------------
        // ClearExisting, NewMouseLoc, ClearAllExisting
        //------------------------------------------
        public void ClearExisting(int aCurrentX, int aCurrentY)
        {
            if (aCurrentX >= 0 && aCurrentX < mTheList.Count)
                mTheList[aCurrentX].ClearExisting(aCurrentY);
        }
        public void NewMouseLoc(int aCurrentX, int aCurrentY)
        {
            if (aCurrentX >= 0 && aCurrentX < mTheList.Count)
                mTheList[aCurrentX].NewMouseLoc(aCurrentY);
        }
        public void ClearAllExisting()
        {
            foreach (DropMenuList list in mTheList)
                list.ClearExisting(-1);
        }

        //------------
        // GetCommand - null for no entry, and for an inactive one
        //------------
        public String GetCommand(int aCurrentX, int aCurrentY)
        {
            if (aCurrentX < 0 || aCurrentX >= mTheList.Count)
                return null;
            DropMenuItem item = (aCurrentY == -2) ? mTheList[aCurrentX].Header : mTheList[aCurrentX].GetItem(aCurrentY);
            if (item == null || !item.IsActive)
                return null;
            return item.Command;
        }

        //--------
        // Logit
        //--------
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " DropMenuBar: Area=" + mScreenArea + ", list count=" + mTheList.Count);
            for (int i = 0; i < mTheList.Count; i++)
                mTheList[i].Logit(indent + "  ", "[" + i + "]:", lvl);
        }

        //------
        // Draw - the bar, then each list over it
        //------
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            DrawBox(aSpriteBatch, mBorderTx, mInnerTx, mScreenArea);
            foreach (DropMenuList list in mTheList)
                list.Draw(gameTime, aSpriteBatch);
        }

        public override String GetDerivedType()
        { return (CLASS_NAME); }

        //================
        // Private section
        //================
        private Texture2D mBorderTx;
        private Texture2D mInnerTx;
        private SpriteFont mFont;
        private Color mTextColor;
        private List<DropMenuList> mTheList = new List<DropMenuList>();
    } // END of class DropMenuBar
} // END of namespace MidaRo.BribeVan
