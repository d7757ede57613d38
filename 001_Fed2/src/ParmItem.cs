/*
 * Holds a title, five lists of text lines, four turn values, a scenario name, repair, recharge,
 * difficulty and spot values, and saves them as XML. Instances start from Reset's defaults, either
 * directly or before the fifteen-argument Set overwrites them. They are copied field by field,
 * with list contents duplicated into new lists. ToXML and FromXML turn an instance into an XML
 * string and back through its public properties, and WriteFile and ReadFile wrap those with file
 * I/O, returning false instead of throwing. Logit and LogitDetailToString render the fields as
 * text for NLog at a chosen depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;


namespace Fed2
{
    #region ParmItem

    /// <summary>
    /// XmlSerializer does not consult the Serializable attribute. The XML methods below depend
    /// instead on the public parameterless constructor and on every field having a public
    /// read/write property.
    /// </summary>
    [System.Serializable()]
    public class ParmItem
    {
        private String mTitle;
        private List<String> mDescList;
        private List<String> mDefeatResultList;
        private List<String> mStalemateResultList;
        private List<String> mVictoryResultList;
        private List<String> mBrilliantVictoryResultList;
        private Int32 mTurn;
        private Int32 mBrillTurn;
        private Int32 mVicTurn;
        private Int32 mStlTurn;
        private String mScenName;
        private Int32 mRepair;
        private Int32 mFedRecharge;
        private Difficulty mDiff;
        private Int32 mSpot;

        /// <summary>
        /// XmlSerializer writes enum member names, not their numbers, so renaming a member stops
        /// previously saved files from loading. The explicit numbers matter only for integer casts.
        /// </summary>
        public enum Difficulty { EASY = 0, MEDIUM = 1, HARD = 2 }

        public String Title { get { return this.mTitle; } set { this.mTitle = value; } }

        /// <summary>
        /// The list getters hand out the stored list itself, so a caller who edits it changes this
        /// object. The setters store the given reference, unlike Set, which copies list contents.
        /// </summary>
        public List<String> DescList { get { return this.mDescList; } set { this.mDescList = value; } }

        public List<String> DefeatResultList { get { return this.mDefeatResultList; } set { this.mDefeatResultList = value; } }

        public List<String> StalemateResultList { get { return this.mStalemateResultList; } set { this.mStalemateResultList = value; } }

        public List<String> VictoryResultList { get { return this.mVictoryResultList; } set { this.mVictoryResultList = value; } }

        public List<String> BrilliantVictoryResultList { get { return this.mBrilliantVictoryResultList; } set { this.mBrilliantVictoryResultList = value; } }

        public Int32 TurnValue { get { return this.mTurn; } set { this.mTurn = value; } }

        public Int32 BrillTurnValue { get { return this.mBrillTurn; } set { this.mBrillTurn = value; } }

        public Int32 VicTurnValue { get { return this.mVicTurn; } set { this.mVicTurn = value; } }

        public Int32 StlTurnValue { get { return this.mStlTurn; } set { this.mStlTurn = value; } }

        public String ScenNameValue { get { return this.mScenName; } set { this.mScenName = value; } }

        public Int32 RepairValue { get { return this.mRepair; } set { this.mRepair = value; } }

        public Int32 FedRechargeValue { get { return this.mFedRecharge; } set { this.mFedRecharge = value; } }

        public Difficulty DiffValue { get { return this.mDiff; } set { this.mDiff = value; } }

        public Int32 SpotValue { get { return this.mSpot; } set { this.mSpot = value; } }

        /// <summary>
        /// Type.ToString gives the full name, "Fed2.ParmItem". Being static, this field is skipped
        /// by XmlSerializer.
        /// </summary>
        public static String CLASS_NAME = typeof(ParmItem).ToString();
        /// <summary>
        /// One logger is shared by all instances. Every logging method here uses it, including the
        /// error paths of the XML and file methods.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region Constructors - 3

        /// <summary>
        /// XmlSerializer creates instances through this constructor. Deserialized objects therefore
        /// begin with Reset's defaults and keep them for any element missing from the XML.
        /// </summary>
        public ParmItem()
        {
            this.Reset();
        } // End of ParmItem

        public ParmItem(String aTitle, List<String> aDescList, List<String> aDefeatResultList, List<String> aStalemateResultList, List<String> aVictoryResultList, List<String> aBrilliantVictoryResultList, Int32 aTurn, Int32 aBrillTurn, Int32 aVicTurn, Int32 aStlTurn, String aScenName, Int32 aRepair, Int32 aFedRecharge, Difficulty aDiff, Int32 aSpot)
        {
            this.Set(aTitle, aDescList, aDefeatResultList, aStalemateResultList, aVictoryResultList, aBrilliantVictoryResultList, aTurn, aBrillTurn, aVicTurn, aStlTurn, aScenName, aRepair, aFedRecharge, aDiff, aSpot);
        } // End of ParmItem

        public ParmItem(ParmItem aItem)
        {
            this.Set(aItem);
        } // End of ParmItem

        #endregion // Constructors

        #region Set - 3

        /// <summary>
        /// Gives an empty title and empty, non-null lists. It sets -1 for the four turn values,
        /// repair and spot, "unused" for the scenario name, 100 for the recharge value and MEDIUM
        /// difficulty. ToString and LogitDetailToString need the lists non-null, which holds after
        /// this until a null list is set.
        /// </summary>
        public void Reset()
        {
            this.mTitle = "";
            this.mDescList = new List<String>();
            this.mDefeatResultList = new List<String>();
            this.mStalemateResultList = new List<String>();
            this.mVictoryResultList = new List<String>();
            this.mBrilliantVictoryResultList = new List<String>();
            this.mTurn = -1;
            this.mBrillTurn = -1;
            this.mVicTurn = -1;
            this.mStlTurn = -1;
            this.mScenName = "unused";
            this.mRepair = -1;
            this.mFedRecharge = 100;
            this.mDiff = ParmItem.Difficulty.MEDIUM;
            this.mSpot = -1;
        } // End of Reset

        /// <summary>
        /// Every field is overwritten after Reset, so the result depends only on the arguments.
        /// </summary>
        public void Set(String aTitle, List<String> aDescList, List<String> aDefeatResultList, List<String> aStalemateResultList, List<String> aVictoryResultList, List<String> aBrilliantVictoryResultList, Int32 aTurn, Int32 aBrillTurn, Int32 aVicTurn, Int32 aStlTurn, String aScenName, Int32 aRepair, Int32 aFedRecharge, Difficulty aDiff, Int32 aSpot)
        {
            this.Reset();
            this.mTitle = aTitle;
            // A null list is stored as null, not replaced by an empty one. A non-null list is
            // copied into a new list, so later adds or removes on the caller's list leave this
            // object unchanged.
            if (aDescList == null) this.mDescList = null;
            else
            {
                this.mDescList = new List<string>();
                for (int i = 0; i < aDescList.Count; i++ ) this.mDescList.Add(aDescList[i]);
            }
            if (aDefeatResultList == null) this.mDefeatResultList = null;
            else
            {
                this.mDefeatResultList = new List<string>();
                for (int i = 0; i < aDefeatResultList.Count; i++) this.mDefeatResultList.Add(aDefeatResultList[i]);
            }
            if (aStalemateResultList == null) this.mStalemateResultList = null;
            else
            {
                this.mStalemateResultList = new List<string>();
                for (int i = 0; i < aStalemateResultList.Count; i++) this.mStalemateResultList.Add(aStalemateResultList[i]);
            }
            if (aVictoryResultList == null) this.mVictoryResultList = null;
            else
            {
                this.mVictoryResultList = new List<string>();
                for (int i = 0; i < aVictoryResultList.Count; i++) this.mVictoryResultList.Add(aVictoryResultList[i]);
            }
            if (aBrilliantVictoryResultList == null) this.mBrilliantVictoryResultList = null;
            else
            {
                this.mBrilliantVictoryResultList = new List<string>();
                for (int i = 0; i < aBrilliantVictoryResultList.Count; i++) this.mBrilliantVictoryResultList.Add(aBrilliantVictoryResultList[i]);
            }
            this.mTurn = aTurn;
            this.mBrillTurn = aBrillTurn;
            this.mVicTurn = aVicTurn;
            this.mStlTurn = aStlTurn;
            this.mScenName = aScenName;
            this.mRepair = aRepair;
            this.mFedRecharge = aFedRecharge;
            this.mDiff = aDiff;
            this.mSpot = aSpot;
        } // End of Set

        /// <summary>
        /// Unlike the other Set, this one skips Reset, which makes no difference because all
        /// fifteen fields are assigned. A null aFrom throws NullReferenceException at the first
        /// line, before anything is changed; ReadFile reaches this case when a file is empty.
        /// </summary>
        public void Set(ParmItem aFrom)
        {
            this.mTitle = aFrom.mTitle;
            if (aFrom.mDescList == null) this.mDescList = null;
            else
            {
                this.mDescList = new List<string>();
                for (int i = 0; i < aFrom.mDescList.Count; i++) this.mDescList.Add(aFrom.mDescList[i]);
            }
            if (aFrom.mDefeatResultList == null) this.mDefeatResultList = null;
            else
            {
                this.mDefeatResultList = new List<string>();
                for (int i = 0; i < aFrom.mDefeatResultList.Count; i++) this.mDefeatResultList.Add(aFrom.mDefeatResultList[i]);
            }
            if (aFrom.mStalemateResultList == null) this.mStalemateResultList = null;
            else
            {
                this.mStalemateResultList = new List<string>();
                for (int i = 0; i < aFrom.mStalemateResultList.Count; i++) this.mStalemateResultList.Add(aFrom.mStalemateResultList[i]);
            }
            if (aFrom.mVictoryResultList == null) this.mVictoryResultList = null;
            else
            {
                this.mVictoryResultList = new List<string>();
                for (int i = 0; i < aFrom.mVictoryResultList.Count; i++) this.mVictoryResultList.Add(aFrom.mVictoryResultList[i]);
            }
            if (aFrom.mBrilliantVictoryResultList == null) this.mBrilliantVictoryResultList = null;
            else
            {
                this.mBrilliantVictoryResultList = new List<string>();
                for (int i = 0; i < aFrom.mBrilliantVictoryResultList.Count; i++) this.mBrilliantVictoryResultList.Add(aFrom.mBrilliantVictoryResultList[i]);
            }
            this.mTurn = aFrom.mTurn;
            this.mBrillTurn = aFrom.mBrillTurn;
            this.mVicTurn = aFrom.mVicTurn;
            this.mStlTurn = aFrom.mStlTurn;
            this.mScenName = aFrom.mScenName;
            this.mRepair = aFrom.mRepair;
            this.mFedRecharge = aFrom.mFedRecharge;
            this.mDiff = aFrom.mDiff;
            this.mSpot = aFrom.mSpot;
        } // End of Set

        /// <summary>
        /// Null-safe wrapper: a null reference gives the text "null" instead of throwing.
        /// </summary>
        public static String ToStringP(ParmItem aValue)
        {
            if (aValue == null) return "null";
            else return aValue.ToString();
        } // End of ToStringP

        public override String ToString()
        {
            // Reads Count on the description list, so this throws if that list was set to null.
            // The other lists, their contents and the recharge value are not shown.
            return "mTitle='" + this.mTitle + ", mDescList Cnt=" + this.mDescList.Count +
                "mTurn=" + this.mTurn + ", mBrillTurn=" + this.mBrillTurn + ", mVicTurn=" + this.mVicTurn + ", mStlTurn=" + this.mStlTurn + ", mScenName='" + this.mScenName + "', mRepair=" + this.mRepair + ", mDiff='" + this.mDiff + "', mSpot=" + this.mSpot;
        } // End of ToString

        public void Logit(NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // The level check happens inside LogitDetailToString. When it fails, an empty string
            // is still passed to logger.Log at the same level.
            String tDetail = this.LogitDetailToString(aLevel, aIndent, aHeader, aDepth);      // Checks Logger level
            logger.Log(aLevel, tDetail);
        } // End of Logit

        public String LogitDetailToString(NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Returns an empty string when IdLibrary.WithinLoggerLevel rejects aLevel, skipping
            // all formatting.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";
            StringBuilder tText = new StringBuilder();
            Int32 tIndex;
            // MINIMUM depth gives one line built from ToString. Any other depth gives a header,
            // three lines of scalar fields, and then each list entry on its own line.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                tText.Append(aIndent + aHeader + " " + this.ToString());
                return tText.ToString();
            } // End of if (aDepth == IdLibrary.LogDocDepth.MINIMUM)

            tText.AppendLine(aIndent + aHeader + " ParmItem (" + aDepth + "):");
            tText.AppendLine(aIndent + "    mTitle='" + this.mTitle + "', mTurn=" + this.mTurn + ", mBrillTurn=" + this.mBrillTurn + ", mVicTurn=" + this.mVicTurn);
            tText.AppendLine(aIndent + "    mStlTurn=" + this.mStlTurn + ", mScenName='" + this.mScenName + "', mRepair=" + this.mRepair);
            tText.AppendLine(aIndent + "    mDiff='" + this.mDiff + "', mSpot=" + this.mSpot + ", mFedRecharge=" + this.mFedRecharge);

            // Every list must be non-null here, or Count throws. Each entry is written as
            // "[i]:text"; for example, a two-entry defeat list gives a "cnt=2" line followed by
            // [0] and [1] lines.
            for (tIndex = 0; tIndex < this.mDescList.Count; tIndex++) { tText.Append(aIndent + "    [" + tIndex + "]:" + this.mDescList[tIndex] + "\r\n"); }
            tText.Append(aIndent + "    DefeatResultList(cnt=" + this.mDefeatResultList.Count + "):\r\n");
            for (tIndex = 0; tIndex < this.mDefeatResultList.Count; tIndex++) { tText.Append(aIndent + "    [" + tIndex + "]:" + this.mDefeatResultList[tIndex] + "\r\n"); }
            tText.Append(aIndent + "    StalemateResultList(cnt=" + this.mStalemateResultList.Count + "):\r\n");
            for (tIndex = 0; tIndex < this.mStalemateResultList.Count; tIndex++) { tText.Append(aIndent + "    [" + tIndex + "]:" + this.mStalemateResultList[tIndex] + "\r\n"); }
            tText.Append(aIndent + "    VictoryResultList(cnt=" + this.mVictoryResultList.Count + "):\r\n");
            for (tIndex = 0; tIndex < this.mVictoryResultList.Count; tIndex++) { tText.Append(aIndent + "    [" + tIndex + "]:" + this.mVictoryResultList[tIndex] + "\r\n"); }
            tText.Append(aIndent + "    BrilliantVictoryResultList(cnt=" + this.mBrilliantVictoryResultList.Count + "):\r\n");
            for (tIndex = 0; tIndex < this.mBrilliantVictoryResultList.Count; tIndex++) { tText.Append(aIndent + "    [" + tIndex + "]:" + this.mBrilliantVictoryResultList[tIndex] + "\r\n"); }
            tText.AppendLine(aIndent + "    End of ParmItem");

            return tText.ToString();

        } // End of LogitDetailToString

        #endregion // Set

        #region XML Methods - 4

        /// <summary>
        /// Convert object instance to an XML string
        /// </summary>
        public String ToXML()
        {
            // Output covers the fifteen public properties. Any failure is logged at Error and
            // rethrown wrapped in an Exception whose message is "ToXML" and whose inner exception
            // is the original.
            try
            {
                XmlSerializer tXmlS = new XmlSerializer(typeof(ParmItem));
                using (StringWriter tOutStream = new IdLibrary.Utf8StringWriter())
                {
                    tXmlS.Serialize(tOutStream, this);
                    return tOutStream.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw (new Exception("ToXML", ex));
            }
        } // End of ToXML


        /// <summary>
        /// Reconstitute an object instance from its XML string
        /// </summary>
        public ParmItem FromXML(String xml)
        {
            // Returns a new object and leaves this one untouched. Null or empty input gives null
            // without an exception, while malformed XML is logged and rethrown wrapped.
            ParmItem tObj = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer tXmlS = new XmlSerializer(typeof(ParmItem));
                    StringReader tStr = new StringReader(xml);
                    tObj = (ParmItem)tXmlS.Deserialize(tStr);
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw (new Exception("FromXML", ex));
                }
            } // End of if (xml != null)
            return tObj;
        } // End of FromXML


        /// <summary>
        /// Write this object to file
        /// </summary>
        public bool WriteFile(String fileName)
        {
            // A StreamWriter opened with only a path replaces any existing file. Serialization or
            // I/O failures are logged at Info and reported as false rather than thrown.
            try
            {
                using StreamWriter tFile = new StreamWriter(fileName);
                tFile.Write(this.ToXML());
                // The using declaration disposes the writer again at the end of the try block;
                // closing it twice is allowed.
                tFile.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        } // End of WriteFile


        /// <summary>
        /// Update this object from one saved to file
        /// </summary>
        public bool ReadFile(String fileName)
        {
            // On failure this object keeps its previous values. Malformed XML makes FromXML throw
            // before Set runs, and an empty file makes FromXML return null, so Set(null) throws
            // before assigning anything; both cases end in false.
            try
            {
                using StreamReader tFile = new StreamReader(fileName);
                String xml = tFile.ReadToEnd();
                tFile.Close();
                ParmItem tObj = this.FromXML(xml);
                // Copies the loaded values into this instance rather than replacing the reference,
                // so existing holders of this object see the file's data.
                this.Set(tObj);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        } // End of ReadFile

        #endregion // XML Methods

    } // End of class ParmItem
    #endregion // ParmItem

} // End of namespace Fed2
