/*
 * Sets up the opening screen. The constructor builds a red title from a small Arial bold font
 * sized to the client width and hands it to the base screen with the "title" texture. Entering the
 * screen limits the active commands to four names, and the debug-view flag is passed along.
 */
namespace Fed2
{
    #region using directives
    
    using Microsoft.Xna.Framework.Graphics;
    using MidaRo.BribeVan;
    using MidaRo.ScLib;
    using Microsoft.Xna.Framework;
    using System;
    using Microsoft.Xna.Framework.Input;
    
    #endregion

    public class IntroScreen : BaseScreen
    {
        public const string TITLE = "Federation 2";
        public static String CLASS_NAME = typeof(IntroScreen).Name;

        public IntroScreen()
        {
            SpriteFont font = Utility.GetArialBoldFont(6);
            Title title = new Title(
                    font,
                    ScreenDimensions.mClientWidth,100,
                    TITLE, Color.Red);
            base.LoadUnder(title, Utility.mTextureList.GetTexture2D("title"));
        }

        public override void EnterScreen()
        {
            // The command list is built anew on each call rather than kept in a field.
            Utility.OnlyActiveCommands(
                Globals.CreateStringList(
                    "newscen",
                    "exit",
                    "about",
                    "instruc"),
                Utility.mAllowDebugView);
        }
    }
}
