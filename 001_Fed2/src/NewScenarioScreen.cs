/*
 * Lets the player pick a scenario from the `.sce` files in `./Scenarios` and then start it or
 * return to the intro screen. The constructor lays out the screen areas, status bar, buttons and
 * description box, then calls LoadScenarioChoices. LoadScenarioChoices refills the shared
 * `Utility.mScenarioList`, lists each scenario's title and difficulty in a select box, checks the
 * first one and shows its description. HandleMouseClick dispatches on the clicked surface's name:
 * choosing a row changes the current scenario index and reloads the description, Start loads the
 * current scenario and switches to the main screen, and Cancel goes back to the intro screen. Draw
 * paints the background layer, the two headings and then every surface on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.BribeVan;
using MidaRo.ScLib;

namespace Fed2
{//=====================================================================================
    public class NewScenarioScreen : BaseScreen
    {
        //==========================
        public const string SCREENTITLE = "New Scenario";
        /// <summary>
        /// Heading text drawn above the title list; its measured size also sets the vertical
        /// position of both headings.
        /// </summary>
        public const string TITLE = "Title";
        public const string DESC = "Description";
        /// <summary>
        /// Restored in the status bar on entering the screen and on each click on Start, the
        /// scenario list or the description.
        /// </summary>
        public const string DEFT_MSG = "Select a scenario and click the Start Game button";
        //==========================
        public const int STATUS_HEIGHT = 30;

        /// <summary>
        /// The same two arrow button instances are handed to both select boxes.
        /// </summary>
        private MyImageButton mUpArrow = null;
        private MyImageButton mDownArrow = null;
        /// <summary>
        /// Passed only to the scenario list box; the description box gets null instead.
        /// </summary>
        private MyImageButton mCheckBox = null;
        private StatusBar mStatusBar = null;
        private Vector2 mTitleLoc;
        private Rectangle mTitleArea;
        private Vector2 mDescLoc;
        private Rectangle mDescArea;
        private SelectBox mScenDescBox = null;
        private MyButton mStartButton = null;
        private MyButton mCancelButton = null;
        /// <summary>
        /// Created in LoadScenarioChoices rather than directly in the constructor body.
        /// </summary>
        private SelectBox mChooseScenarioBox = null;
        //==========================

        public static string CLASS_NAME = typeof(NewScenarioScreen).Name;
        //==========================

        public NewScenarioScreen()
        {
            // Any failure is logged and rethrown as a new Exception that carries only the original
            // message.
            try
            {
                SpriteFont tTitleFont = Utility.GetArialBoldFont(5);
                Title tTitle = new Title(tTitleFont, ScreenDimensions.mClientWidth,
            50, SCREENTITLE, Color.Black, Color.Olive, Color.Black);
                // The "scnscr" texture and the title form the layer that Draw paints first through
                // DrawUnder.
                LoadUnder(tTitle, Utility.mTextureList.GetTexture2D("scnscr"));

                //------------------------
                // load bottom surfaces
                this.mSurfaces = new List<SurfaceItem>();

                this.mUpArrow = new MyImageButton(Vector2.Zero,
                    Utility.mTextureList.GetTexture2D("uparrow"),
                    "uparrowstrip.xml");

                this.mDownArrow = new MyImageButton(Vector2.Zero,
                    Utility.mTextureList.GetTexture2D("downarrow"),
                    "downarrowstrip.xml");

                this.mCheckBox = new MyImageButton(Vector2.Zero,
                    Utility.mTextureList.GetTexture2D("CheckBox"),
                    "checkboxstrip.xml");

                // With a 1024x768 client area this gives the rectangle (50, 160, 341, 468); the
                // division by 3 is integer, so 1024/3 is 341.
                this.mTitleArea = new Rectangle(50, 160, 
                    (ScreenDimensions.mClientWidth/3),
                    (ScreenDimensions.mClientHeight - 300));
                Vector2 tTitleSize = Utility.GetArialBoldFont(3).MeasureString(TITLE);
                // The heading sits 10 pixels above the list area; for example, with a measured
                // height of 20 its y is 160 - 20 - 10 = 130.
                this.mTitleLoc = new Vector2(80f, this.mTitleArea.Y - tTitleSize.Y - 10f);
                // Continuing the example, tDescX is 50 + 341 + 50 = 441, so the description area
                // is 1024 - 441 - 50 = 533 wide and the Description heading starts at x = 491.
                int tDescX = mTitleArea.X + mTitleArea.Width + 50;
                this.mDescArea = new Rectangle(tDescX, 160, 
                    (ScreenDimensions.mClientWidth - tDescX - 50),
                    (ScreenDimensions.mClientHeight - 300));
                this.mDescLoc = new Vector2(this.mDescArea.X + 50, this.mTitleArea.Y - tTitleSize.Y - 10f);

                // status bar
                SpriteFont tStatusFont = Utility.GetConsolasBoldFont(1);
                this.mStatusBar = new StatusBar(Utility.blackTx, Utility.whiteTx,
                    tStatusFont, Color.Black, "",
                    ScreenDimensions.mClientHeight, ScreenDimensions.mClientWidth);
                base.mSurfaces.Add(this.mStatusBar);

                // start button
                this.mStartButton = new MyButton("startbutton",
                    new Vector2(20f, 20f), Utility.ltgrayTx, Utility.redTx,
                    Utility.ltgrayTx, Utility.GetArialBoldFont(2),
                    Color.Black, Color.Green, "Start Game");
                base.mSurfaces.Add(this.mStartButton);
                // Right-aligned with a 10 pixel margin and lifted above the status bar strip of
                // STATUS_HEIGHT.
                this.mStartButton.MoveTo(ScreenDimensions.mClientWidth - mStartButton.ScreenAreaValue.Width - 10,
                    ScreenDimensions.mClientHeight - mStartButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

                //---cancel button
                this.mCancelButton = new MyButton("cancelbutton",
                    new Vector2(20f, 20f), Utility.ltgrayTx, Utility.redTx,
                    Utility.ltgrayTx, Utility.GetArialBoldFont(2),
                    Color.Black, Color.Green, "Cancel");
                base.mSurfaces.Add(this.mCancelButton);
                // Left-aligned at x = 10, using the same vertical rule as the Start button.
                this.mCancelButton.MoveTo(10,
                    ScreenDimensions.mClientHeight - mCancelButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

                //---scenario description box
                this.mScenDescBox = new SelectBox("desc", mUpArrow, mDownArrow,
                3, null, Utility.GetArialBoldFont(4),
                Color.Yellow, Color.White, this.mDescArea);
                // This box must exist before LoadScenarioChoices runs, because that method ends by
                // filling it through LoadDescFromScen.
                base.mSurfaces.Add(this.mScenDescBox);

                LoadScenarioChoices();

                SurfaceItem.ListLogit(this.mSurfaces, NLog.LogLevel.Info, "", "After load:",
                    MidaRo.ScLib.IdLibrary.LogDocDepth.GTLIST);
            }
            catch (Exception ex)
            {
                BaseScreen.logger.Info("NewGameScreen: got ex: " + ex);
                throw new Exception(ex.Message);
            }
        }
        //...ctor

        // house cleaning
        public override void EnterScreen()
        {
            this.mStatusBar.SetText(DEFT_MSG, Color.Black);
            List<string> tNameList = new List<string>();
            tNameList.Add("load");
            tNameList.Add("exit");
            tNameList.Add("about");
            tNameList.Add("instruc");
            Utility.OnlyActiveCommands(tNameList, Utility.mAllowDebugView);
            return;
        }
        //...EnterScreen

        private void LoadScenarioChoices()
        {
            BaseScreen.logger.Info("LoadScenarioChoices:1:");

            this.mChooseScenarioBox = new SelectBox("choose", mUpArrow, mDownArrow,
                3, this.mCheckBox, Utility.GetArialBoldFont(3),
                Color.Yellow, Color.Gray, mTitleArea);
            base.mSurfaces.Add(this.mChooseScenarioBox);

            // clear old stuff and load new...
            Utility.mScenarioList.Reset();

            // load filenames
            int i;
            // The path is relative to the current working directory, and Directory.GetFiles throws
            // if the folder does not exist.
            string[] tFiles = System.IO.Directory.GetFiles("./Scenarios", "*.sce");

            // loop thru file names...
            for (i = 0; i < tFiles.Length; i++)
            {
                ScenarioItem tSc = new ScenarioItem();
                // Files that fail to read are skipped, so the list holds only loaded scenarios and
                // its indices can differ from positions in tFiles.
                if (!tSc.ReadFile(tFiles[i]))
                {
                    // complain and skip
                    BaseScreen.logger.Error("LoadScenarioChoices: Can't load scenario '"
                        + tFiles[i] + "', skipping...");
                    continue;
                }

                tSc.Logit(NLog.LogLevel.Trace, "", "LoadScenarioChoices", IdLibrary.LogDocDepth.FULL);
                Utility.mScenarioList.AddItem(tSc);
            }

            // load scenario titles in select box...
            for (i = 0; i < Utility.mScenarioList.GetCount(); i++)
            {
                ParmItem tParms = Utility.mScenarioList.GetItem(i).ScenParmValue;
                // Rows are added in list order, so a row's index equals its scenario's index in
                // `Utility.mScenarioList`; for example, a row reads "Title (difficulty)".
                this.mChooseScenarioBox.AddNewItem(tParms.Title + " ("
                    + tParms.DiffValue + ")", false, true);
            }

            // With no scenario loaded nothing is checked and no description is shown.
            Utility.mScenarioList.CurIdxValue = 0;
            // Checking the first row's box matches CurIdxValue being set to 0 above.
            SelectItem tItem = this.mChooseScenarioBox.GetItem(0);
            if (tItem != null)
                tItem.CheckBox.IsHighlighted = true;

            // make space for entire list...
            this.mChooseScenarioBox.PlacePieces();

            // load desc from scenario
            ScenarioItem tSc1 = Utility.mScenarioList.GetItem(
                Utility.mScenarioList.CurIdxValue);
            if (tSc1 != null)
                LoadDescFromScen(tSc1);

            BaseScreen.logger.Info("");
            return;
        }
        //...LoadScenarioChoices

        private void LoadDescFromScen(ScenarioItem aSc)
        {
            ParmItem tParms = aSc.ScenParmValue;
            // Emptying first makes the new description replace the previous one instead of being
            // appended to it.
            this.mScenDescBox.EmptyList();
            this.mScenDescBox.AddNewItem(tParms.Title + " ("
                + tParms.DiffValue + ")", false, false);
            // The box holds the title line, then this blank line, then one row per DescList entry.
            this.mScenDescBox.AddNewItem("", false, true);
            for (int i = 0; i < tParms.DescList.Count; i++)
            {
                this.mScenDescBox.AddNewItem(tParms.DescList[i], false, true);
            }
            // make space for entire list...
            this.mScenDescBox.PlacePieces();
            return;
        }
        //...LoadDescFromScen

        //-------------------------------------------------------------------------
        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            // A click that hit no surface is ignored.
            if (aCurrentArea == null)
                return;

            int tIdx;
            ScenarioItem tSc;

            // The case labels match the names given to the surfaces when they were built.
            switch (aCurrentArea.NameValue)
            {
                case "startbutton":
                    this.mStatusBar.SetText(DEFT_MSG, Color.Black);
                    // With no scenario loaded there is nothing to start.
                    if (Utility.mScenarioList.GetCurScenario() == null)
                        break;
                    // Order: leave this screen, load the scenario, reset the game lists and phase,
                    // and only then switch to the main screen and enter it.
                    LeaveScreen();
                    Utility.LoadScenario(Utility.mScenarioList.GetCurScenario());
                    StartNewGame();
                    Utility.mCurrentScreen = Utility.GameScreen.MAIN;
                    // Clearing the current area and setting both coordinates to -1 means the next
                    // screen starts with no area or position recorded from this one.
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    Utility.mMainScreen.EnterScreen();
                    break;

                case "cancelbutton":
                    // Cancel does the same cleanup as Start but loads nothing, so the current
                    // scenario index is left as it was.
                    LeaveScreen();
                    Utility.mIntroScreen.EnterScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.INTRO;
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;

                case "choose":
                    this.mStatusBar.SetText(DEFT_MSG, Color.Black);
                    // A negative index means the click selected no row, so the current scenario
                    // and its description stay unchanged.
                    tIdx = this.mChooseScenarioBox.MouseClick(aCurrentX);
                    if (tIdx < 0)
                        break;
                    // else...
                    Utility.mScenarioList.CurIdxValue = tIdx;
                    tSc = Utility.mScenarioList.GetCurScenario();
                    LoadDescFromScen(tSc);
                    break;

                case "desc":
                    this.mStatusBar.SetText(DEFT_MSG, Color.Black);
                    // The returned index is not used here, and the selected scenario does not
                    // change.
                    this.mScenDescBox.MouseClick(aCurrentX);
                    break;
            }
            return;
        }
        //...HandleMouseClick

        public void StartNewGame()
        {
            // reset lists
            Utility.mAllList.CurIdx = 0;
            // Called from the Start case after Utility.LoadScenario; it sets the current index of
            // `Utility.mAllList` and of its first item's PlList to 0, and sets the turn phase to
            // START.
            Utility.mAllList.GetItem(0).PlList.CurIdx = 0;

            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;
        }
        //...StartNewGame

        //-------------------------------------------------------------------------
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            // background and title under...
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            SpriteFont tTitleFont = Utility.GetArialBoldFont(3);
            // Headings are drawn after the background layer and before the surfaces, so buttons
            // and boxes appear on top of them.
            aSpriteBatch.DrawString(tTitleFont, TITLE, this.mTitleLoc, Color.YellowGreen);
            aSpriteBatch.DrawString(tTitleFont, DESC, this.mDescLoc, Color.YellowGreen);

            // draw rest of pieces of this screen...
            base.DrawSurfaces(gameTime, aSpriteBatch);
            return;
        }
        //...Draw
    }
    //=====================================================================================
}
