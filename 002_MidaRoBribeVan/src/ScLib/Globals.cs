using System;
using System.Collections.Generic;

// <summary> Class Globals
//    Small helpers that any screen or item may call without an object.
// </summary>
namespace MidaRo.ScLib
{
    public static class Globals
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(Globals).Name;

        //------------------
        // CreateStringList - e.g. a screen's list of active menu commands
        //------------------
        public static List<String> CreateStringList(params String[] aStrings)
        {
            return new List<String>(aStrings);
        }

        //------------
        // Distance2D - straight-line distance between two points
        //------------
        public static double Distance2D(int aX1, int aY1, int aX2, int aY2)
        {
            double dx = aX2 - aX1;
            double dy = aY2 - aY1;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    } // END of class Globals
} // END of namespace MidaRo.ScLib
