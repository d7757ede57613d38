using System;
using Microsoft.Xna.Framework;

// <summary> Class ScreenDimensions
//    Chooses the size of the game's client area and answers questions about it. Screens place
//    their items by these values, so InitDisplay runs before any screen is built.
// </summary>
namespace MidaRo.ScLib
{
    public static class ScreenDimensions
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(ScreenDimensions).Name;

        // NORM needs no adjustment of font steps.
        public enum ScreenSize { SML, LAP, NORM, LRG }

        public const int DEFT_WIDTH = 1280;
        public const int DEFT_HEIGHT = 800;

        public static int mClientWidth = DEFT_WIDTH;
        public static int mClientHeight = DEFT_HEIGHT;
        public static Rectangle mClientArea = new Rectangle(0, 0, DEFT_WIDTH, DEFT_HEIGHT);

        //-------------
        // InitDisplay - a windowed 1280x800 client
        //-------------
        public static void InitDisplay(GraphicsDeviceManager aGraphics)
        {
            aGraphics.PreferredBackBufferWidth = DEFT_WIDTH;
            aGraphics.PreferredBackBufferHeight = DEFT_HEIGHT;
            aGraphics.IsFullScreen = false;
            mClientWidth = DEFT_WIDTH;
            mClientHeight = DEFT_HEIGHT;
            mClientArea = new Rectangle(0, 0, mClientWidth, mClientHeight);
        }

        //---------------
        // GetScreenSize - classifies the client by its width
        //---------------
        public static ScreenSize GetScreenSize()
        {
            if (mClientWidth < 1024) return ScreenSize.SML;
            if (mClientWidth < 1280) return ScreenSize.LAP;
            if (mClientWidth >= 1600) return ScreenSize.LRG;
            return ScreenSize.NORM;
        }

        //-----------------
        // PercentToClient - (50,50) is the centre of the client
        //-----------------
        public static Point PercentToClient(int aXPct, int aYPct)
        {
            return new Point(mClientWidth * aXPct / 100, mClientHeight * aYPct / 100);
        }
    } // END of class ScreenDimensions
} // END of namespace MidaRo.ScLib
