/*
 * Shows the end-of-scenario result: a title naming the outcome, a subtitle with difficulty and
 * turn, centered result lines and an OK button that returns to the intro screen. mVictoryType is
 * public and is read in EnterScreen, so it must be set before that call. EnterScreen uses it to
 * pick the sound, background, title text and color, message list and message color. Draw then
 * paints the background, subtitle, centered lines from mMesgStartY downward with a closing line
 * for wins and losses, and finally the surfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;
using MidaRo.ScLib;
using NLog;
using System.Xml.Serialization;

namespace Fed2 {
    public class VictoryScreen : BaseScreen {
        public static String CLASS_NAME = typeof(VictoryScreen).Name;
        public const String TITLE = "End of Scenario";

        public const Int32 SUMMARY_FONT = 6;

        /// <summary>
        /// In EnterScreen, any value without its own case, including STALEMATE and INVALID, takes
        /// the stalemate branch.
        /// </summary>
        public enum VictoryType { BRILLFEDWIN = 0, FEDWIN = 1, KLGWIN = 2, STALEMATE = 3, INVALID = 4 };
        /// <summary>
        /// KLGWIN is only the starting value until a caller sets the outcome.
        /// </summary>
        public VictoryType mVictoryType = VictoryType.KLGWIN;

        private Title mTurns;
        private SpriteFont mTitleFont;
        private Color mTitleColor;

        private SpriteFont mMesgFont;
        private Color mMesgColor;

        private int mMesgStartY;

        private List<String> mMessageList;

        private MyButton mOkButton;

        public VictoryScreen()
            : base() {

            mMessageList = new List<String>();

            mTitleFont = Utility.GetArialBoldFont(SUMMARY_FONT + 1);
            mTitleColor = Color.SkyBlue;
            Title tTitle = new Title(mTitleFont, ScreenDimensions.mClientWidth, 50, VictoryScreen.TITLE, mTitleColor);
            // The "(turn)" text is replaced in EnterScreen with difficulty and turn.
            mTurns = new Title(Utility.GetArialBoldFont(SUMMARY_FONT - 2), ScreenDimensions.mClientWidth, 100, "(turn)", mTitleColor);

            LoadUnder(tTitle, Utility.mTextureList.GetTexture2D("fvictory"));

            mMesgFont = Utility.GetArialBoldFont(SUMMARY_FONT - 1);
            mMesgColor = Color.White;

            // Recomputed from the client height in EnterScreen.
            mMesgStartY = 300;

            mOkButton = new MyButton("okbutton", new Vector2(20f, 20f), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, Utility.GetArialBoldFont(SUMMARY_FONT - 4), Color.Black, Color.Green, "OK");
            mSurfaces.Add(mOkButton);

            mOkButton.MoveTo(ScreenDimensions.mClientWidth - mOkButton.ScreenAreaValue.Width - 20, ScreenDimensions.mClientHeight - mOkButton.ScreenAreaValue.Height - 20);

        } // CTOR

        public override void EnterScreen() {
            String tVictoryTxt;

            // Result texts come from the scenario at the list's current index.
            ScenarioItem tScen = Utility.mScenarioList.GetItem(Utility.mScenarioList.CurIdxValue);
            // One less than the working value, so a CurrentTurn of 12 is shown as "Turn 11".
            int tCurTurn = Utility.mWorkingValues.CurrentTurn - 1;

            Vector2 tTitleSize;
            List<String> tCmdList;

            // Every branch assigns tVictoryTxt, which the title below needs.
            switch (mVictoryType) {
                case VictoryType.KLGWIN:
                    LoadUnder(mTitle, Utility.mTextureList.GetTexture2D("kvictory"));
                    Utility.mKlgVicSound.Play();
                    tVictoryTxt = "Klingon Victory";
                    mTitleColor = Color.Red;

                    // The list reference is shared with the scenario parameters; Draw reads from
                    // it on every frame.
                    mMessageList = tScen.ScenParmValue.DefeatResultList;
                    mMesgColor = Color.Yellow;
                    break;

                case VictoryType.FEDWIN:
                    Utility.mFedFullVicSound.Play();
                    LoadUnder(mTitle, Utility.mTextureList.GetTexture2D("fvictory"));
                    tVictoryTxt = "Federation Victory!";
                    mTitleColor = Color.SkyBlue;

                    mMesgColor = Color.White;
                    mMessageList = tScen.ScenParmValue.VictoryResultList;
                    break;

                case VictoryType.BRILLFEDWIN:
                    Utility.mFedFullVicSound.Play();
                    LoadUnder(mTitle, Utility.mTextureList.GetTexture2D("fvictory"));
                    mTitleColor = Color.SkyBlue;
                    tVictoryTxt = "Brilliant Federation Victory!";

                    mMessageList = tScen.ScenParmValue.BrilliantVictoryResultList;
                    mMesgColor = Color.White;
                    break;

                default:
                    Utility.mSadSound.Play();
                    LoadUnder(mTitle, Utility.mTextureList.GetTexture2D("fvictory"));

                    mMessageList = tScen.ScenParmValue.StalemateResultList;
                    tVictoryTxt = "Stalemate";
                    mTitleColor = Color.White;
                    mMesgColor = Color.White;
                    break;
            } // switch


            // have to reset after changing text
            mTitle = new Title(mTitleFont, ScreenDimensions.mClientWidth, 50, tVictoryTxt, mTitleColor);

            // The measured height places the subtitle directly under the title: a height of 40
            // puts it at y 90.
            tTitleSize = mTitleFont.MeasureString(tVictoryTxt);

            this.mTurns = new Title(Utility.GetArialBoldFont(SUMMARY_FONT - 2), ScreenDimensions.mClientWidth,
                (int)(50 + tTitleSize.Y), "(" + tScen.ScenParmValue.DiffValue + " - Turn " + tCurTurn + ")", mTitleColor);

            // Messages start at 55 percent of the client height, for example 422 for a height of
            // 768.
            mMesgStartY = (int)(ScreenDimensions.mClientArea.Height * 0.55);

            tCmdList = new List<String>();
            tCmdList.Add("newscen");
            tCmdList.Add("exit");
            tCmdList.Add("about");
            tCmdList.Add("instruc");

            // The same four command names as on the message screen are passed with the debug flag.
            Utility.OnlyActiveCommands(tCmdList, Utility.mAllowDebugView);


        } // EnterScreen

        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            // Clicks outside any surface are ignored.
            if (aCurrentArea == null) { return; }

            switch (aCurrentArea.NameValue) {
                case "okbutton":
                    LeaveScreen();  // hide enter info in variables

                    // go back to base screen
                    Utility.mCurrentScreen = Utility.GameScreen.INTRO;
                    // Shared click state is cleared and the phase set to IDLE before the intro
                    // screen's EnterScreen reads them.
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.IDLE;

                    Utility.mIntroScreen.EnterScreen(); // show enter info from variables
                    break;

                default:
                    break;

            } // switch

        } // HandleMouseClick

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            // Order matters: background, subtitle, result lines, then surfaces so the OK button
            // stays on top.
            mTurns.Draw(gameTime, aSpriteBatch);

            DrawCenteredMessage(aSpriteBatch, aClientArea);

            base.DrawSurfaces(gameTime, aSpriteBatch);
        } // Draw

        private void DrawCenteredMessage(SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            int curY;

            // Each line adds its own measured height, so the lines stack downward without
            // overlapping.
            curY = mMesgStartY;

            foreach (String msg in mMessageList) {
                curY += DrawCenteredLine(aSpriteBatch, curY, aClientArea.Width, mMesgColor, mMesgFont, msg);
            } // foreach

            // Wins add a blank line and a yellow "Congratulations!", a Klingon victory adds a red
            // closing line, and the stalemate branch adds nothing; the last height is not added
            // since nothing follows.
            if (mVictoryType == VictoryType.FEDWIN || mVictoryType == VictoryType.BRILLFEDWIN) {
                curY += DrawCenteredLine(aSpriteBatch, curY, aClientArea.Width, mMesgColor, mMesgFont, "");
                DrawCenteredLine(aSpriteBatch, curY, aClientArea.Width, Color.Yellow, mMesgFont, "Congratulations!");

            } else if (mVictoryType == VictoryType.KLGWIN) {
                curY += DrawCenteredLine(aSpriteBatch, curY, aClientArea.Width, mMesgColor, mMesgFont, "");
                DrawCenteredLine(aSpriteBatch, curY, aClientArea.Width, Color.Red, mMesgFont, "Better luck next time.");

            }

        } // DrawCenteredMessage

        private int DrawCenteredLine(SpriteBatch aSpriteBatch, int y, int aClientWidth, Color aColor, SpriteFont aFont, String msg) {
            String workMsg;
            Vector2 msgSize;
            Vector2 ovPosition;

            // if blank line, use something to measure
            workMsg = msg;
            // A null or empty line is measured as one character, so it still moves the next line
            // down by a full line height; the original msg is what gets drawn.
            if (msg == null || msg.Length < 1) {
                workMsg = "e";
            }

            msgSize = aFont.MeasureString(workMsg);
            // Centers horizontally: a client width of 800 and a text width of 200 give x 300.
            ovPosition = new Vector2(((float)aClientWidth - msgSize.X) / 2.0f, y);

            aSpriteBatch.DrawString(aFont, msg, ovPosition, aColor);

            // The height is truncated to int and is the amount the caller adds to its running Y.
            return (int)msgSize.Y;
        } // DrawCenteredLine


    } // class
} // ns
