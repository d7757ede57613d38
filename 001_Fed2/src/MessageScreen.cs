/*
 * Shows a scrollable list of turn status messages over a background image and returns to the main
 * screen when OK is clicked. The constructor builds the layout once: a select box in a fixed area
 * with up and down arrow buttons, and an OK button anchored near the bottom-right corner.
 * EnterScreen is called before the screen is shown; it stores the turn phase to restore, retitles
 * the screen with the current turn, refills the box and sets the active commands. HandleMouseClick
 * routes clicks by surface name, and Draw paints the background layer and then the surfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MidaRo.BribeVan;
using MidaRo.ScLib;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace Fed2 {
    public class MessageScreen : BaseScreen {
        /// <summary>
        /// The new modifier hides the base class field, so this one reports this type's name.
        /// </summary>
        public static new String CLASS_NAME = typeof(MessageScreen).Name;
        public const String TITLE = "Messages";
        public const String COPYRIGHT = "Copyright 2014-2015 by Jordan Sample";

        private SpriteFont mTitleFont;

        private WorkingValues.TurnPhase mReturnPhase;

        private Rectangle mMessageArea;
        private SelectBox mMessageBox;
        private MyButton mOkButton;
        private MyImageButton mUpArrow;
        private MyImageButton mDownArrow;

        public MessageScreen()
            : base() {


            mUpArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("uparrow"), "uparrowstrip.xml");
            mDownArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("downarrow"), "downarrowstrip.xml");


            // Only a default; EnterScreen replaces it with the caller's phase before OK can be
            // clicked.
            mReturnPhase = WorkingValues.TurnPhase.START;

            mTitleFont = Utility.GetArialBoldFont(5);
            Title tTitle = new Title(mTitleFont, ScreenDimensions.mClientWidth, 50, MessageScreen.TITLE, Color.SkyBlue);

            LoadUnder(tTitle, Utility.mTextureList.GetTexture2D("spock"));

            int DescAreaWidth = ScreenDimensions.mClientWidth - 50;
            // With a client width of 1024, the area width is 974 and X is 25, so the rectangle
            // below is 949 wide, starts at y 200 and is 300 less than the client height.
            int DescAreaX = (ScreenDimensions.mClientWidth - DescAreaWidth) / 2;
            mMessageArea = new Rectangle(DescAreaX, 200, ScreenDimensions.mClientWidth - DescAreaX - 50, ScreenDimensions.mClientHeight - 300);

            // The name "mesg" is what HandleMouseClick matches to forward clicks to this box.
            mMessageBox = new SelectBox("mesg", mUpArrow, mDownArrow, 5, null, Utility.mFontList.GetFont("Consolas22Bold"), Color.Yellow, Color.Gray, mMessageArea);
            mMessageBox.AddNewItem("Placeholder", false, true);
            mSurfaces.Add(mMessageBox);

            mOkButton = new MyButton("okbutton", new Vector2(20f, 20f), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, Utility.GetArialBoldFont(2), Color.Black, Color.Green, "OK");
            mSurfaces.Add(mOkButton);

            // Runs after the button exists so its own size can be used; this leaves its right and
            // bottom edges 20 pixels inside the client area.
            mOkButton.MoveTo(ScreenDimensions.mClientWidth - mOkButton.ScreenAreaValue.Width - 20, ScreenDimensions.mClientHeight - mOkButton.ScreenAreaValue.Height - 20);

        } // CTOR


        public void EnterScreen(List<String> aMessageList, WorkingValues.TurnPhase aReturnPhase) {
            mReturnPhase = aReturnPhase;

            // Replaces the constructor's title, so the heading shows the current turn number, for
            // example "Turn 3 Status".
            mTitle = new Title(mTitleFont, ScreenDimensions.mClientWidth, 50, "Turn " + Utility.mWorkingValues.CurrentTurn + " Status", Color.SkyBlue);

            // Clearing first drops the constructor's placeholder and any earlier messages, so
            // entries do not pile up across visits; an empty list leaves the box empty.
            mMessageBox.TheList.Clear();

            for (int i = 0; i < aMessageList.Count; i++) {
                mMessageBox.AddNewItem(aMessageList[i], false, true);
            }

            // Called once after every item has been added, so it works from the final list.
            mMessageBox.PlacePieces();

            List<String> cmdList = new List<String>();
            cmdList.Add("newscen");
            cmdList.Add("exit");
            cmdList.Add("about");
            cmdList.Add("instruc");

            Utility.OnlyActiveCommands(cmdList, Utility.mAllowDebugView);

        } // EnterScreen


        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            // A click that landed on no surface is ignored.
            if (aCurrentArea == null) { return; }

            switch (aCurrentArea.NameValue) {
                case "okbutton":
                    LeaveScreen();  // hide enter info in variables

                    // go back to base screen
                    Utility.mCurrentScreen = Utility.GameScreen.MAIN;
                    // Clears the shared click state so the main screen does not start with a stale
                    // area or position.
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;

                    // The phase is restored before the main screen's EnterScreen runs, which reads
                    // these shared values.
                    Utility.mWorkingValues.TurnPhaseValue = mReturnPhase;

                    Utility.mMainScreen.EnterScreen(); // show enter info from variables
                    break;

                case "mesg":
                    // Only the X coordinate is handed to the box.
                    mMessageBox.MouseClick(aCurrentX);
                    break;

                default:
                    break;

            } // switch

        } // HandleMouseClick

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            // The background goes first so the box and button are painted over it.
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            base.DrawSurfaces(gameTime, aSpriteBatch);

        } // Draw

    } // class
} // ns
