/*
 * Runs the game's lifecycle. The constructor sizes the view area. LoadContent fills shared Utility
 * lists with textures (including scaled and recoloured copies made at start-up), sprite sheets,
 * sounds, fonts, screens, the menu bar and the help list. Each Update reads mouse and keyboard and
 * routes events to the menu bar or the current screen, then Draw renders that screen. Routing
 * rests on static state in Utility: mCurrentScreen picks the screen, and mCurrentArea, mCurrentX
 * and mCurrentY record what lies under the mouse. Load order matters, because derived textures
 * need their source images and the help list needs both fonts and textures.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

using NLog;

using MidaRo.BribeVan;
using MidaRo.ScLib;

namespace Fed2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Full type name of this class, used as a prefix in log messages.
        /// </summary>
        public static string CLASS_NAME = (typeof(Game1)).ToString();

        /// <summary>
        /// One logger for the whole class, named after the class through NLog's current-class
        /// lookup.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created in the constructor; gives access to the graphics device and is handed to the
        /// main screen's DrawDirectX.
        /// </summary>
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Created in LoadContent and reused by every Draw call; InitImages also uses it to build
        /// the solid colour textures.
        /// </summary>
        SpriteBatch spriteBatch;
        /// <summary>
        /// Untextured, vertex-coloured effect with a pixel-space projection, built in Initialize
        /// and used only by the main screen's primitive drawing.
        /// </summary>
        BasicEffect basicEffect;

        /// <summary>
        /// Any exception here is logged and Exit is requested, so a display setup failure ends the
        /// game instead of crashing the constructor.
        /// </summary>
        public Game1()
        {
            try
            {
                graphics = new GraphicsDeviceManager(this);
                Content.RootDirectory = "Content";

                // ScreenDimensions must be initialised first, because the view size below is
                // derived from its client width and height.
                ScreenDimensions.InitDisplay(graphics);
                // The view is 20 pixels narrower and 50 shorter than the client area. For a
                // 1600x900 client it is 1580x850 at (10,40), leaving 10 pixels left and right, 40
                // on top for the menu bar and 10 below.
                Utility.mViewWidth = ScreenDimensions.mClientWidth - 20;
                Utility.mViewHeight = ScreenDimensions.mClientHeight - 50;
                Utility.mViewArea = new Rectangle(10, 40, Utility.mViewWidth, Utility.mViewHeight);
                logger.Info("Game1:2: view (" + Utility.mViewWidth + "," + Utility.mViewHeight + "), GameWindow= " + Window.ClientBounds);

            }
            catch (Exception ex)
            {
                logger.Error("Game1: Got exception '" + ex + "'");
                // Exit only asks the game loop to stop, so construction still returns normally
                // after the failure is logged.
                Exit();
            }
        }

        /// <summary>
        /// Applies a back-buffer size and mode and reports whether it was accepted. A windowed size
        /// is accepted when it fits within the desktop's current display mode. A full-screen size
        /// must exactly match a supported display mode. When neither holds, it returns false and
        /// leaves the device settings untouched.
        /// </summary>
        private bool InitGraphicsMode(int iWidth, int iHeight, bool bFullScreen)
        {
            if (!bFullScreen)
            {
                // Both sides must fit. On a 1920x1080 desktop, 1280x720 passes, while 2560x1440
                // fails and falls through to return false.
                if ((iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                    && (iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height))
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bFullScreen;
                    graphics.ApplyChanges();
                    return (true);
                }
            }
            else
            {
                // Only an exact width and height match counts. Requesting 1366x768 when only
                // 1360x768 is supported finds no mode and returns false.
                foreach (DisplayMode displayMode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if ((displayMode.Width == iWidth) && (displayMode.Height == iHeight))
                    {
                        graphics.PreferredBackBufferWidth = iWidth;
                        graphics.PreferredBackBufferHeight = iHeight;
                        graphics.IsFullScreen = bFullScreen;
                        graphics.ApplyChanges();
                        return (true);
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Sets up input baselines and the effect for primitive drawing, then lets the base
            // class run. The base call triggers LoadContent, so all content exists before the
            // window is moved.
            logger.Info("Game1.Initialize: start");
            IsMouseVisible = true;

            // Previous and current start equal, so the first GetInput compares a real state with a
            // real state rather than with a default one.
            Utility.mouseStateCurrent = Mouse.GetState();
            Utility.mouseStatePrevious = Utility.mouseStateCurrent;
            // Same baseline for the keyboard, so no key held at start-up is mistaken for a fresh
            // press on the first frame.
            Utility.keyboardStateCurrent = Keyboard.GetState();
            Utility.keyboardStatePrevious = Utility.keyboardStateCurrent;

            // For very basic drawing to the display
            basicEffect = new BasicEffect(graphics.GraphicsDevice);
            basicEffect.VertexColorEnabled = true;
            // Maps x from 0 to the viewport width and y from 0 at the top to the viewport height
            // at the bottom. Vertices can then be given in screen pixels with y growing downward,
            // as SpriteBatch does. The viewport size is read once here.
            basicEffect.Projection = Matrix.CreateOrthographicOffCenter
               (0, graphics.GraphicsDevice.Viewport.Width,     // left, right
                graphics.GraphicsDevice.Viewport.Height, 0,    // bottom, top
                0, 1);                                         // near, far plane
            basicEffect.TextureEnabled = false;
            // Runs component initialisation and LoadContent.
            base.Initialize();
            logger.Info("Initialize:2: GameWindow= " + Window.ClientBounds);

            // This runs after base.Initialize so the window exists. It moves the game window to
            // screen position (4,3), and the second log line shows the resulting bounds.
            Window.Position = new Point(4, 3);

            logger.Info("Initialize:3: (After) GameWindow= " + Window.ClientBounds);
        }

        /// <summary>
        /// Builds a fresh help list from XML/help.xml, resolving fonts and textures through the
        /// shared lists. It must run after InitFonts and InitImages. It returns false when the file
        /// cannot be read, and LoadContent then exits the game.
        /// </summary>
        private bool ReadListsFromXml()
        {
            Utility.mHelpList = new HelpList();
            logger.Info("ReadListsFromXml: mFontList cnt=" + Utility.mFontList.GetCount());
            bool ok;
            ok = Utility.mHelpList.ReadFile("XML/help.xml", Utility.mFontList, Utility.mTextureList);
            if (!ok)
            {
                logger.Error("ReadListsFromXml: Read help.xml failed, returning false");
                return (false);
            }
            // The full help list is dumped only at trace level.
            Utility.mHelpList.Logit("", "ReadListsFromXml: Read HelpList:", LogLevel.Trace);

            logger.Info("ReadListsFromXml: returning success");
            return (true);
        }

        /// <summary>
        /// Builds the top menu bar, as wide as the client area. Each item's second argument is the
        /// command string that HandleMenuBarClick switches on, so the two must stay in step. Items
        /// with an empty command act as menu headings. Messages, the dash separator and End Turn
        /// are created with false as the third argument, and Debug View takes that flag from
        /// mAllowDebugView.
        /// </summary>
        public void LoadMenuBar()
        {
            SpriteFont menuFont = Utility.GetConsolasBoldFont(1);
            Color barColor = Color.Black;
            // Uses blackTx and whiteTx, so InitImages must have run before this method.
            Utility.mMenuBar = new DropMenuBar(Utility.blackTx, Utility.whiteTx, menuFont, barColor, ScreenDimensions.mClientWidth);


            DropMenuItem miFile = new DropMenuItem("File", "", true);
            DropMenuList dmiFile = new DropMenuList(miFile);

            dmiFile.AddItem(new DropMenuItem("New Scenario", "newscen", true));

            dmiFile.AddItem(new DropMenuItem("Exit", "exit", true));

            Utility.mMenuBar.AddItem(dmiFile);

            DropMenuItem miCommand = new DropMenuItem("Command", "", true);
            DropMenuList dmiCommand = new DropMenuList(miCommand);

            dmiCommand.AddItem(new DropMenuItem("Messages", "messages", false));


            // The third argument comes from a Utility setting rather than being fixed.
            dmiCommand.AddItem(new DropMenuItem("Debug View", "debugview", Utility.mAllowDebugView));

            Utility.mMenuBar.AddItem(dmiCommand);

            DropMenuItem miHelp = new DropMenuItem("Help", "", true);
            DropMenuList dmiHelp = new DropMenuList(miHelp);
            dmiHelp.AddItem(new DropMenuItem("About", "about", true));
            dmiHelp.AddItem(new DropMenuItem("Instructions", "instruc", true));
            Utility.mMenuBar.AddItem(dmiHelp);

            // A top-level list with no child items, added between Help and End Turn.
            DropMenuItem miDash = new DropMenuItem("---", "", false);
            DropMenuList dmiDash = new DropMenuList(miDash);
            Utility.mMenuBar.AddItem(dmiDash);

            // A top-level entry with no child items; it is placed directly on the bar.
            DropMenuItem miEndTurn = new DropMenuItem("End Turn", "endturn", false);
            DropMenuList dmiEndTurn = new DropMenuList(miEndTurn);
            Utility.mMenuBar.AddItem(dmiEndTurn);

            // Called once every list has been added to the bar.
            Utility.mMenuBar.Propagate();

            logger.Info("");
            Utility.mMenuBar.Logit("", "LoadMenuBar: After load:", LogLevel.Debug);
        }


        /// <summary>
        /// Loads everything in a fixed order. Images come first because the colour textures need
        /// the sprite batch and later steps need the texture list. Screens are constructed next,
        /// then the start state is set. The menu bar needs the colour textures. The help XML is
        /// read last because it needs both fonts and textures.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            logger.Info("Game1.LoadContent: start");
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Besides loading files, this builds every scaled and recoloured texture the screens
            // look up by name.
            InitImages(spriteBatch);

            InitSpriteSheets();
            InitSounds();
            InitFonts();

            Utility.mScenarioList = new ScenarioList();

            Utility.mIntroScreen = new IntroScreen();
            Utility.mInstrucScreen = new InstrucScreen();
            Utility.mNewScenarioScreen = new NewScenarioScreen();

            Utility.mMainScreen = new MainScreen();
            Utility.mAboutScreen = new AboutScreen();
            Utility.mMessageScreen = new MessageScreen();
            Utility.mVictoryScreen = new VictoryScreen();

            // The game starts on the intro screen with nothing under the mouse. A null area with
            // -1 coordinates means the first real position found by GetMouseArea differs from the
            // stored one and triggers HandleMouseMove.
            Utility.mCurrentScreen = Utility.GameScreen.INTRO;
            Utility.mCurrentArea = null;
            Utility.mCurrentX = -1;
            Utility.mCurrentY = -1;
            LoadMenuBar();

            // A failed definition file stops the game; Exit is requested and loading ends here.
            bool ok = ReadListsFromXml();
            if (!ok)
            {
                logger.Error("Game1.LoadContent: failed to read in at least 1 definition file");
                Exit();
                return;
            }
        }

        /// <summary>
        /// Loads each sprite font by content name, with face, size and bold flag, into a new shared
        /// font list. The fallback font starts as null, so the first item has none. The first item
        /// whose font actually loads becomes the fallback passed to every later item. Consolas10 is
        /// tried first, so it becomes the fallback whenever it loads.
        /// </summary>
        private void InitFonts()
        {
            SpriteFontItem newItem;
            SpriteFont defaultSpriteFont = null;

            logger.Info("InitFonts:1:");
            Utility.mFontList = new SpriteFontList();

            newItem = new SpriteFontItem(Content, "Consolas10", "Consolas", 10, false, defaultSpriteFont);
            // After a successful load, this keeps the first loaded font as the fallback. If
            // Consolas10 fails, the next font that loads takes its place.
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);
            newItem = new SpriteFontItem(Content, "Consolas10Bold", "Consolas", 10, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Consolas12Bold", "Consolas", 12, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Consolas14Bold", "Consolas", 14, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Consolas18Bold", "Consolas", 18, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Consolas22Bold", "Consolas", 22, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Consolas24Bold", "Consolas", 24, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Consolas36Bold", "Consolas", 36, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Consolas48Bold", "Consolas", 48, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Consolas72Bold", "Consolas", 72, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            // The Arial faces follow the Consolas ones. Their order only affects which font
            // becomes the fallback, and that is decided by the first success.
            newItem = new SpriteFontItem(Content, "Arial10", "Arial", 10, false, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial12", "Arial", 12, false, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial10Bold", "Arial", 10, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial12Bold", "Arial", 12, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial14Bold", "Arial", 14, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial16Bold", "Arial", 16, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial18Bold", "Arial", 18, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial24Bold", "Arial", 24, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial36Bold", "Arial", 36, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            // A non-bold Arial 36 is loaded in addition to the bold one above; the two are
            // separate entries under different content names.
            newItem = new SpriteFontItem(Content, "Arial36", "Arial", 36, false, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial48Bold", "Arial", 48, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            newItem = new SpriteFontItem(Content, "Arial72Bold", "Arial", 72, true, defaultSpriteFont);
            if (defaultSpriteFont == null && (newItem.SpriteFontValue != null))
            {
                defaultSpriteFont = newItem.SpriteFontValue;
            }
            Utility.mFontList.AddItem(newItem);

            // Dumps the whole font list at debug level once loading is complete.
            Utility.mFontList.Logit("", CLASS_NAME + ".InitFonts:", LogLevel.Debug);
        }

        /// <summary>
        /// Fills the shared texture list. It first loads "error", then every compiled texture in
        /// Content/Textures, then creates solid colour textures. It then derives scaled planet
        /// images, recoloured shields and scaled ship images, and finally sorts the list. The first
        /// texture that loads becomes the fallback handed to every later item.
        /// </summary>
        private void InitImages(SpriteBatch aSpriteBatch)
        {
            Texture2D defaultTexture2D = null;
            logger.Info("InitImages:1:");

            Utility.mTextureList = new TextureList();
            // Loaded before the directory scan, so when it loads successfully it becomes the
            // fallback texture for all later items.
            AddTexture(Utility.mTextureList, "error", ref defaultTexture2D);


            // Scans the output folder for .xnb files. Each file's name, passed through
            // StripFrontBack, is used as the content name under Textures.
            foreach (string fileName in Directory.GetFiles("./Content/Textures", "*.xnb"))
            {
                string baseName = Utility.StripFrontBack(fileName);

                logger.Debug("InitImages: AddImages(" + baseName + ")");
                AddTexture(Utility.mTextureList, baseName, ref defaultTexture2D);
            }
            logger.Info(CLASS_NAME + ".InitImages: mTextureList has " + Utility.mTextureList.GetCount() + " images");

            // Each solid texture is 1920x1600 and filled with one colour, made with the sprite
            // batch passed in.
            Utility.blackTx = MyGraphics.ColorToTexture(aSpriteBatch, Color.Black, 1920, 1600);
            Utility.whiteTx = MyGraphics.ColorToTexture(aSpriteBatch, Color.White, 1920, 1600);
            Utility.redTx = MyGraphics.ColorToTexture(aSpriteBatch, Color.Red, 1920, 1600);
            // Light grey, yellow and pink use explicit RGB values rather than the framework's
            // named colours.
            Utility.ltgrayTx = MyGraphics.ColorToTexture(aSpriteBatch, new Color(195, 195, 195), 1920, 1600);


            Utility.yellowTx = MyGraphics.ColorToTexture(aSpriteBatch, new Color(255, 242, 0), 1920, 1600);

            Utility.pinkTx = MyGraphics.ColorToTexture(aSpriteBatch, new Color(255, 174, 201), 1920, 1600);
            Utility.greenTx = MyGraphics.ColorToTexture(aSpriteBatch, Color.Green, 1920, 1600);

            // Planet images are scaled from loaded textures, so they need the directory scan
            // above.
            AddPlanetImages(defaultTexture2D);
            // Must precede AddShipImages. Names such as "fedssy" and "fedssr" scaled there are
            // created here from the green "fedssg".
            AddShieldColors(defaultTexture2D);
            AddShipImages(defaultTexture2D);

            // Sorting happens after all derived textures are added, so the sort and the log that
            // follows cover the full set.
            Utility.mTextureList.SortAscend();
            Utility.mTextureList.Logit("", "InitImages (Textures after sort):", LogLevel.Info);

        }

        /// <summary>
        /// Makes a yellow and a red copy of each listed green shield texture. The Fed, Klg and Hal
        /// sets each list their own sizes, and only Klg includes the "p" variant.
        /// </summary>
        private void AddShieldColors(Texture2D defaultTx)
        {
            AddShieldColorImage("fedssg", defaultTx);
            AddShieldColorImage("fedmsg", defaultTx);
            AddShieldColorImage("fedlsg", defaultTx);
            AddShieldColorImage("fedbsg", defaultTx);
            AddShieldColorImage("fedtsg", defaultTx);
            AddShieldColorImage("klgssg", defaultTx);
            AddShieldColorImage("klgmsg", defaultTx);
            AddShieldColorImage("klglsg", defaultTx);
            AddShieldColorImage("klgbsg", defaultTx);
            AddShieldColorImage("klgpsg", defaultTx);
            AddShieldColorImage("klgtsg", defaultTx);
            AddShieldColorImage("halssg", defaultTx);
            AddShieldColorImage("halmsg", defaultTx);
            AddShieldColorImage("haltsg", defaultTx);


        }

        /// <summary>
        /// Derives two recoloured shields from one green shield. A missing source is logged and
        /// both copies are skipped.
        /// </summary>
        private void AddShieldColorImage(string aGreenShield, Texture2D defaultTx)
        {
            Texture2D shieldTx = Utility.mTextureList.GetTexture2D(aGreenShield);

            if (shieldTx == null)
            {
                logger.Error("AddShieldColorImage: aGreenShield '" + aGreenShield + "' doesn't exist");
                return;
            }

            // Swaps the final character for the colour letter, so "fedssg" becomes "fedssy" here
            // and "fedssr" below.
            string newName = aGreenShield.Substring(0, aGreenShield.Length - 1) + "y";
            AdjustColorAddTexture(shieldTx, newName, Color.Yellow, defaultTx);

            newName = aGreenShield.Substring(0, aGreenShield.Length - 1) + "r";
            AdjustColorAddTexture(shieldTx, newName, Color.Red, defaultTx);
        }

        /// <summary>
        /// Adds scaled "near" and "mid" copies of each ship image under the base name plus suffix,
        /// so "fedssy" yields "fedssynear" and "fedssymid". The dock images dockb and dockt get
        /// only a near copy, because their mid name is null.
        /// </summary>
        private void AddShipImages(Texture2D defaultTx)
        {
            int nearDim, midDim;
            SetShipDim(out nearDim, out midDim);


            AddShipImage("dockb", "near", nearDim, null, midDim, defaultTx);


            AddShipImage("dockt", "near", nearDim, null, midDim, defaultTx);

            AddShipImage("exp1", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("exp2", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("exp3", "near", nearDim, "mid", midDim, defaultTx);

            //Hal
            AddShipImage("hals", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halsy", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halssg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halssr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halssy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("halm", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halmr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halmy", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halmsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halmsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halmsy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("halt", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("haltr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("halty", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("haltsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("haltsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("haltsy", "near", nearDim, "mid", midDim, defaultTx);
            //Fed

            AddShipImage("feds", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedsy", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedssg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedssr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedssy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("fedm", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedmr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedmy", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedmsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedmsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedmsy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("fedl", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedlr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedly", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedlsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedlsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedlsy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("fedt", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedtr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedty", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedtsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedtsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedtsy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("fedb", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedbr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedby", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedbsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedbsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("fedbsy", "near", nearDim, "mid", midDim, defaultTx);

            //Klg
            AddShipImage("klgs", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgsy", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgssg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgssr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgssy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("klgm", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgmr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgmy", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgmsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgmsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgmsy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("klgl", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klglr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgly", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klglsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klglsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klglsy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("klgb", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgbr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgby", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgbsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgbsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgbsy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("klgp", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgpr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgpy", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgpsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgpsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgpsy", "near", nearDim, "mid", midDim, defaultTx);

            AddShipImage("klgt", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgtr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgty", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgtsg", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgtsr", "near", nearDim, "mid", midDim, defaultTx);
            AddShipImage("klgtsy", "near", nearDim, "mid", midDim, defaultTx);

        }

        /// <summary>
        /// Gives square side lengths for ships as the square root of a share of the client area.
        /// Near uses 2% and mid uses 1%. For 1600x900 (1,440,000 pixels), near is sqrt(28,800),
        /// truncated to 169, and mid is sqrt(14,400) = 120.
        /// </summary>
        private void SetShipDim(out int nearDim, out int midDim)
        {
            int areaAvail = (ScreenDimensions.mClientWidth * ScreenDimensions.mClientHeight);
            int nearArea = (int)(0.02 * areaAvail);
            nearDim = (int)Math.Sqrt(nearArea);
            int midArea = (int)(0.01 * areaAvail);
            midDim = (int)Math.Sqrt(midArea);
        }

        /// <summary>
        /// Looks up the source texture by name and adds a square copy for each non-null suffix. A
        /// missing source reaches CreateScaledTexture as null, which returns null, and that null
        /// texture is still added together with defaultTx.
        /// </summary>
        private void AddShipImage(string origImageName, string aNear, int aNearDim, string aMid, int aMidDim, Texture2D defaultTx)
        {
            Texture2D scaledTx;
            Texture2D origTx = Utility.mTextureList.GetTexture2D(origImageName);
            if (aNear != null)
            {
                scaledTx = CreateScaledTexture(base.GraphicsDevice, origTx, aNearDim, aNearDim);
                Utility.mTextureList.AddItem(new TextureItem(scaledTx, origImageName + aNear, defaultTx));
            }

            if (aMid != null)
            {
                scaledTx = CreateScaledTexture(base.GraphicsDevice, origTx, aMidDim, aMidDim);
                Utility.mTextureList.AddItem(new TextureItem(scaledTx, origImageName + aMid, defaultTx));
            }

        }

        /// <summary>
        /// Adds a "presentfar" image at half the far size, then near, mid and far copies of each
        /// planet type. "reduce" gets no far copy because its far suffix is null.
        /// </summary>
        private void AddPlanetImages(Texture2D defaultTx)
        {
            int nearDim, midDim, farDim;
            SetPlanetDim(out nearDim, out midDim, out farDim);

            Texture2D scaledTx;
            Texture2D present_tx = Utility.mTextureList.GetTexture2D("present");
            // Half of the far side; for a 1600x900 client, far is 65, so presentfar is 32 pixels
            // square.
            scaledTx = CreateScaledTexture(base.GraphicsDevice, present_tx, farDim / 2, farDim / 2);
            Utility.mTextureList.AddItem(new TextureItem(scaledTx, "presentfar", defaultTx));


            AddPlanetImage("moon", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("terran", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("lava", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("desert", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("ocean", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("steppe", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("toxic", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("uranus", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("radiated", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("gaia", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("fplsym", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("kplsym", "near", nearDim, "mid", midDim, "far", farDim, defaultTx);
            AddPlanetImage("reduce", "near", nearDim, "mid", midDim, null, farDim, defaultTx);
        }

        /// <summary>
        /// Square sides for planets as the root of a share of the client area: 4% near, 2% mid and
        /// 0.3% far. For 1600x900 these give 240 (sqrt 57,600), 169 (sqrt 28,800, truncated) and 65
        /// (sqrt of about 4,320, truncated).
        /// </summary>
        private void SetPlanetDim(out int nearDim, out int midDim, out int farDim)
        {
            int areaAvail = (ScreenDimensions.mClientWidth * ScreenDimensions.mClientHeight);
            int nearArea = (int)(0.04 * areaAvail);
            nearDim = (int)Math.Sqrt(nearArea);
            int midArea = (int)(0.02 * areaAvail);
            midDim = (int)Math.Sqrt(midArea);
            int farArea = (int)(0.003 * areaAvail);
            farDim = (int)Math.Sqrt(farArea);

        }

        /// <summary>
        /// Near and mid copies are always made. The far copy is made only when aFar is not null.
        /// </summary>
        private void AddPlanetImage(string origImageName, string aNear, int aNearDim, string aMid, int aMidDim,
                 string aFar, int aFarDim, Texture2D defaultTx)
        {
            Texture2D scaledTx;
            Texture2D origTx = Utility.mTextureList.GetTexture2D(origImageName);
            scaledTx = CreateScaledTexture(base.GraphicsDevice, origTx, aNearDim, aNearDim);
            Utility.mTextureList.AddItem(new TextureItem(scaledTx, origImageName + aNear, defaultTx));
            scaledTx = CreateScaledTexture(base.GraphicsDevice, origTx, aMidDim, aMidDim);
            Utility.mTextureList.AddItem(new TextureItem(scaledTx, origImageName + aMid, defaultTx));
            if (aFar != null)
            {
                scaledTx = CreateScaledTexture(base.GraphicsDevice, origTx, aFarDim, aFarDim);
                Utility.mTextureList.AddItem(new TextureItem(scaledTx, origImageName + aFar, defaultTx));
            }
        }

        /// <summary>
        /// Resizes a texture by encoding it as a PNG of the requested size into a memory stream,
        /// then creating a new texture from that stream. Any exception, including a null source, is
        /// logged and null is returned. The null-conditional name keeps the log line itself from
        /// failing.
        /// </summary>
        public Texture2D CreateScaledTexture(GraphicsDevice graphicsDevice, Texture2D aTexture,
                                    int aNewWidth, int aNewHeight)
        {
            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    aTexture.SaveAsPng(memory, aNewWidth, aNewHeight);
                    return Texture2D.FromStream(graphicsDevice, memory);
                }
            }
            catch (Exception ex)
            {
                logger.Error("CreateScaledTexture: Failed to convert '" + aTexture?.Name + "', ex: " + ex);
                return (null);
            }
        }


        /// <summary>
        /// Names the normal, damaged and critical forms of a ship image through
        /// UnitItem.StripNameByState. It then recolours the normal texture yellow for the damaged
        /// name and red for the critical one.
        /// </summary>
        private void AddRYImages(string aBaseName, UnitItem.ShipSize shipSize, Texture2D defaultTx)
        {
            string normName = UnitItem.StripNameByState(aBaseName, shipSize, UnitItem.GeneralState.NORMAL);
            Texture2D baseTx = Utility.mTextureList.GetTexture2D(normName);

            // naming conventions:
            // Name + (near/mid/far) + (g/y/r)
            // So need to strip according to size
            string damagedName = UnitItem.StripNameByState(aBaseName, shipSize, UnitItem.GeneralState.DAMAGED);
            AdjustColorAddTexture(baseTx, damagedName, Color.Yellow, defaultTx);

            string criticalName = UnitItem.StripNameByState(aBaseName, shipSize, UnitItem.GeneralState.CRITICAL);
            AdjustColorAddTexture(baseTx, criticalName, Color.Red, defaultTx);
        }

        /// <summary>
        /// Builds matching from/to colour lists for the target base colour, copies the whole
        /// texture with those colours replaced, and adds the copy under the new name. The source
        /// must not be null, because its width and height are read first; AddShieldColorImage
        /// checks this before calling.
        /// </summary>
        public void AdjustColorAddTexture(Texture2D aShieldTx, string aNewName, Color aToBaseColor, Texture2D defaultTx)
        {
            Rectangle rect = new Rectangle(0, 0, aShieldTx.Width, aShieldTx.Height);
            List<Color> fromColors;
            List<Color> toColors;
            Utility.BuildShieldColorAdjustmentList(out fromColors, out toColors, aToBaseColor);

            Texture2D outTx = MyGraphics.CopyTexture2D(aShieldTx, rect, fromColors, toColors);
            Utility.mTextureList.AddItem(new TextureItem(outTx, aNewName, defaultTx));
        }

        /// <summary>
        /// Replaces the shared sprite sheet list with sheets loaded from the XML folder and logs
        /// them.
        /// </summary>
        private void InitSpriteSheets()
        {
            Utility.mSpriteSheets = new List<SpriteSheetList>();
            SpriteSheetList.LoadFromDirectory("XML", Utility.mSpriteSheets);
            SpriteSheetList.LogSslList(Utility.mSpriteSheets, "InitSpriteSheets:", LogLevel.Info);
            logger.Info("");
        }

        /// <summary>
        /// Loads one texture from Content/Textures with the current fallback. The fallback is
        /// passed by reference, so the first texture that loads becomes the fallback for the rest
        /// of InitImages and for the derived textures.
        /// </summary>
        private void AddTexture(TextureList aList, string aContentName, ref Texture2D defaultTx)
        {
            // pass null means texture failure returns error_tx
            TextureItem newTextureItem = new TextureItem(Content, "Textures", aContentName, defaultTx);
            if (defaultTx == null && (newTextureItem.TextureValue != null))
            {
                defaultTx = newTextureItem.TextureValue;
            }
            aList.AddItem(newTextureItem);
        }


        /// <summary>
        /// Loads every sound effect and song into Utility. The torpedo and boom sounds get reusable
        /// instances at volumes 0.8 and 1.0. The main music starts playing through MediaPlayer
        /// during loading, before the first frame is drawn.
        /// </summary>
        private void InitSounds()
        {
            logger.Info("InitSounds:1:");
            Utility.mTorp2Fire = Content.Load<SoundEffect>("Sounds/torp2");
            Utility.mTorpFireInstance = Utility.mTorp2Fire.CreateInstance();
            Utility.mTorpFireInstance.Volume = 0.8F;

            Utility.mBomb = Content.Load<SoundEffect>("Sounds/airfire");

            Utility.mBoom = Content.Load<SoundEffect>("Sounds/boom");
            Utility.mBoomInstance = Utility.mBoom.CreateInstance();
            Utility.mBoomInstance.Volume = 1.0F;

            Utility.mKlgApproach = Content.Load<SoundEffect>("Sounds/klgapproach");
            Utility.mKlgTacSound = Content.Load<SoundEffect>("Sounds/klgtac");
            Utility.mKlgVicSound = Content.Load<SoundEffect>("Sounds/klgvic");


            Utility.mTriumph = Content.Load<SoundEffect>("Sounds/triumph");
            Utility.mFedFullVicSound = Content.Load<SoundEffect>("Sounds/fedfullvic");
            Utility.mFedTacVicSound = Content.Load<SoundEffect>("Sounds/fedshortvic");

            Utility.mShortAlert = Content.Load<SoundEffect>("Sounds/alert1");
            Utility.mSadSound = Content.Load<SoundEffect>("Sounds/sad");

            Utility.mBridgeSound = Content.Load<SoundEffect>("Sounds/bridge");
            Utility.mWarpSound = Content.Load<SoundEffect>("Sounds/warp");
            Utility.mClickSound = Content.Load<SoundEffect>("Sounds/typekey");
            Utility.mErrorSound = Content.Load<SoundEffect>("Sounds/beeprobo");
            Utility.mZzzt = Content.Load<SoundEffect>("Sounds/zzzt");

            Utility.mMainMusic = Content.Load<Song>("Sounds/Prepare2attack");
            MediaPlayer.Play(Utility.mMainMusic);

            // Loaded as a Song rather than a SoundEffect, so it plays through MediaPlayer. Playing
            // it replaces whatever song is currently playing there.
            Utility.mFedPhaser = Content.Load<Song>("Sounds/tos_ship_phaser_1");

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }



        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
                            || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            // Mouse input is handled before keyboard input. Screen updates run only after both, so
            // they see this frame's input. Exit above only requests shutdown, so the rest of the
            // frame still runs.
            GetInput();
            GetKeyboardInput();

            PerformUpdates(gameTime);

            base.Update(gameTime);
        }


        /// <summary>
        /// Shifts the keyboard states each frame. HandlePressedKeys needs the previous state to
        /// tell a new press from a held key.
        /// </summary>
        public void GetKeyboardInput()
        {
            Utility.keyboardStatePrevious = Utility.keyboardStateCurrent;
            Utility.keyboardStateCurrent = Keyboard.GetState();

            HandlePressedKeys();
        }

        /// <summary>
        /// Shifts the mouse states, then does nothing more unless ScUtility reports a change. It
        /// finds what now lies under the mouse and sends a move when the area or coordinates
        /// differ. The move is handled before any click, so click handlers read the updated
        /// mCurrentArea and coordinates.
        /// </summary>
        public void GetInput()
        {
            Utility.mouseStatePrevious = Utility.mouseStateCurrent;
            Utility.mouseStateCurrent = Mouse.GetState();

            if (!ScUtility.MouseStateChanged(Utility.mouseStateCurrent, Utility.mouseStatePrevious))
            {
                return;
            }

            SurfaceItem newArea;
            int newX, newY;

            GetMouseArea(out newArea, out newX, out newY);
            if ((Utility.mCurrentArea != newArea) || Utility.mCurrentX != newX || Utility.mCurrentY != newY)
            {
                HandleMouseMove(newArea, newX, newY);
            }

            if (ScUtility.MouseWasClicked(Utility.mouseStateCurrent, Utility.mouseStatePrevious))
            {
                HandleMouseClick();
            }
        }



        /// <summary>
        /// Reports each key only on the frame it goes down. A key held for three frames is in the
        /// current state each time but in the previous state on the second and third, so
        /// HandlePressedKey sees it once.
        /// </summary>
        private void HandlePressedKeys()
        {
            int i;
            Keys[] pressed_Keys = Utility.keyboardStateCurrent.GetPressedKeys(); // all currently pressed keys
            if (pressed_Keys == null)
            {
                logger.Error("HandlePressedKeys: Got null pressed_Key, returning");
                return;
            }
            for (i = 0; i < pressed_Keys.Length; i++)
            {
                // we will use this so no repeat
                Keys keyItem = pressed_Keys[i];
                // IF it is NOT previously pressed.
                if (!Utility.keyboardStatePrevious.IsKeyDown(keyItem))
                {
                    logger.Debug("HandlePressedKeys: Got keyItem=" + keyItem);
                    HandlePressedKey(keyItem);
                } // IF
            }
        }

        public void HandlePressedKey(Keys aKey)
        {
            switch (Utility.mCurrentScreen)
            {
                case Utility.GameScreen.INTRO:
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// The menu bar is checked first. If it reports an x other than -1, the bar is the area and
        /// the screen is not consulted. Otherwise the current screen's hit test decides. For an
        /// unhandled screen the area is null, and the coordinates keep the values the menu bar
        /// returned.
        /// </summary>
        public void GetMouseArea(out SurfaceItem newArea, out int newX, out int newY)
        {

            // see if we clicked on menu bar first
            Utility.mMenuBar.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
            if (newX != -1)
            {
                newArea = Utility.mMenuBar;
                return;
            }


            switch (Utility.mCurrentScreen)
            {
                case Utility.GameScreen.INTRO:
                    newArea = Utility.mIntroScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;

                case Utility.GameScreen.INSTRUC:
                    newArea = Utility.mInstrucScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;

                case Utility.GameScreen.MAIN:
                    newArea = Utility.mMainScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;


                case Utility.GameScreen.NEWGAME:
                    newArea = Utility.mNewScenarioScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;

                case Utility.GameScreen.MESSAGE:
                    newArea = Utility.mMessageScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;

                case Utility.GameScreen.ABOUT:
                    newArea = Utility.mAboutScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;

                case Utility.GameScreen.VICTORY:
                    newArea = Utility.mVictoryScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;

                default:
                    newArea = null;
                    break;
            }
        }

        /// <summary>
        /// Works in two phases. The old area is told to clear its state at the old coordinates.
        /// Then the new area and coordinates are stored, and the new area is told about the mouse
        /// location. The clearing must happen before the stored values are overwritten, because
        /// ClearExisting receives the old ones.
        /// </summary>
        public void HandleMouseMove(SurfaceItem aNewArea, int aNewX, int aNewY)
        {
            string newAreaStr = "(null)";
            if (aNewArea != null)
            {
                newAreaStr = aNewArea.GetDerivedType();
            }
            logger.Trace("HandleMouseMove: aNewArea=" + newAreaStr + ", aNewX=" + aNewX);

            // The menu bar is recognised by its derived type name and handled directly. Any other
            // area, including null, goes to the current screen.
            if ((Utility.mCurrentArea != null) && (Utility.mCurrentArea.GetDerivedType() == "DropMenuBar"))
            {
                DropMenuBar menuBar = (DropMenuBar)Utility.mCurrentArea;
                menuBar.ClearExisting(Utility.mCurrentX, Utility.mCurrentY);
            }
            else switch (Utility.mCurrentScreen)
                {
                    case Utility.GameScreen.INTRO:
                        Utility.mIntroScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.INSTRUC:
                        Utility.mInstrucScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.ABOUT:
                        Utility.mAboutScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.MAIN:
                        Utility.mMainScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.MESSAGE:
                        Utility.mMessageScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.NEWGAME:
                        Utility.mNewScenarioScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.VICTORY:
                        Utility.mVictoryScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    default:
                        break;
                }
            // From here on the shared fields hold the new location, which is what the click
            // handlers and the next comparison in GetInput use.
            Utility.mCurrentArea = aNewArea;
            Utility.mCurrentX = aNewX;
            Utility.mCurrentY = aNewY;

            if ((Utility.mCurrentArea != null) && (Utility.mCurrentArea.GetDerivedType() == "DropMenuBar"))
            {
                DropMenuBar menuBar = (DropMenuBar)Utility.mCurrentArea;
                menuBar.NewMouseLoc(Utility.mCurrentX, Utility.mCurrentY);
            }
            else switch (Utility.mCurrentScreen)
                {

                    case Utility.GameScreen.ABOUT:
                        Utility.mAboutScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.INTRO:
                        Utility.mIntroScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.VICTORY:
                        Utility.mVictoryScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.INSTRUC:
                        Utility.mInstrucScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.MAIN:
                        Utility.mMainScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.MESSAGE:
                        Utility.mMessageScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.NEWGAME:
                        Utility.mNewScenarioScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    default:
                        break;
                }
        }



        /// <summary>
        /// Plays the click sound on every click, even when nothing lies under the mouse. Then it
        /// routes the click to the menu bar or the current screen, using the area stored by the
        /// last mouse move.
        /// </summary>
        private void HandleMouseClick()
        {
            logger.Debug(CLASS_NAME + ".HandleMouseClick:1: Current Screen=" + Utility.mCurrentScreen +
                ", Area=" + Utility.mCurrentArea + ", X=" + Utility.mCurrentX +
                ", Y=" + Utility.mCurrentY);

            Utility.mClickSound.Play(0.5F, 0.0F, 0.0F);


            if (Utility.mCurrentArea == null)
            {
                return;
            }
            else if (Utility.mCurrentArea.GetDerivedType() == "DropMenuBar")
            {
                DropMenuBar menuBar = (DropMenuBar)Utility.mCurrentArea;
                HandleMenuBarClick(menuBar);
            }
            else switch (Utility.mCurrentScreen)
                {

                    case Utility.GameScreen.ABOUT:
                        Utility.mAboutScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.INTRO:
                        Utility.mIntroScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.VICTORY:
                        Utility.mVictoryScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.INSTRUC:
                        Utility.mInstrucScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.MAIN:
                        // The main screen alone takes a press state, passed here as a left-button
                        // press.
                        Utility.mMainScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX,
                                  Utility.mCurrentY, Utility.MousePressState.LEFT_DOWN);
                        break;

                    case Utility.GameScreen.MESSAGE:
                        Utility.mMessageScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    case Utility.GameScreen.NEWGAME:
                        Utility.mNewScenarioScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;

                    default:
                        break;
                }
        }

        /// <summary>
        /// Calls LeaveScreen on the current screen so it can tidy up before another screen takes
        /// over. MAIN has no case here and falls to the default, so nothing is called for it.
        /// </summary>
        static public void LeaveCurrentScreen()
        {
            switch (Utility.mCurrentScreen)
            {
                case Utility.GameScreen.INTRO:
                    Utility.mIntroScreen.LeaveScreen();
                    break;

                case Utility.GameScreen.INSTRUC:
                    Utility.mInstrucScreen.LeaveScreen();
                    break;

                case Utility.GameScreen.NEWGAME:
                    Utility.mNewScenarioScreen.LeaveScreen();
                    break;

                case Utility.GameScreen.ABOUT:
                    Utility.mAboutScreen.LeaveScreen();
                    break;

                case Utility.GameScreen.MESSAGE:
                    Utility.mMessageScreen.LeaveScreen();
                    break;

                case Utility.GameScreen.VICTORY:
                    Utility.mVictoryScreen.LeaveScreen();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the command under the stored mouse position and closes all open menus before
        /// acting. A null command ends here. Every handled command that switches screens also
        /// resets the area to null and the coordinates to -1, so the next mouse poll detects the
        /// area afresh.
        /// </summary>
        public void HandleMenuBarClick(DropMenuBar menu)
        {
            string cmd = menu.GetCommand(Utility.mCurrentX, Utility.mCurrentY);
            Utility.mMenuBar.ClearAllExisting();


            logger.Info(CLASS_NAME + ".HandleMenuBarClick: Got cmd '" + cmd + "'");
            if (cmd == null)
            {
                return;
            }
            switch (cmd)
            {
                case "about":
                    // About, intro, victory and instructions switch screens without calling
                    // LeaveCurrentScreen first.
                    Utility.mCurrentScreen = Utility.GameScreen.ABOUT;
                    Utility.mAboutScreen.EnterScreen();

                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;

                case "intro":
                    Utility.mCurrentScreen = Utility.GameScreen.INTRO;
                    Utility.mIntroScreen.EnterScreen();

                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;

                case "victory":
                    Utility.mCurrentScreen = Utility.GameScreen.VICTORY;
                    Utility.mVictoryScreen.EnterScreen();

                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;

                case "exit":
                    Exit();
                    break;

                case "instruc":
                    Utility.mCurrentScreen = Utility.GameScreen.INSTRUC;
                    Utility.mInstrucScreen.EnterScreen();
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;

                // Leaves the old screen, enters the new-scenario screen, then records it as
                // current, so LeaveCurrentScreen acts on the screen being left.
                case "newscen":
                    LeaveCurrentScreen();
                    Utility.mNewScenarioScreen.EnterScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.NEWGAME;
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;

                case "messages":
                    // The message screen opens only when there is a current player. The mouse
                    // state is reset either way.
                    Player currentPlayer = Utility.mAllList.GetCurPlayer();
                    if (currentPlayer != null)
                    {
                        LeaveCurrentScreen();
                        Utility.mCurrentScreen = Utility.GameScreen.MESSAGE;
                        // Gets the player's message list and the current turn phase.
                        Utility.mMessageScreen.EnterScreen(currentPlayer.MessageL, Utility.mWorkingValues.TurnPhaseValue);
                    }
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;


                default:
                    break;
            }

        }

        /// <summary>
        /// Only the main screen receives per-frame updates; every other screen changes only in
        /// response to input.
        /// </summary>
        public void PerformUpdates(GameTime gameTime)
        {
            switch (Utility.mCurrentScreen)
            {
                case Utility.GameScreen.MAIN:
                    Utility.mMainScreen.PerformUpdates(gameTime);
                    break;


                default:
                    break;
            }
        }


        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clears to black, draws the current screen within the client area, then draws the
            // menu bar after it so the bar covers screen content beneath it. The main screen's
            // primitives are drawn only after the sprite batch has ended.
            GraphicsDevice.Clear(Color.Black);
            // Every sprite has the same layer depth, so sprites are drawn in the order given
            // (Deferred): later draws appear on top.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            switch (Utility.mCurrentScreen)
            {
                case Utility.GameScreen.ABOUT:
                    Utility.mAboutScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;

                case Utility.GameScreen.INTRO:
                    Utility.mIntroScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;

                case Utility.GameScreen.INSTRUC:
                    Utility.mInstrucScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;

                case Utility.GameScreen.MAIN:
                    Utility.mMainScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;

                case Utility.GameScreen.MESSAGE:
                    Utility.mMessageScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;

                case Utility.GameScreen.NEWGAME:
                    Utility.mNewScenarioScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;

                case Utility.GameScreen.VICTORY:
                    Utility.mVictoryScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;

                default:
                    break;
            }

            // Drawn for every screen, inside the same batch as the screen.
            Utility.mMenuBar.Draw(gameTime, spriteBatch);



            spriteBatch.End();

            // Note, NO SpriteBatch Allowed here
            switch (Utility.mCurrentScreen)
            {
                case Utility.GameScreen.MAIN:
                    // supply my own batch, because I don't want TEXT, full ignores textures
                    Utility.mMainScreen.DrawDirectX(gameTime, graphics, basicEffect, ScreenDimensions.mClientArea);
                    break;


                default:
                    break;
            }

            base.Draw(gameTime);
        }

        protected override void OnExiting(Object sender, EventArgs args)
        {
            // Logged before the base class handles shutdown.
            logger.Info("OnExiting: start");
            base.OnExiting(sender, args);
        }

    }
}
