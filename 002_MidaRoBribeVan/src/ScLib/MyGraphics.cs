using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// <summary> Class MyGraphics
//    Builds textures in code: solid colours, and recoloured copies of loaded art.
// </summary>
namespace MidaRo.ScLib
{
    public static class MyGraphics
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(MyGraphics).Name;

        //----------------
        // ColorToTexture - a solid aWidth x aHeight texture on the batch's device
        //----------------
        public static Texture2D ColorToTexture(SpriteBatch aSpriteBatch, Color aColor, int aWidth, int aHeight)
        {
            Color[] pixels = new Color[aWidth * aHeight];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = aColor;
            Texture2D tx = new Texture2D(aSpriteBatch.GraphicsDevice, aWidth, aHeight);
            tx.SetData(pixels);
            return tx;
        }

        //---------------
        // CopyTexture2D - the part aRect of aSource, each pixel equal to aFrom[i] becoming aTo[i]
        //---------------
        public static Texture2D CopyTexture2D(Texture2D aSource, Rectangle aRect, List<Color> aFrom, List<Color> aTo)
        {
            Color[] pixels = new Color[aRect.Width * aRect.Height];
            aSource.GetData(0, aRect, pixels, 0, pixels.Length);
            for (int p = 0; p < pixels.Length; p++)
            {
                int i = aFrom.IndexOf(pixels[p]);
                if (i >= 0)
                    pixels[p] = aTo[i];
            }
            Texture2D tx = new Texture2D(aSource.GraphicsDevice, aRect.Width, aRect.Height);
            tx.SetData(pixels);
            return tx;
        }
    } // END of class MyGraphics
} // END of namespace MidaRo.ScLib
