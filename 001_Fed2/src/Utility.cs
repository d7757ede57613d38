/*
 * Holds the game-wide static state that screens and game logic share: the current screen and mouse
 * area, input states, textures, sounds, fonts, screen objects, the scenario database lists and the
 * menu bar. LoadScenario rebuilds the database lists from a ScenarioItem, and GetNextId relies on
 * the unit list it creates, so a scenario must be loaded first. The drawing helpers look textures
 * up by name in mTextureList and scale Color.White by a 0–100 opaqueness percentage. The font
 * helpers shift a requested size step by the detected screen size, clamp it to 0..7 and map it to
 * a named bold font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using MidaRo.BribeVan;
using MidaRo.ScLib;
using static Fed2.IdLibrary;
using NLog;

namespace Fed2
{
    public static class Utility
    {
        /// <summary>
        /// typeof(...).ToString() gives the namespace-qualified name, so this holds "Fed2.Utility".
        /// </summary>
        public static String CLASS_NAME = typeof(Utility).ToString();

        private static Logger logger = LogManager.GetCurrentClassLogger();

		// don't get tricky
		public const Player.SideColor FED_SIDECOLOR = Player.SideColor.WHITE;
		public const Player.SideColor HAL_SIDECOLOR = Player.SideColor.YELLOW;
		public const Player.SideColor KLG_SIDECOLOR = Player.SideColor.RED;

		public const int INVALID = -1;

        public enum GameScreen { INTRO, NEWGAME, MAIN, ABOUT, INSTRUC, VICTORY, MESSAGE, BATTLE};
        public enum GameArea { MENUBAR, VIEWPORT, STARTB,  CANCELB, LINKS, SELLIST, SELLIST2, SELLIST3, OTHER };
        public enum MousePressState { LEFT_DOWN, RIGHT_DOWN, NONE };

        /// <summary>
        /// A single instance shared by all callers, so every random draw comes from one sequence.
        /// </summary>
        public static Random random = new Random();

        // allow/cancel debugging mode
        public static bool mAllowDebugView = true;

        public static bool mDebugView = false;

        public static GameScreen mCurrentScreen;

        // active viewport area
        public static SurfaceItem mCurrentArea;
        
        // the item within mCurrentArea under the mouse, as GetMouseArea gives it
        public static int mCurrentX;
        public static int mCurrentY;

        public static Rectangle mViewArea;

        public static int mViewWidth = 800;   // just the view panel
        public static int mViewHeight = 800;

        /// <summary>
        /// GetNextId starts its search here and moves this value up past ids that already exist in
        /// mUnits; it never moves down.
        /// </summary>
        private static int mNextId = 200;

        //--------------------- Graphics -----------------
        public static TextureList mTextureList;

        // sprite sheets, spritesheetlist must have unique filenames in list for lookups
        public static List<SpriteSheetList> mSpriteSheets;

        //------------------- official one-color graphics --------------------

        public static Texture2D blackTx;

        public static Texture2D whiteTx;

        public static Texture2D redTx;

        public static Texture2D ltgrayTx;

        public static Texture2D yellowTx;

        public static Texture2D pinkTx;

        public static Texture2D greenTx;
        // -------------------------- Audio -------------------
        public static SoundEffect mTorp2Fire;

        public static SoundEffectInstance mTorpFireInstance;
        public static SoundEffect mZzzt;

        public static SoundEffect mClickSound;
        public static SoundEffect mErrorSound;

        public static SoundEffect mBomb;
        public static SoundEffect mBoom;

        public static SoundEffectInstance mBoomInstance;
        public static SoundEffect mKlgApproach;
        public static SoundEffect mKlgTacSound;

        public static SoundEffect mKlgVicSound;
        public static SoundEffect mTriumph;
        public static SoundEffect mFedFullVicSound;

        public static SoundEffect mFedTacVicSound;

        public static SoundEffect mShortAlert;

        public static SoundEffect mSadSound;
        public static SoundEffect mBridgeSound;
        public static SoundEffect mWarpSound;

        public static Song mMainMusic;
        public static Song mFedPhaser;

        // ------------------------ font stuff ----------------
        public static SpriteFontList mFontList;

        //--------------------- Input ------------------
        public static MouseState mouseStateCurrent;
        public static MouseState mouseStatePrevious;

        public static KeyboardState keyboardStateCurrent;
        public static KeyboardState keyboardStatePrevious;

        //------------------- the screens ----------------
        public static IntroScreen mIntroScreen;
        public static InstrucScreen mInstrucScreen;

        public static NewScenarioScreen mNewScenarioScreen;

        public static MainScreen mMainScreen;

        public static AboutScreen mAboutScreen;

        public static VictoryScreen mVictoryScreen;

        public static MessageScreen mMessageScreen;

          // --------------------- Database
        public static ScenarioList mScenarioList;
        public static AllianceList mAllList;
        public static PlanetList mPlanets;
        public static UnitList mUnits;
        public static ReinList mReinforcements;
        public static HelpList mHelpList;
        public static WorkingValues mWorkingValues;

        //------------------- menu bar -----------
        public static DropMenuBar mMenuBar;

        /// <summary>
        /// Order matters: every named item is switched off, then "endturn" is forced off and
        /// "debugview" follows the flag, and only then is each listed command switched on. A list
        /// containing "endturn" or "debugview" therefore enables it whatever came before, e.g. a
        /// list of {"endturn"} with aAllowDebugView false leaves endturn on and debugview off.
        /// </summary>
        public static void OnlyActiveCommands( List<String> aActiveList, Boolean aAllowDebugView )
        {
            mMenuBar.DeactivateNamedItems();
            mMenuBar.MakeCommandActive("endturn", false);
            mMenuBar.MakeCommandActive("debugview", aAllowDebugView);
            foreach (String option in aActiveList)
            {
                mMenuBar.MakeCommandActive(option, true); 
            }
        }

        // ----------------------- general drawing routines -------------

        public static void DrawStripSheet (SpriteBatch aSpriteBatch, SpriteSheetList aSsl, int aX, int aY, String aName, int aOpaqueness)
        {
            // The texture is keyed by the sheet's file name without folder or extension, which is
            // why sheet file names must be unique; a null FileName yields null here and nothing is
            // drawn.
            String basename = System.IO.Path.GetFileNameWithoutExtension(aSsl.FileName);
            if (basename == null)
                return;
            
            Texture2D theTx = mTextureList.GetTexture2D(basename);
            if (theTx == null)
                return;
            // A name not found in the sheet falls back to the first frame rather than skipping the
            // draw.
            int theIndex = aSsl.FindName(aName);
            if (theIndex < 0)
                theIndex = 0;

            SpriteSheetItem itm = aSsl.GetItem(theIndex);

            // The destination has the frame's own width and height, so the frame is drawn unscaled
            // at (aX, aY).
            Rectangle theRect = new Rectangle(aX, aY, itm.Rect.Width, itm.Rect.Height);
            // aOpaqueness is a percentage: 50 scales every channel of white by 0.5, giving a
            // half-transparent draw.
            Color opa = Color.White * (aOpaqueness / 100f);
            aSpriteBatch.Draw(theTx, theRect, itm.Rect, opa);
        }

        // "foo\bar\file.txt" -> "file"
        public static String StripFrontBack(String aInput)
        {
            char[] path_sep = { '\\', '/' };

            char[] dot_sep = { '.' };

            // Backslash and slash are separators, and everything after the first dot is
            // dropped, so "a\b.tar.gz" gives "b".
            String[] s1 = aInput.Split(path_sep);
            // Takes the last path segment; an input ending in a separator, such as "foo\", gives
            // an empty string here and so returns "".
            String s2 = s1[s1.Length - 1];
            String[] s3 = s2.Split(dot_sep);
            return s3[0];

        }
        /// <summary>
        /// Returns the left x that centres the text horizontally in the client area. Null or empty
        /// text counts as zero width, so the result is half the client width; e.g. client width 800
        /// and text 200 wide give 300. Text wider than the client gives a negative x.
        /// </summary>
        public static int CenterTextInClient(SpriteFont aFont, String aValue)
        {
            int x;
            if (aValue == null || aValue.Length < 1)
                x = 0;
            else
                x = (int)aFont.MeasureString(aValue).X;

            return (ScreenDimensions.mClientWidth - x) / 2;
        }

        /// <summary>
        /// Same centring as CenterTextInClient but for an image's pixel width; a null or zero-width
        /// texture counts as zero width.
        /// </summary>
        internal static int CenterImageInClient(Texture2D aValue)
        {
            int x;
            if (aValue == null || aValue.Width < 1)
                x = 0;
            else
                x = aValue.Width;

            return (ScreenDimensions.mClientWidth - x) / 2;
        }

        // -------------------------- routines that aren't within a class -------------
        // load up the database from the scenario

        public static Boolean LoadScenario(ScenarioItem aScenario)
        {
            // Rebuilds every database list from the scenario, replacing any previously loaded
            // ones, and returns true on every path that reaches the end.
            aScenario.Logit(LogLevel.Info, "", "LoadScenario:", LogDocDepth.MODERATE);
            mWorkingValues = new WorkingValues(aScenario.MiscVarsValue);
            mWorkingValues.Logit(LogLevel.Trace, "", "Util.LoadScenario:");

            mAllList = new AllianceList(aScenario.AllianceListValue);

            mPlanets = new PlanetList(aScenario.PlanetsValue);

            // Planets and units must both exist before AddSatellites links them, and strip names
            // are loaded only after that linking.
            mUnits = new UnitList(aScenario.UnitsValue);
            mPlanets.AddSatellites(mUnits);
            mUnits.LoadStripNames();

            mReinforcements = new ReinList(aScenario.ReinforcementsValue);

            logger.Info("\r\n");

            mUnits.Logit(LogLevel.Info, "    ", "Util.LoadScenario, after mUnitList completed:", LogDocDepth.MODERATE);

            logger.Info("LoadScenario: returning success");
            return true;
        }

        // convert from center of viewport to upper left of viewport
        public static void CenterToUpperLeft(int aCenterX, int aCenterY, int aWidth, int aHeight,
            out int aLeft, out int aTop)
        {
            // Integer division truncates: centre (400, 300) with size 800×600 gives (0, 0), and a
            // width of 801 also gives a left of 0.
            aLeft = aCenterX - aWidth / 2;
            aTop = aCenterY - aHeight / 2;
        }

        /// <summary>
        /// Scans upward from mNextId until mUnits reports the id as absent (FindId below zero). The
        /// value is not advanced after being returned, so two calls with no unit added in between
        /// return the same id. It needs LoadScenario to have set mUnits.
        /// </summary>
        public static int GetNextId()
        {
            while (mUnits.FindId(mNextId) >= 0)
            {
                mNextId++;
            }

            return mNextId;
        }

        public static SpriteFont GetConsolasBoldFont(int aSize)
        {
            // Small screens drop the size two steps, laptop screens one, large screens raise it
            // one, and any other size leaves it unchanged.
            ScreenDimensions.ScreenSize screenSize = ScreenDimensions.GetScreenSize();

            if (screenSize == ScreenDimensions.ScreenSize.SML)
                aSize -= 2;
            else if (screenSize == ScreenDimensions.ScreenSize.LAP)
                aSize--;
            else if (screenSize == ScreenDimensions.ScreenSize.LRG)
                aSize++;
 
            if (aSize < 0){aSize = 0;};
            // Clamping keeps the index inside the eight fonts: a request of 7 on a large screen
            // becomes 8 and is clamped back to 7 (72 point), while 1 on a small screen becomes -1
            // and is clamped to 0 (10 point).
            if (aSize > 7) {aSize = 7;};

            // Worked case: a request of 4 on a small screen becomes 2 and selects the 14-point
            // font.
            switch(aSize)
            {
                case 0: return mFontList.GetFont("Consolas10Bold");
                case 1: return mFontList.GetFont("Consolas12Bold");
                case 2: return mFontList.GetFont("Consolas14Bold");
                case 3: return mFontList.GetFont("Consolas18Bold");
                case 4: return mFontList.GetFont("Consolas24Bold");
                case 5: return mFontList.GetFont("Consolas36Bold");
                case 6: return mFontList.GetFont("Consolas48Bold");
                default: return mFontList.GetFont("Consolas72Bold");
            }
        }

        public static SpriteFont GetArialBoldFont(int aSize)
        {
            // Same screen-size shift and 0..7 clamp as GetConsolasBoldFont, mapped to the Arial
            // bold fonts of the same point sizes.
            ScreenDimensions.ScreenSize screenSize = ScreenDimensions.GetScreenSize();
            if (screenSize == ScreenDimensions.ScreenSize.SML)
                aSize -= 2;
            else if (screenSize == ScreenDimensions.ScreenSize.LAP)
                aSize--;
            else if (screenSize == ScreenDimensions.ScreenSize.LRG)
                aSize++;

            if (aSize < 0) { aSize = 0; };
            if (aSize > 7) { aSize = 7; };

            switch (aSize)
            {
                case 0: return mFontList.GetFont("Arial10Bold");
                case 1: return mFontList.GetFont("Arial12Bold");
                case 2: return mFontList.GetFont("Arial14Bold");
                case 3: return mFontList.GetFont("Arial18Bold");
                case 4: return mFontList.GetFont("Arial24Bold");
                case 5: return mFontList.GetFont("Arial36Bold");
                case 6: return mFontList.GetFont("Arial48Bold");
                default: return mFontList.GetFont("Arial72Bold");
            }


        }
        /// <summary>
        /// Fills two parallel lists where entry i of fromColorList is recoloured to entry i of
        /// toColorList. The three green shades map to red shades only when aToBaseColor equals
        /// Color.Red exactly; any other colour gets the yellow shades.
        /// </summary>
        public static void BuildShieldColorAdjustmentList(out List<Color> fromColorList, out List<Color> toColorList, Color aToBaseColor)
        {
            fromColorList = new List<Color>();
            fromColorList.Add(new Color(192, 255, 192));
            fromColorList.Add(new Color(128, 255, 128));
            fromColorList.Add(new Color(32, 128, 32));

            toColorList = new List<Color>();

            if (aToBaseColor == Color.Red)
            {
                toColorList.Add(new Color(255, 192, 192));
                toColorList.Add(new Color(255, 128, 128));
                toColorList.Add(new Color(128, 32, 32));
            }
            else
            {
                toColorList.Add(new Color(255, 255, 64));
                toColorList.Add(new Color(192, 192, 0));
                toColorList.Add(new Color(128, 128, 0));
            }
        }

        public static void DrawOpaqueTexture(SpriteBatch aSpriteBatch, Rectangle aScreenArea, String aImageName, int aCurOpaqueness)
        {
            // A name not found falls back to the texture named "error".
            Texture2D Tx1 = mTextureList.GetTexture2D(aImageName);

            if (Tx1 == null)
                Tx1 = mTextureList.GetTexture2D("error");

            Color normalOpaque;

            // Percentages of 100 or more draw at full opacity; lower values scale white, e.g. 25
            // gives a quarter-strength draw.
            if (aCurOpaqueness >= 100)
                normalOpaque = Color.White;
            else
                normalOpaque = Color.White * ((float)(aCurOpaqueness) / 100);

            // The texture is stretched to fill aScreenArea.
            aSpriteBatch.Draw(Tx1, aScreenArea, normalOpaque);
        }
    }
}
