/*
 * Bundles everything that makes up one scenario: parameters, alliances, working values, planets,
 * units and reinforcements. Constructors and Set build new container objects from the inputs using
 * each type's copy constructor. The item can be turned into a one-line summary or a nested log
 * text whose detail drops one level per layer. It can also be serialized as a whole to XML and
 * written to or read from a file, where reading replaces all six parts at once.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NLog;

namespace Fed2
{

// ========================================================================
/// <summary>
/// ScenarioItem: Item that has all the parameters for one scenario.
/// </summary>
[Serializable()] 
public class ScenarioItem
{
    public static string CLASS_NAME = typeof(ScenarioItem).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    #region Members
    // ---------------------------------------------------------------------
    private ParmItem mScenParm;
    private AllianceList mAllianceList;
    private WorkingValues mMiscVars;
    private PlanetList mPlanets;
    private UnitList mUnits;
    private ReinList mReinforcements;
    #endregion

    #region Accessors
    // ---------------------------------------------------------------------
    public ParmItem ScenParmValue
    {
        get { return mScenParm; }
        // Unlike Set, these property setters store the object passed in. XmlSerializer also uses
        // these getters and setters to write and rebuild each part.
        set { mScenParm = value; }
    }
    public AllianceList AllianceListValue
    {
        get { return mAllianceList; }
        set { mAllianceList = value; }
    }
    public WorkingValues MiscVarsValue
    {
        get { return mMiscVars; }
        set { mMiscVars = value; }
    }
    public PlanetList PlanetsValue
    {
        get { return mPlanets; }
        set { mPlanets = value; }
    }
    public UnitList UnitsValue
    {
        get { return mUnits; }
        set { mUnits = value; }
    }
    public ReinList ReinforcementsValue
    {
        get { return mReinforcements; }
        set { mReinforcements = value; }
    }
    #endregion

    #region Create
    // ---------------------------------------------------------------------
    public ScenarioItem()
    {
		// Starts with a new empty object in every part, so none of the six parts is null.
		Reset();
    }
    public ScenarioItem(ParmItem aScenParm, AllianceList aAllList, WorkingValues aMiscVars, PlanetList aPlanets, UnitList aUnits, ReinList aReinforcements)
    {
        Set(aScenParm, aAllList, aMiscVars, aPlanets, aUnits, aReinforcements);
    }
    public ScenarioItem(ScenarioItem aItem)
    {
        Set(aItem);
    }
    #endregion

    #region Setters
    // ---------------------------------------------------------------------
    public void Reset()
    {
        // Discards the current parts for new defaults; objects obtained earlier through the
        // getters are no longer part of this item.
        mScenParm = new ParmItem();
        mAllianceList = new AllianceList();
        mMiscVars = new WorkingValues();
        mPlanets = new PlanetList();
        mUnits = new UnitList();
        mReinforcements = new ReinList();
    }
    public void Set(ParmItem aScenParm, AllianceList aAllList, WorkingValues aMiscVars, PlanetList aPlanets, UnitList aUnits, ReinList aReinforcements)
    {
        // Builds new container objects through each type's copy constructor rather than keeping
        // the references passed in.
        mScenParm = new ParmItem(aScenParm);
        mAllianceList = new AllianceList(aAllList);
        mMiscVars = new WorkingValues(aMiscVars);
        mPlanets = new PlanetList(aPlanets);
        mUnits = new UnitList(aUnits);
        mReinforcements = new ReinList(aReinforcements);
    }
    public void Set(ScenarioItem aFrom)
    {
        // aFrom must not be null; ReadFile relies on the exception raised here to report an empty
        // or unreadable file as a failure.
        mScenParm = new ParmItem(aFrom.mScenParm);
        mAllianceList = new AllianceList(aFrom.mAllianceList);
        mMiscVars = new WorkingValues(aFrom.mMiscVars);
        mPlanets = new PlanetList(aFrom.mPlanets);
        mUnits = new UnitList(aFrom.mUnits);
        mReinforcements = new ReinList(aFrom.mReinforcements);
    }
    #endregion

    #region Console
    // ---------------------------------------------------------------------
    public static string ToStringP(ScenarioItem aValue)
    {
        // Null-safe wrapper for logging an item that may be missing.
        if (aValue == null) return "null";
        return aValue.ToString();
    }
    public override string ToString()
    {
        // Only the counts are shown; the parameters are reported only as set or null.
        return
            "mScenParm= " + ((mScenParm == null) ? "null" : "set") +
            ", mAllianceList cnt=" + mAllianceList.GetCount() + 
            ", mPlanets= " + ((mPlanets == null) ? "null" : "(Cnt=" + mPlanets.GetCount() + ")") +
            ", mUnits= " + ((mUnits == null) ? "null" : "(Cnt=" + mUnits.GetCount() + ")") +
            ", mReinforcements= " + ((mReinforcements == null) ? "null" : "(Cnt=" + mReinforcements.GetCount() + ")")
            ;            
    }
    #endregion

    #region Logging
    // ---------------------------------------------------------------------
    public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
        string wkDoc = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
        logger.Log(aLevel, wkDoc);
    }
    //
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
        // Returns the empty string when the logger would drop this level, so no text is built.
        if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) { return ""; }
        StringBuilder wkDoc = new StringBuilder();
        // MINIMUM gives only the one-line ToString summary; the parts below are expanded only at
        // the deeper levels.
        if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
        {
            wkDoc.Append(aIndent + aHeader + " " + ToString());
            return wkDoc.ToString();
        }
        //
        wkDoc.AppendLine(aIndent + aHeader + " ScenarioItem (" + aDepth + "):");
        wkDoc.AppendLine();
        if ( mScenParm == null )
        {
            wkDoc.Append(aIndent + "    mScenParm is null or empty");
        }
        else
        {
            wkDoc.AppendLine(aIndent + "    mScenParm:");
            String logText;
            // Each nested part is logged one level lower than this item: MAX stays MAX, FULL
            // becomes MODERATE and MODERATE becomes MINIMUM. So a FULL log of the scenario shows
            // each planet at MODERATE detail.
            switch (aDepth)
            {
                case IdLibrary.LogDocDepth.MAX:
                    logText = mScenParm.LogitDetailToString(aLevel, aIndent + "    ", "", aDepth);
                    break;
                case IdLibrary.LogDocDepth.FULL:
                    logText = mScenParm.LogitDetailToString(aLevel, aIndent + "    ", "", IdLibrary.LogDocDepth.MODERATE);
                    break;
                case IdLibrary.LogDocDepth.MODERATE:
                    logText = mScenParm.LogitDetailToString(aLevel, aIndent + "    ", "", IdLibrary.LogDocDepth.MINIMUM);
                    break;
                // Reached by any depth value not named above; MINIMUM has already returned
                // earlier.
                default:
                    logText = "unknown";
                    break;
            }
            wkDoc.AppendLine(logText);

        }
        if (mAllianceList == null)
        {
            wkDoc.Append(aIndent + "    mAllianceList is null or empty");
        }
        else
        {
            wkDoc.AppendLine(aIndent + "    mAllianceList:");
            String logText;
            // Same depth step-down as for the parameters.
            switch (aDepth)
            {
                case IdLibrary.LogDocDepth.MAX:
                    logText = mAllianceList.LogitDetailToString(aLevel, aIndent + "    ", "", aDepth);
                    break;
                case IdLibrary.LogDocDepth.FULL:
                    logText = mAllianceList.LogitDetailToString(aLevel, aIndent + "    ", "", IdLibrary.LogDocDepth.MODERATE);
                    break;
                case IdLibrary.LogDocDepth.MODERATE:
                    logText = mAllianceList.LogitDetailToString(aLevel, aIndent + "    ", "", IdLibrary.LogDocDepth.MINIMUM);
                    break;
                default:
                    logText = "unknown";
                    break;
            }
            wkDoc.AppendLine(logText);

        }
        // WorkingValues is written with its own LogitToString and no indent, at whatever detail
        // that method chooses.
        wkDoc.Append(mMiscVars.LogitToString(aLevel, "", "  WorkingValues:"));
        wkDoc.AppendLine();
        // A null or zero-count list gets a single placeholder line; the AppendLine after the block
        // ends that line.
        if( mPlanets == null || mPlanets.GetCount() < 1 )
        {
            wkDoc.Append(aIndent + "    mPlanets is null or empty");
        }
        else
        {
            wkDoc.AppendLine(aIndent + "    mPlanets (Count=" + mPlanets.GetCount() + "):");
            // Each planet is labelled with its list index, "[0]:", "[1]:" and so on, and uses the
            // same depth step-down.
            for( int i=0; i < mPlanets.GetCount(); i++ )
            {
                String logText;
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        logText = mPlanets[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        logText = mPlanets[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        logText = mPlanets[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default:
                        logText = "unknown";
                        break;
                }
                wkDoc.AppendLine(logText);

            }
        }
        wkDoc.AppendLine();
        // Units follow the same pattern as planets: placeholder when null or empty, otherwise one
        // indexed entry each.
        if( mUnits == null || mUnits.GetCount() < 1 )
        {
            wkDoc.Append(aIndent + "    mUnits is null or empty");
        }
        else
        {
            wkDoc.AppendLine(aIndent + "    mUnits (Count=" + mUnits.GetCount() + "):");
            for( int i=0; i < mUnits.GetCount(); i++ )
            {
                String logText;
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        logText = mUnits[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        logText = mUnits[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        logText = mUnits[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default:
                        logText = "unknown";
                        break;
                }
                wkDoc.AppendLine(logText);

            }
        }
        wkDoc.AppendLine();
        // Reinforcements follow the same pattern as planets and units.
        if( mReinforcements == null || mReinforcements.GetCount() < 1 )
        {
            wkDoc.Append(aIndent + "    mReinforcements is null or empty");
        }
        else
        {
            wkDoc.AppendLine(aIndent + "    mReinforcements (Count=" + mReinforcements.GetCount() + "):");
            for( int i=0; i < mReinforcements.GetCount(); i++ )
            {
                String logText;
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        logText = mReinforcements[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        logText = mReinforcements[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        logText = mReinforcements[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default:
                        logText = "unknown";
                        break;
                }
                wkDoc.AppendLine(logText);

            }
        }
        // The closing marker makes the end of a long multi-line scenario easy to spot in the log.
        wkDoc.AppendLine(aIndent + "    End of ScenarioItem");
        return wkDoc.ToString();
    }
    #endregion

    #region XML_Storage
    // ---------------------------------------------------------------------
    public string ToXML()
    {
        try
        {
            // Serializes the whole nested graph through the public properties, so every part must
            // itself be XML-serializable.
            XmlSerializer xml = new XmlSerializer(typeof(ScenarioItem));
            using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
            {
                xml.Serialize(textWriter, this);
                return textWriter.ToString();

            } //using StringWriter

        } //try
        catch (Exception e)
        {
            logger.Error("ToXML: Exception '" + e + "'");
            // Logged at Error and rethrown wrapped with the message "ToXML", the original
            // exception as the inner exception.
            throw new Exception("ToXML", e);
        } //
    }
    //
    public ScenarioItem FromXML(string xml)
    {
        // Returns a new item, or null for null or empty text; this instance is left untouched.
        ScenarioItem item = null;
        if (xml != null && xml.Length > 0)
        {
            try
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(ScenarioItem));
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are refused and no resolver is set, so parsing does not load external
                // resources.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
                {
                    item = (ScenarioItem)xmlSer.Deserialize(reader);
                }
            } //try
            catch (Exception e)
            {
                logger.Error("FromXML: Got exception '" + e + "'");
                throw new Exception("FromXML", e);
            } //catch
        } //
        return item;
    }
    #endregion

    #region File_Storage
    // ---------------------------------------------------------------------
    public bool WriteFile(string fileName)
    {
        try
        {
            using StreamWriter SW = new StreamWriter(fileName);
            // The XML is built before writing; if ToXML throws, the catch below reports false.
            SW.Write(ToXML());
            SW.Close();

        } //try
        catch (Exception e)
        {
            // Errors are logged at Info and turned into false; callers must check the result.
            logger.Info("WriteFile: Got exception '" + e + "'");
            return false;
        } //catch

        return true;
    }
    //
    public bool ReadFile(string fileName)
    {
        try
        {
            using StreamReader SR = new StreamReader(fileName);
            string xmlText = SR.ReadToEnd();
            SR.Close();
            //
            ScenarioItem data = FromXML(xmlText);
            // An empty file yields null from FromXML, so Set throws and the method returns false.
            // After a failed read the existing parts remain as they were.
            Set(data);

        } //try
        catch (Exception e)
        {
            logger.Info("ReadFile: Got exception '" + e + "'");
            return false;
        } //catch

        return true;
    }
    #endregion

} // class ScenarioItem


} // namespace Fed2
