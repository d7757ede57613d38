using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using static Fed2.IdLibrary;

namespace Fed2
{
    /// <summary>
    /// A game player and its information.
    /// </summary>
    [Serializable()]
    public class Player
    {
        // ==================== class variables 
        public static string CLASS_NAME = typeof(Player).ToString();
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public enum AiType
        {
            DORMANT,       // no ai actions taken
            STAGNANT,      // ai player will not expand at all
            NORMAL,        // normal AI runs
        }

        public enum Balance
        {
            BALANCED,
            GROWTH,
            PRODUCTION,
            RESEARCH,
        }

        public enum SideColor
        {
            BLUE,
            RED,
            WHITE,
            GREEN,
            GRAY,
            YELLOW,
            PURPLE,
            BROWN,
            CYAN,

            INVALID,
        }

        public const int DEFT_JUMP_RANGE = 180;

        public const int MAX_TF = 20;       // highest task force number moved by the AI

        // ==================== class methods

        // Object --ToString method
        public override string ToString()
        {
            return "Side=" + mSide + ", Name=[" + mName + "], Owner=" + mOwner
                + ", DrawColor=" + mDrawColor + ", DrawDarkColor=" + mDrawDarkColor
                + ", Msg Cnt=" + mMessageL.Count + ", ProdMsg Cnt=" + mProdMessageL.Count + ", Ai=" + mAi.ToString();
        }

        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            string line = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, line);
        }

        /// <summary>
        /// Based on the current chosen log error level and the msg level requested, return detail detail
        /// about what we contain.
        /// </summary>
        /// <param name="aLevel">priority level</param>
        /// <returns></returns>
        public string LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Returns an empty string when the requested level is below the logger's threshold, so
            // Logit passes "" in that case.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return "";

            StringBuilder sb = new StringBuilder();
            // MINIMUM gives one line with no trailing newline. Every other depth gives a header
            // line plus a detail line, each ending in a newline.
            if (aDepth == LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " " + this.ToString());
                return sb.ToString();
            }

            sb.AppendLine(aIndent + aHeader + " Player (" + aDepth + "):");
            sb.AppendLine(aIndent + "    Side=" + mSide + ", Name=[" + mName + "], Owner=" + mOwner
                + ", DrawColor=" + mDrawColor + ", DrawDarkColor=" + mDrawDarkColor
                + ", Msg Cnt=" + mMessageL.Count + ", ProdMsg Cnt=" + mProdMessageL.Count + ", Ai=" + mAi.ToString());

            return sb.ToString();
        }

        // ==================== instance methods - serialize

        /// <summary>
        /// Give back a serialized XML string of our object tree.
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Player));
                StringWriter stringWriter = new StringWriter();
                // Only public read/write members are written: Side, Name, DisplayName, Owner, Ai,
                // MessageL and ProdMessageL. Both draw colours are skipped.
                xmlSerializer.Serialize(stringWriter, this);

                return stringWriter.ToString();
            }
            catch (Exception e)
            {
                logger.Error("Player.ToXML: Exception '" + e + "'");
                // The original exception is kept as InnerException; callers see only the fixed
                // message.
                throw new Exception("Player_ToXML", e);
            }
        }

        /// <summary>
        /// Given an object tree back from a string, fill in our members with what we find.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>Parsed object (or null if xml string empty or null).</returns>
        public Player FromXML(string xml)
        {
            Player p = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(Player));

                    StringReader stringReader = new StringReader(xml);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // A DOCTYPE in the input makes the reader throw, and that surfaces wrapped as
                    // "Player_FromXML". With no resolver, nothing outside the string is fetched.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
                    {
                        // XmlSerializer builds the object through the parameterless constructor,
                        // so Reset runs first. The XmlIgnore colours therefore stay Gray after
                        // loading until Set or the colour setters are called.
                        p = (Player)xmlSerializer.Deserialize(xmlReader);
                    }
                }
                catch (Exception e)
                {
                    logger.Error("Player.FromXML: Got exception '" + e + "'");
                    throw new Exception("Player_FromXML", e);
                }
            }
            return p;
        }

        // ==================== instance methods

        /// <summary>
        /// Constructor
        /// </summary>
        public Player()
        {
            Reset();
        }

        public Player(SideColor aSide, string aName, string aOwner, AiType aAi)
        {
            Reset();
            Set(aSide, aName, aOwner, aAi);
        }

        public Player(Player aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            // INVALID side with Gray colours is the unassigned state that SideToColor also returns
            // for unknown sides.
            mSide = SideColor.INVALID;
            mName = "";
            mOwner = "?";
            mAi = AiType.NORMAL;
            mDrawColor = Color.Gray;
            mDrawDarkColor = Color.Gray;
            mMessageL = new List<string>();
            mProdMessageL = new List<string>();
        }

        /// <summary>
        /// Set all values at once.
        /// </summary>
        /// <param name="aSide"></param>
        /// <param name="aName"></param>
        public void Set(SideColor aSide, string aName, string aOwner, AiType aAi)
        {
            mSide = aSide;
            mName = aName;
            mOwner = aOwner;
            mAi = aAi;
            // Colours are derived from the side here, so changing Side later through the property
            // leaves the old colours in place.
            mDrawColor = Player.SideToColor(mSide, false);
            mDrawDarkColor = Player.SideToColor(mSide, true);
        }

        public void Set(Player from)
        {
            mSide = from.mSide;
            mName = from.mName;
            mOwner = from.mOwner;
            mAi = from.mAi;
            mDrawColor = from.mDrawColor;
            mDrawDarkColor = from.mDrawDarkColor;
            // The message lists are shared with the source, not copied, so adding a message to
            // either player shows up in both.
            mMessageL = from.mMessageL;
            mProdMessageL = from.mProdMessageL;
        }

        // ==================== Side Color

        /// <summary>
        /// Drawing color, left out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public Color DrawColor
        {
            get { return mDrawColor; }
            set { mDrawColor = value; }
        }
        // Player
        SideColor mSide;
        string mName;

        [XmlIgnore]
        public Color DrawDarkColor
        {
            get { return mDrawDarkColor; }
            set { mDrawDarkColor = value; }
        }

        string mDisplayName;
        public string DisplayName
        {
            get { return mDisplayName; }
            set { mDisplayName = value; }
        }

        string mOwner;
        public string Owner
        {
            get { return mOwner; }
            set { mOwner = value; }
        }

        AiType mAi;
        public AiType Ai
        {
            get { return mAi; }
            set { mAi = value; }
        }

        Color mDrawColor;       // color for drawing
        Color mDrawDarkColor;      // on dark backgrounds

        List<string> mMessageL;
        public List<string> MessageL
        {
            get { return mMessageL; }
            set { mMessageL = value; }
        }

        List<string> mProdMessageL;
        public List<string> ProdMessageL
        {
            get { return mProdMessageL; }
            set { mProdMessageL = value; }
        }

        public Player.SideColor Side
        {
            get { return mSide; }
            set { mSide = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public static char ColorChar(Player.SideColor aSide)
        {
            switch (aSide)
            {
                case Player.SideColor.BLUE: return 'B';
                case Player.SideColor.RED: return 'R';
                case Player.SideColor.WHITE: return 'W';
                case Player.SideColor.GREEN: return 'G';
                // GRAY uses 'A' and BROWN uses 'O' because 'G' and 'B' are taken by GREEN and
                // BLUE, which keeps every letter unique. INVALID and unknown values give '?'.
                case Player.SideColor.GRAY: return 'A';
                case Player.SideColor.BROWN: return 'O';
                case Player.SideColor.YELLOW: return 'Y';
                case Player.SideColor.PURPLE: return 'P';
                case Player.SideColor.CYAN: return 'C';
                default:
                    return '?';
            }
        }

        public static Color SideToColor(SideColor aSide, bool aDarkBackground)
        {
            // Only CYAN and PURPLE pick a different colour for dark backgrounds. INVALID and
            // undefined values fall to Gray, matching the Reset default.
            switch (aSide)
            {
                case SideColor.BLUE:
                    if (aDarkBackground)
                        return Color.DodgerBlue;
                    else
                        return Color.DodgerBlue;
                case SideColor.RED:
                    if (aDarkBackground)
                        return Color.Red;
                    else
                        return Color.Red;
                case SideColor.WHITE:
                    if (aDarkBackground)
                        return Color.White;
                    else
                        return Color.White;
                case SideColor.CYAN:
                    if (aDarkBackground)
                        return Color.Cyan;
                    else
                        return Color.DarkCyan;
                case SideColor.PURPLE:
                    if (aDarkBackground)
                        return Color.Violet;
                    else
                        return Color.Purple;
                case SideColor.YELLOW:
                    if (aDarkBackground)
                        return Color.Yellow;
                    else
                        return Color.Yellow;
                case SideColor.GREEN:
                    if (aDarkBackground)
                        return Color.Green;
                    else
                        return Color.Green;
                case SideColor.GRAY:
                    if (aDarkBackground)
                        return Color.Gray;
                    else
                        return Color.Gray;
                case SideColor.BROWN:
                    if (aDarkBackground)
                        return Color.Chocolate;
                    else
                        return Color.Chocolate;
                default:
                    if (aDarkBackground)
                        return Color.Gray;
                    else
                        return Color.Gray;
            }
        }

        /// <summary>
        /// Get a side color for its integer value.
        /// </summary>
        /// <param name="aValue">Value to convert</param>
        /// <returns>Corresponding color or INVALID</returns>
        public static SideColor IntToSideColor(int aValue)
        {
            SideColor col;
            try
            {
                // A numeric string parses for any int, so out-of-range values such as 42 are
                // refused here and come back as INVALID from the catch.
                col = (SideColor)Enum.Parse(typeof(SideColor), aValue.ToString(), true);
                if (!Enum.IsDefined(typeof(SideColor), col))
                    throw new ArgumentOutOfRangeException("aValue");
                return col;
            }
            catch (Exception)
            {
                logger.Error(CLASS_NAME + ".IntToSideColor: value " + aValue + " got exception, returning INVALID");
                return SideColor.INVALID;
            }
        }

        /// <summary>
        /// Move Hostile AI Ships around the board.
        /// </summary>
        public void MoveShips()
        {
            // Only sides whose owner is exactly "c" are moved. A Reset player has owner "?" and is
            // never moved here.
            if (mOwner != "c")
                return;
            // Only RED and YELLOW have movement logic; every other side returns without moving
            // anything.
            switch(mSide)
            {
                case Player.SideColor.RED:
                    MoveKlingons();
                    break;
                case Player.SideColor.YELLOW:
                    MoveHalkans();
                    break;
            }
        }

        /// <summary>
        /// Move Halkan task forces to the planet at index 1, or to a random planet by chance
        /// when that one is Klingon owned, retrying while any planet is over full.
        /// </summary>
        private void MoveHalkans()
        {
            // have to move any conflicting ships first
            Utility.mUnits.MoveSideOutOfWay(SideColor.YELLOW);

            // Up to ten passes are made; the method returns early once no planet reports
            // OverFull(FED_ID), and after the tenth pass it returns regardless, leaving any over-full
            // planet as it is.
            for (int loopGuard = 0; loopGuard < 10; loopGuard++)
            {
                bool noneOverFull = true;
                // Task forces are numbered 1..MAX_TF; a number with no yellow ships is skipped.
                for (int ii = 1; ii <= MAX_TF; ii++)
                {
                    // collect TFs together, one at a time
                    List<int> tfIndexes = Utility.mUnits.ShipIndexesInTf(ii, SideColor.YELLOW);
                    if (tfIndexes.Count >= 1)
                    {
                        int index = 1;
                        PlanetItem planet = Utility.mPlanets[index];
                        // Next(100) yields 0..99, so "> 60" holds for 61..99: a 39% chance of
                        // rerolling when planet 1 is Klingon owned. Otherwise every Halkan task
                        // force heads for planet 1.
                        if (planet.OwnerValue == SideColor.RED && Utility.random.Next(100) > 60)
                        {
                            // pick another planet by chance
                            index = Utility.random.Next(Utility.mPlanets.GetCount());
                            planet = Utility.mPlanets[index];
                        }
                        Utility.mUnits.MoveTf(tfIndexes, planet);
                    }
                }

                foreach (PlanetItem item in Utility.mPlanets)
                {
                    if (item.OverFull(Alliance.FED_ID))
                    {
                        noneOverFull = false;
                        break;
                    }
                }
                if (noneOverFull)
                    return;
            }
        }

        /// <summary>
        /// Move Klingon task forces to random planets, retrying while any planet is over full.
        /// </summary>
        private void MoveKlingons()
        {
            // have to move any conflicting ships first
            Utility.mUnits.MoveSideOutOfWay(SideColor.RED);

            // Same pass limit as MoveHalkans, but the early exit tests OverFull(KLG_ID) instead of
            // OverFull(FED_ID).
            for (int loopGuard = 0; loopGuard < 10; loopGuard++)
            {
                bool noneOverFull = true;
                for( int ii=1; ii <= MAX_TF; ii++)
                {
                    // collect TFs together, one at a time
                    List<int> tfIndexes = Utility.mUnits.ShipIndexesInTf(ii, SideColor.RED);
                    if (tfIndexes.Count >= 1)
                    {
                        int index = Utility.random.Next(Utility.mPlanets.GetCount());
                        PlanetItem planet = Utility.mPlanets[index];
                        // "> 30" holds for 31..99, a 69% chance of one reroll when the first
                        // random pick is already Klingon owned. The reroll is not checked again,
                        // so a red planet can still be chosen.
                        if (planet.OwnerValue == SideColor.RED && Utility.random.Next(100) > 30)
                        {
                            // pick another planet by chance
                            index = Utility.random.Next(Utility.mPlanets.GetCount());
                            planet = Utility.mPlanets[index];
                        }
                        Utility.mUnits.MoveTf(tfIndexes, planet);
                    }
                }
                
                foreach( PlanetItem item in Utility.mPlanets)
                {
                    if (item.OverFull(Alliance.KLG_ID))
                    {
                        noneOverFull = false;
                        break;
                    }
                }
                if (noneOverFull)
                    return;
            }
        }
    }
}
