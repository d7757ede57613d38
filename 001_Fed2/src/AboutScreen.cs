using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.BribeVan;
using MidaRo.ScLib;

namespace Fed2
{
    /// <summary>
    /// The about screen. This screen just shows information about the game fed2. Right now it shows at the bottom
    /// the build version and who is the owner.
    /// </summary>
    public class AboutScreen : BaseScreen
    {
        /// <summary>
        /// This is the title of this game.
        /// </summary>
        public const string TITLE = "About Federation 2";

        /// <summary>
        /// This is the copyright at the bottom of the screen.
        /// </summary>
        public const string COPYRIGHT = "Copyright 2014-2015 by Jordan Ellis";

        /// <summary>
        /// This is the location of the text that state the version of the build.
        /// </summary>
        private Vector2 mVersionLoc;

        /// <summary>
        /// This is the string that displays the build version.
        /// </summary>
        private string mVersionString;

        /// <summary>
        /// This is the location of the text that displays the copyright.
        /// </summary>
        private Vector2 mCopyrightLoc;

        /// <summary>
        /// This is the static version of the class name.
        /// </summary>
        public static string CLASS_NAME = typeof(AboutScreen).Name;

        /// <summary>
        /// The constructor for AboutScreen.
        /// </summary>
        public AboutScreen()
        {

            // The entry assembly is used so the screen shows the running executable's build
            // version, not the version of the library this class lives in.
            System.Version assemblyVersion = Assembly.GetEntryAssembly().GetName().Version;
            
            mVersionString = "Version " + assemblyVersion.ToString();

            SpriteFont titleFont = Utility.GetArialBoldFont(5);

            Title ourTitle = new Title(titleFont,
                    ScreenDimensions.mClientWidth, 50, TITLE, Color.SkyBlue);

            base.LoadUnder(ourTitle, Utility.mTextureList.GetTexture2D("background"));

            // find version location
            int xLoc = (int)((ScreenDimensions.mClientWidth - titleFont.MeasureString(mVersionString).X) / 2.0f);

            // The vertical positions are fixed pixels and do not follow the client height.
            mVersionLoc = new Vector2(xLoc, 200.0f);

            xLoc = (int)((ScreenDimensions.mClientWidth - titleFont.MeasureString(COPYRIGHT).X) / 2.0f);

            mCopyrightLoc = new Vector2(xLoc, 600.0f);


        }

        public override void EnterScreen()
        {
            List<string> commands = new List<string>();

            commands.Add("newscen");
            commands.Add("exit");
            commands.Add("about");
            commands.Add("instruc");

            // Only the commands listed here stay active while this screen is shown.
            Utility.OnlyActiveCommands(commands, Utility.mAllowDebugView);
        }
        /// <summary>
        /// Draws the screen.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            // The background and title are drawn first so the text appears over them.
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            // This must be the same font measured in the constructor, or the centering will be
            // off.
            SpriteFont titleFont = Utility.GetArialBoldFont(5);
            // draw version
            aSpriteBatch.DrawString(titleFont, mVersionString, mVersionLoc, Color.White);

            // draw copyright
            aSpriteBatch.DrawString(titleFont, COPYRIGHT, mCopyrightLoc, Color.White);


            // draw the extra surfaces, this is generally the menu bar.
            base.DrawSurfaces(gameTime, aSpriteBatch);
        }


    }
}
