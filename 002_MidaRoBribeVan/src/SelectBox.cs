using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

// <summary> Class SelectBox
//    A scrolling list of SelectItems in an area of the screen, with an up and a down arrow at
//    its right edge. As many rows as fit are shown, from mTopIdx on. GetMouseArea gives the
//    absolute index of the item whose check box is under the mouse, UP_ARROW or DOWN_ARROW,
//    or NOTHING. Active items draw in the text colour, inactive ones in the inactive colour.
// </summary>
namespace MidaRo.BribeVan
{
    [Serializable]
    public class SelectBox : SurfaceItem
    {
        //===============
        // Public section
        //===============
        public static new String CLASS_NAME = typeof(SelectBox).Name;
        public const int NOTHING = -1;
        public const int UP_ARROW = -2;
        public const int DOWN_ARROW = -3;

        public List<SelectItem> TheList { get { return mTheList; } }

        //-------------
        // Constructor - the arrows and check box are copied, so boxes may share them; aRowGap is
        //   the space between rows
        //-------------
        public SelectBox(String aName, MyImageButton aUpArrow, MyImageButton aDownArrow, int aRowGap,
            MyImageButton aCheckBox, SpriteFont aFont, Color aTextColor, Color aInactiveColor, Rectangle aArea)
            : base(aName, aArea)
        {
            mUpArrow = new MyImageButton(aUpArrow);
            mDownArrow = new MyImageButton(aDownArrow);
            mCheckBox = aCheckBox;
            mFont = aFont;
            mTextColor = aTextColor;
            mInactiveColor = aInactiveColor;
            mRowHeight = aFont.LineSpacing + aRowGap;
            if (mCheckBox != null)
                mRowHeight = Math.Max(mRowHeight, mCheckBox.Height + aRowGap);
        }

        //------------
        // AddNewItem - with a check box when the box has one and the item is active
        //------------
        public void AddNewItem(String aDesc, Boolean aIsChecked, Boolean aIsActive)
        {
            MyImageButton checkBox = null;
            if (mCheckBox != null && aIsActive)
            {
                checkBox = new MyImageButton(mCheckBox);
                checkBox.IsHighlighted = aIsChecked;
            }
            SelectItem item = new SelectItem(aDesc, checkBox, Rectangle.Empty, mFont,
                aIsActive ? mTextColor : mInactiveColor);
            mTheList.Add(item);
        }

        public SelectItem GetItem(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count) return null;
            return mTheList[aIdx];
        }

        public void EmptyList()
        {
            mTheList.Clear();
            mTopIdx = 0;
        }

        //-------------
        // PlacePieces - the arrows at the right edge, the shown rows down the rest
        //-------------
        public void PlacePieces()
        {
            mTopIdx = Math.Max(0, Math.Min(mTopIdx, mTheList.Count - mScreenArea.Height / mRowHeight));
            int rowWidth = mScreenArea.Width - mUpArrow.Width - 10;
            mUpArrow.MoveTo(mScreenArea.Right - mUpArrow.Width - 5, mScreenArea.Y + 5);
            mDownArrow.MoveTo(mScreenArea.Right - mDownArrow.Width - 5, mScreenArea.Bottom - mDownArrow.Height - 5);
            for (int i = mTopIdx; i < mTopIdx + RowsShown(); i++)
                mTheList[i].AlignTo(mScreenArea.X, mScreenArea.Y + (i - mTopIdx) * mRowHeight, rowWidth, mRowHeight);
        }

        //--------------
        // GetMouseArea
        //--------------
        public void GetMouseArea(MouseState aMouseState, out int aCode)
        {
            if (mUpArrow.LocInButton(aMouseState.X, aMouseState.Y))
                aCode = UP_ARROW;
            else if (mDownArrow.LocInButton(aMouseState.X, aMouseState.Y))
                aCode = DOWN_ARROW;
            else
            {
                aCode = NOTHING;
                for (int i = mTopIdx; i < mTopIdx + RowsShown(); i++)
                {
                    if (mTheList[i].MouseInRect(aMouseState))
                        aCode = i;
                }
            }
        }

        //------------
        // MouseClick - an item is checked, the others cleared, and its index returned; an arrow
        //   scrolls one row and gives its negative code
        //------------
        public int MouseClick(int aCode)
        {
            if (aCode >= 0 && aCode < mTheList.Count)
            {
                for (int i = 0; i < mTheList.Count; i++)
                {
                    if (mTheList[i].CheckBox != null)
                        mTheList[i].CheckBox.IsHighlighted = (i == aCode);
                }
                return aCode;
            }
            if (aCode == UP_ARROW && mTopIdx > 0)
                mTopIdx--;
            else if (aCode == DOWN_ARROW && mTopIdx + RowsShown() < mTheList.Count)
                mTopIdx++;
            PlacePieces();
            return Math.Min(aCode, NOTHING);
        }

        //---------------------------
        // NewMouseLoc, ClearExisting - hover on the arrows
        //---------------------------
        public void NewMouseLoc(int aCode)
        {
            if (aCode == UP_ARROW) mUpArrow.NewMouseLoc(0);
            if (aCode == DOWN_ARROW) mDownArrow.NewMouseLoc(0);
        }
        public void ClearExisting(int aCode)
        {
            mUpArrow.ClearExisting(0, 0);
            mDownArrow.ClearExisting(0, 0);
        }

        //------
        // Draw
        //------
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            for (int i = mTopIdx; i < mTopIdx + RowsShown(); i++)
                mTheList[i].Draw(gameTime, aSpriteBatch);
            mUpArrow.Draw(gameTime, aSpriteBatch);
            mDownArrow.Draw(gameTime, aSpriteBatch);
        }

        public override String GetDerivedType()
        { return (CLASS_NAME); }

        //================
        // Private section
        //================
        private int RowsShown()
        {
            return Math.Min(mTheList.Count - mTopIdx, mScreenArea.Height / mRowHeight);
        }

        private MyImageButton mUpArrow;
        private MyImageButton mDownArrow;
        private MyImageButton mCheckBox;
        private SpriteFont mFont;
        private Color mTextColor;
        private Color mInactiveColor;
        private int mRowHeight;
        private int mTopIdx;
        private List<SelectItem> mTheList = new List<SelectItem>();
    } // END of class SelectBox
} // END of namespace MidaRo.BribeVan
