/*
 * Carries the game's current turn, round, turn phase and map zoom level, with reset and copy
 * helpers, one-line log formatting and an XML round trip through strings and files. Loading goes
 * file to string to a new object, whose values Set then copies into this one. IsBattlePhase and
 * IsOrdersPhase report whether the current phase falls in fixed groups of TurnPhase values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System;
using System.Linq;
using System.Text;
using System.IO;
using NLog;

using MidaRo;
using MidaRo.ScLib;

using System.Xml.Serialization;

namespace Fed2
{
    /// <summary>
    /// Has a public parameterless constructor and read-write properties for all four fields, which
    /// is what XmlSerializer writes in ToXML and reads in FromXML.
    /// </summary>
    [Serializable]
    public class WorkingValues
    {
        /// <summary>
        /// IsBattlePhase counts five of these values and IsOrdersPhase two; START, KLG_ORDERS,
        /// HAL_ORDERS, IDLE and FINISH fall in neither group.
        /// </summary>
        public enum TurnPhase {START, KLG_ORDERS, HAL_ORDERS, ORDERS, ORDERS_S, START_BATTLE, END_BATTLE, START_ROUND, START_IMPULSE, BATTLE_PHASE_S, IDLE, FINISH}
        public enum ZoomLevel { Z1, Z2, Z3, Z4};
        public static string CLASS_NAME = typeof(WorkingValues).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();
        // ---------- Instance Variables ----------
        int mCurrentRound;
        int mCurrentTurn;
        /// <summary>
        /// The only field the phase predicates read.
        /// </summary>
        TurnPhase mTurnPhase;
        ZoomLevel mZoom;

        // ---------- Properties ----------

        public int CurrentTurn
        {
            get { return mCurrentTurn; }
            set { mCurrentTurn = value; }
        }
        public int CurrentRound
        {
            get { return mCurrentRound; }
            set { mCurrentRound = value; }
        }
        public TurnPhase TurnPhaseValue
        {
            get { return mTurnPhase; }
            set { mTurnPhase = value; }
        }
        public ZoomLevel Zoom
        {
            get { return mZoom; }
            set { mZoom = value; }
        }
        // ---------- Constructors ----------

        public WorkingValues()
        {
            Reset();
        }
        public WorkingValues(int aCurrentTurn, int aCurrentRound, TurnPhase aPhase, ZoomLevel aZoom)
        {
            Set(aCurrentTurn, aCurrentRound, aPhase, aZoom);
        }
        public WorkingValues(WorkingValues aItem)
        {
            Set(aItem);
        }
        // -----------------------------------------------------------------------------------------------------------
        // ---------- Methods ----------
        // -----------------------------------------------------------------------------------------------------------
        public void Reset()
        {
            // A fresh value starts at turn 1, round 1, phase START and zoom Z3.
            mCurrentRound = 1;
            mCurrentTurn = 1;
            mTurnPhase = TurnPhase.START;
            mZoom = ZoomLevel.Z3;
        }
        public void Set(int aCurrentTurn, int aCurrentRound, TurnPhase aPhase, ZoomLevel aZoom)
        {
            mCurrentTurn = aCurrentTurn;
            mCurrentRound = aCurrentRound;
            mTurnPhase = aPhase;
            mZoom = aZoom;
        }
        /// <summary>
        /// A null source throws before any field changes; ReadFile catches that and returns false.
        /// </summary>
        public void Set(WorkingValues from)
        {
            mCurrentTurn = from.mCurrentTurn;
            mCurrentRound = from.mCurrentRound;
            mTurnPhase = from.mTurnPhase;
            mZoom = from.mZoom;
        }
        public override string ToString()
        {
            return "CurrentTurn=" + mCurrentTurn + ", CurrentRound=" + mCurrentRound + ", TurnPhase=" + mTurnPhase +  ", Zoom=" + mZoom;
        }   // ToString

        /// <summary>
        /// For logging. Writes a single line.
        /// </summary>
        /// <param name="aLevel"></param>
        /// <param name="aIndent"></param>
        /// <param name="aHeader"></param>
        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            String temp = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, temp);
        }   // Logit
        public string LogitToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            // Returns an empty string without building text when aLevel is not enabled for this
            // class's logger.
            if (!ScUtility.WithinLoggerLevel(logger, aLevel))
                return "";
            StringBuilder sb = new StringBuilder();
            // The line ends in CR LF, so the logged message carries a trailing line break.
            sb.Append(aIndent + aHeader + " workingValues: CurrentTurn=" + mCurrentTurn + ", CurrentRound=" + mCurrentRound + ", TurnPhase=" + mTurnPhase + ", Zoom=" + mZoom + "\r\n");
            return sb.ToString();
        }   // LogitToString
        public void LogitL(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            String temp = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, temp);
        }   // LogitL
        public string LogitLToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!ScUtility.WithinLoggerLevel(logger, aLevel))
                return "";
            StringBuilder sb = new StringBuilder();
            // Same as LogitToString but leaves out CurrentRound and the workingValues label.
            sb.Append(aIndent + aHeader + " CurrentTurn=" + mCurrentTurn + ", TurnPhase=" + mTurnPhase + ", Zoom=" + mZoom + "\r\n");
            return sb.ToString();
        }   // LogitLToString

        /// <summary>
        /// Repackages the private data as an XML string.
        /// </summary>
        /// <returns>XML string</returns>
        public string ToXML()
        {
            string returnString;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(WorkingValues));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, this);
                returnString = writer.ToString();
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                // Rethrown wrapped with the class name; WriteFile catches it and returns false.
                throw new Exception(CLASS_NAME + ".ToXML", e);
            }

            return returnString;

        }   // ToXML

        /// <summary>
        /// Translates the XML string into a WorkingValues object.  The test either needs to be
        /// placed in a try-catch block, or the caller will need to catch Exceptions.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>Reference to the WorkingValues object</returns>
        public WorkingValues FromXML(string xml)
        {
            // Leaves this object unchanged and returns a new one, or null for null or empty text,
            // so callers must check before use.
            WorkingValues loaded = null;

            if (xml != null && xml.Length > 0)
            {

                // Define our de-serializer to work on the WorkingValues object.

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(WorkingValues));
                    loaded = (WorkingValues)serializer.Deserialize(new StringReader(xml));     //explicit cast required here
                }
                catch (Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception(CLASS_NAME + ".FromXML", e);
                }
            }

            return loaded;

        }   // FromXML

        /// <summary>
        /// Overwrites fileName; a failure from ToXML or from the file is logged at Error and
        /// reported as false.
        /// </summary>
        public bool WriteFile(string fileName)
        {

            try
            {
                using StreamWriter str = new StreamWriter(fileName);
                str.Write(this.ToXML());
                str.Close();
            }
            catch (Exception e)
            {
                logger.Error("WriteFile: Got exception '" + e + "'");
                return false;
            }

            return true;

        }   // Write

        public bool ReadFile(string fileName, bool translateClear)
        {

            try
            {
                using StreamReader str = new StreamReader(fileName);
                String contents = str.ReadToEnd();
                str.Close();
                // An empty file gives null from FromXML, Set then throws, and the method returns
                // false with the old values kept.
                Set(FromXML(contents));
            }
            catch (Exception e)
            {
                logger.Error("ReadFile: Got exception '" + e + "'");
                return false;
            }

            return true;

        }   // ReadFile

        /// <summary>
        /// Five phases count as battle: START_BATTLE, BATTLE_PHASE_S, START_ROUND, START_IMPULSE
        /// and END_BATTLE; IDLE and FINISH do not.
        /// </summary>
        public bool IsBattlePhase()
        {
            return mTurnPhase == TurnPhase.START_BATTLE || mTurnPhase == TurnPhase.BATTLE_PHASE_S ||
                mTurnPhase == TurnPhase.START_ROUND || mTurnPhase == TurnPhase.START_IMPULSE ||
                mTurnPhase == TurnPhase.END_BATTLE;
        }

        /// <summary>
        /// KLG_ORDERS and HAL_ORDERS are not counted; only ORDERS and ORDERS_S are.
        /// </summary>
        public bool IsOrdersPhase()
        {
            return mTurnPhase == TurnPhase.ORDERS || mTurnPhase == TurnPhase.ORDERS_S;
        }
    }   // class WorkingValues
}
