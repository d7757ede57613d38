using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Input;
using NLog;

// <summary> Class ScUtility
//    Mouse and logging helpers shared by the screens and the data classes.
// </summary>
namespace MidaRo.ScLib
{
    public static class ScUtility
    {
        //===============
        // Public section
        //===============
        public static String CLASS_NAME = typeof(ScUtility).Name;

        //-------------------
        // MouseStateChanged - any position, wheel or button differs
        //-------------------
        public static Boolean MouseStateChanged(MouseState aCurrent, MouseState aPrevious)
        {
            return aCurrent != aPrevious;
        }

        //-----------------
        // MouseWasClicked - the left button went down between the two frames
        //-----------------
        public static Boolean MouseWasClicked(MouseState aCurrent, MouseState aPrevious)
        {
            return aCurrent.LeftButton == ButtonState.Pressed
                && aPrevious.LeftButton == ButtonState.Released;
        }

        //--------------------
        // WithinLoggerLevel - Error always counts; Trace to Warn only when enabled
        //--------------------
        public static Boolean WithinLoggerLevel(Logger aLogger, LogLevel aLevel)
        {
            return aLevel == LogLevel.Error || (aLevel < LogLevel.Error && aLogger.IsEnabled(aLevel));
        }

        //------------------------
        // LogStringListToString - a header line, then one indented line an entry
        //------------------------
        public static String LogStringListToString(Logger aLogger, LogLevel aLevel, String aIndent,
            String aHeader, List<String> aList)
        {
            if (!WithinLoggerLevel(aLogger, aLevel))
                return "";
            StringBuilder sb = new StringBuilder(aIndent + aHeader);
            foreach (String line in aList)
            {
                sb.AppendLine();
                sb.Append(aIndent + "  " + line);
            }
            return sb.ToString();
        }
    } // END of class ScUtility
} // END of namespace MidaRo.ScLib
