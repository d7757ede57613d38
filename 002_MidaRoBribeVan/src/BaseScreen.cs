using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;
using MidaRo.ScLib;

// <summary> Class BaseScreen
// This class puts together all the parts of a 'screen' that the user will interact with.
// A screen generally consists of:
//    1) Maybe a background image
//    2) A Title string
//    3) A List of SurfaceItems (See ScLib for documentation)
//    At this writing the classes: MyImageButton, MyButton, SelectBox, DropMenuBar, and
//    StatusBar derive from SurfaceItem, and hence get put in this list.
// An interesting special behavor of the Load function is: If you pass in a null Title
//    class it will create a blank (null?) title and load it - this keeps the Title block
//    from being displayed.
//    
// This screen is called BaseScreen, because most specific activities will derive from this
//    class and build functionality into the subclass. 
// </summary> 
namespace MidaRo.BribeVan
{
    /// <summary>
    /// Holds one screen: an optional background, a title, and the SurfaceItems that get drawn and
    /// hit-tested. Derived screens override the virtual hooks to add behaviour.
    /// </summary>
    public class BaseScreen
    {
        //===============
        // Public section
        //===============
        //--------------
        // Public Const
        //--------------
        public static String CLASS_NAME = typeof(BaseScreen).Name;

        //-------------
        // Constructor
        //-------------
        public BaseScreen()
        {
            try
            {
                mSurfaces = new List<SurfaceItem>();
                // A blank Title is used in place of null, so DrawUnder can always call Draw on it.
                mTitle = new Title();
                mBackImage = null;
            }
            catch (Exception e)
            {
                logger.Info("BaseScreen: got ex: " + e);
                // The rethrow keeps only the message. The original stack trace and type are lost
                // to the caller.
                throw new Exception(e.Message);
            }

        }
        //---------
        // LoadUnder
        //---------
        public void LoadUnder(Title aTitle, Texture2D aBackImage)
        {
            try
            {
                // Handle special case, given null to display a blank Title.
                if (aTitle == null)
                { mTitle = new Title(); }
                else
                { mTitle = aTitle; }
                mBackImage = aBackImage;
            }
            catch (Exception e)
            {
                logger.Info("LoadUnder: got ex: " + e);
                throw new Exception(e.Message);
            }
        } // END: LoadUnder

        //------------
        // LoadSurfaces
        //------------
        public void LoadSurfaces(List<SurfaceItem> aSurfaces)
        {
            // The list is copied rather than shared. Later changes to the caller's list do not
            // affect this screen.
            mSurfaces.Clear();
            foreach (SurfaceItem item in aSurfaces)
            { mSurfaces.Add(item); }

            SurfaceItem.ListLogit(mSurfaces, LogLevel.Info, "", "LoadSurfaces:", 
                IdLibrary.LogDocDepth.LOG_DIRE);
        }
        //-------------
        // EnterScreen
        //  Called after ChangeScreen by BaseGlue.
        //  This call lets this screen do anything needed to take the
        //  display (i.e. play start sound)
        //-------------
        public virtual void EnterScreen()
        {
        }
        //-------------
        // LeaveScreen
        //  Called by BaseGlue before doing ChangeScreen.
        //  This call lets this screen do anything needed to say goodby 
        //  (i.e. play goodby sound)
        //-------------
        public virtual void LeaveScreen()
        {
        }
        //-----------
        // GetMouseArea  
        //   This is what BaseGlue calls when a new 'active' mouse state has been detected
        // Returns
        //   Change to screen so new mouse location shows up as 'active' and scrollable
        // Side-effects
        //  newX and newY will have the x and y coordinates of the next 'hot' screen 
        //      coordinate, if a new one is now in effect
        //  The derived class can store the curently 'hot' individual item so it can do things for
        //      that specific selection.
        //----------
        public virtual SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            // Both outputs stay 0 unless a SelectBox or DropMenuBar reports a sub-position.
            newX = 0;
            newY = 0;
            // The first item in list order that contains the mouse wins, so overlapping items
            // depend on load order.
            foreach (SurfaceItem item in mSurfaces)
            {
                if (item.CoordinatesWithinArea(aMouseState.X, aMouseState.Y))
                {
                    // Dispatch goes by the name GetDerivedType returns. A new SurfaceItem type
                    // needs its own case here, in ClearExisting, NewMouseLoc and DrawSurfaces.
                    switch (item.GetDerivedType())
                    {
                        case "SelectBox":
                            SelectBox aBox = (SelectBox)item;
                            // SelectBox reports only an X position, so newY stays 0.
                            aBox.GetMouseArea(aMouseState, out newX);
                            break;
                        case "DropMenuBar":
                            DropMenuBar aBar = (DropMenuBar)item;
                            aBar.GetMouseArea(aMouseState, out newX, out newY);
                            break;
                        default:
                            break;
                    }

                    return item;
                }

            }
            return null;
        }

        //-----------
        // ClearExisting - Called from BaseGlue to let screen know any highlighted items need to be turned off
        //-----------
        public virtual void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            // Passing null means nothing was highlighted, so there is nothing to clear.
            if (aCurrentArea == null) return; // Nothing to do if nothing has been discovered is highlighted
            switch ( aCurrentArea.GetDerivedType() )
            {
                case "MyButton":
                    MyButton aBut = (MyButton)aCurrentArea;
                    aBut.ClearExisting(aCurrentX, aCurrentY);
                    break;
                case "MyImageButton":
                    MyImageButton aImBut = (MyImageButton)aCurrentArea;
                    aImBut.ClearExisting(aCurrentX, aCurrentY);
                    break;
                case "SelectBox":
                    SelectBox aBox = (SelectBox)aCurrentArea;
                    aBox.ClearExisting(aCurrentX);
                    break;
                case "DropMenuBar":
                    DropMenuBar aBar = (DropMenuBar)aCurrentArea;
                    aBar.ClearExisting(aCurrentX, aCurrentY);
                    break;
                default:
                    break;
            }
        }
        //----------
        // NewMouseLoc - BaseGlue calls this to let screen know a new item is highlighted
        //----------
        public virtual void NewMouseLoc(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (aCurrentArea == null) return; // Nothing to do if nothing has been discovered is highlighted
            switch (aCurrentArea.GetDerivedType())
            {
                case "MyButton":
                    MyButton aBut = (MyButton)aCurrentArea;
                    aBut.NewMouseLoc(aCurrentX);
                    break;
                case "MyImageButton":
                    MyImageButton aImBut = (MyImageButton)aCurrentArea;
                    aImBut.NewMouseLoc(aCurrentX);
                    break;
                case "SelectBox":
                    SelectBox aBox = (SelectBox)aCurrentArea;
                    aBox.NewMouseLoc(aCurrentX);
                    break;
                case "DropMenuBar":
                    DropMenuBar aBar = (DropMenuBar)aCurrentArea;
                    aBar.NewMouseLoc(aCurrentX, aCurrentY);
                    break;
                default:
                    break;
            }
        }
        //---------------
        // HandleMouseClick - BaseGlue calls this to let screen know an item was mouse-clicked 
        //---------------
        public virtual void HandleMouseClick(SurfaceItem aCurrentArea, Int32 aCurrentX, Int32 aCurrentY)
        {

        }
        //-------
        // Draw
        //-------
        public virtual void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            // The background and title are drawn before the surfaces, so items appear on top.
            DrawUnder(gameTime, aSpriteBatch, aClientArea);
            DrawSurfaces(gameTime, aSpriteBatch);
        }


        //===============
        // Protected section
        //===============

        //---------------
        // Protected static
        //---------------
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        //-------------
        // Protected data
        //-------------
        protected List<SurfaceItem> mSurfaces;
        protected Title mTitle;
        protected Texture2D mBackImage;
        //-------------
        // Protected functions
        //-------------
        protected void DrawUnder( GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            if (mBackImage != null)
            {
                // The background is stretched to fill the whole client area.
                aSpriteBatch.Draw(mBackImage, aClientArea, Color.White);
            }

            mTitle.Draw(gameTime, aSpriteBatch);
        } // END: DrawUnder
        protected void DrawSurfaces( GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            foreach (SurfaceItem item in mSurfaces)
            {
                // Items whose type has no case here are skipped without being drawn. They are
                // still hit-tested in GetMouseArea.
                switch (item.GetDerivedType())
                {
                    case "MyButton":
                        MyButton aBut = (MyButton)item;
                        aBut.Draw(gameTime, aSpriteBatch);
                        break;
                    case "MyImageButton":
                        MyImageButton aImBut = (MyImageButton)item;
                        aImBut.Draw(gameTime, aSpriteBatch);
                        break;
                    case "SelectBox":
                        SelectBox aBox = (SelectBox)item;
                        aBox.Draw(gameTime, aSpriteBatch);
                        break;
                    case "DropMenuBar":
                        DropMenuBar aBar = (DropMenuBar)item;
                        aBar.Draw(gameTime, aSpriteBatch);
                        break;
                    case "StatusBar":
                        StatusBar aStatus = (StatusBar)item;
                        aStatus.Draw(gameTime, aSpriteBatch);
                        break;
                    default:
                        break;
                }
            }
        }
    } // END of class BaseScreen
} // END of Namespace MidaRo.BribeVan
