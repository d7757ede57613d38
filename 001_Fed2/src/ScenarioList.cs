/*
 * Holds an ordered list of ScenarioItem objects with a current-index marker, the scenario
 * counterpart of ReinList with the same storage, copy, logging and XML file rules. Items are
 * copied on the way in through Set, AddItem and the copy constructor, while reads return the
 * stored objects. Finders compare an item's ScenParmValue, PlanetsValue, UnitsValue or
 * ReinforcementsValue and return the first match from index 0. ToXML and FromXML use XmlSerializer
 * over TheListValue and CurIdxValue, and WriteFile and ReadFile put that XML in a file, reporting
 * failure as false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using NLog;


namespace Fed2
{
// NOTE: this uses indices rather than enumerator because I was having trouble with a circular list,
// startin with null after a Next() call i.e the first Next() will not find a valid item. If I 
// call Reset() before that first call, I added another first item returned. I cannot allow
// Reset to add items. Perhaps there is a way, but this direct way seems easy enough.

[Serializable]
public class ScenarioList
{

//------------------------------
// ScenarioList:Serialize:
//
// This section is the temporary local variable list. It normally will be externally synched with the list
// defined and initialized below at ScenarioList:PropertyAccess:, so these MUST BE EXACTLY THE SAME.
// And XMLsation only works if the return is IN THE SAME ORDER WITH EXACTLY THE SAME ELEMENTS.
//
// Note: there is no built-in serialization of a locally-defined collection, so I created a List.

    // Temporary variables for serialization
    //------------------------------
    // This section contains all the lists. 
    private List<ScenarioItem> mTheList;
    /// <summary>
    /// Current scenario index, -1 when none is chosen. It is not checked when set, only when read
    /// by GetCurrentItem and GetCurScenario.
    /// </summary>
    private int mCurIdx;

    //------------------------------
    // ScenarioList:PropertyAccess:
    public List<ScenarioItem> TheListValue { get { return mTheList; } set { mTheList = value; } }
    /// <summary>
    /// These public properties are the whole XML form; the private fields are not written
    /// themselves.
    /// </summary>
    public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }

    //------------------------------
    // Index property with get and set
    [System.Xml.Serialization.XmlIgnore]
    public ScenarioItem this[int index]
    {
        // Out-of-range reads give null instead of an exception.
        get
        {
            if (index < 0 || index >= mTheList.Count)
            {
                return (null);
            }

            return (mTheList[index]);
        }
        // Out-of-range writes are dropped with no signal. In range, the given object is stored
        // itself, with no copy.
        set
        {
            if (index < 0 || index >= mTheList.Count)
            {
                return;
            }

            mTheList[index] = value;
        }
    }

    //------------------------------------------
    // ScenarioList:CON:
    public ScenarioList()
    {
        // The parameterless constructor is the one XmlSerializer calls when reading XML.
        Reset();
    }

    //-----------------------------------------
    //ScenarioList:Construct:
    public ScenarioList(List<ScenarioItem> aTheList, int aCurIdx)
    {
        // Items are copied into a new list; the caller's list object is not kept.
        Set(aTheList, aCurIdx);
    }


    //-----------------------------------------
    //ScenarioList:Construct:
    public ScenarioList(ScenarioList aItem)
    {
        // Both the items and the current index come from aItem.
        Set(aItem);
    }

    //---------------------------------------
    // fltsys:ScenarioList:Reset:
    public void Reset()
    {
        // Empty list and no current scenario; other methods expect mTheList to be non-null.
        mTheList = new List<ScenarioItem>();
        mCurIdx = -1;
    }

    //---------------------------------------
    // fltsys:ScenarioList:Set:
    public void Set(List<ScenarioItem> aTheList, int aCurIdx)
    {
        // aCurIdx is stored unchecked; a value past the end makes GetCurScenario return null.
        mTheList = new List<ScenarioItem>();
        foreach (ScenarioItem item in aTheList)
        {
            mTheList.Add(new ScenarioItem(item));
        }
        mCurIdx = aCurIdx;
    }

    //---------------------------------------
    // fltsys:ScenarioList:Set:
    public void Set(ScenarioList aFrom)
    {
        // A null aFrom throws here, before mTheList is replaced.
        if (aFrom == null) throw new ArgumentNullException("aFrom");
        // Rebuilds every item through the ScenarioItem constructor so the two lists do not share
        // item objects.
        mTheList = new List<ScenarioItem>();
        foreach (ScenarioItem item in aFrom.mTheList)
        {
            mTheList.Add(new ScenarioItem(item));
        }
        mCurIdx = aFrom.mCurIdx;
    }

    //---------------------------------------
    // fltsys:ScenarioList:AddItem:
    public void AddItem(ScenarioItem item)
    {
        // Stores a new ScenarioItem built from item, not item itself.
        mTheList.Add(new ScenarioItem(item));
    }

    //---------------------------------------
    // fltsys:ScenarioList:GetCount:
    public int GetCount()
    {
        return (mTheList.Count);
    }

    //---------------------------------------
    // fltsys:ScenarioList:GetItem:
    public ScenarioItem GetItem(int idx)
    {
        // Gives null for any index outside 0..Count-1.
        if (idx < 0 || idx >= mTheList.Count)
        {
            return (null);
        }

        return (mTheList[idx]);
    }

    //---------------------------------------
    // fltsys:ScenarioList:RemoveAt:
    public bool RemoveAt(int aIdx)
    {
        // Returns false and changes nothing for a bad index. mCurIdx is left as it was, so it may
        // now name a different scenario or none.
        if (aIdx < 0 || aIdx >= mTheList.Count)
        {
            return (false);
        }

        mTheList.RemoveAt(aIdx);
        return (true);
    }


    /// <summary>
    /// Supports foreach over the list, yielding each stored item as object. The list must not
    /// change during that loop.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        foreach (Object obj in mTheList)
            yield return obj;
    }

    //---
    // Local finders
    public int FindScenParm(ParmItem aValue)
    {
        // Index of the first item whose ScenParmValue equals aValue, or -1 when none does.
        for (int index = 0; index < mTheList.Count; index++ )
        {
            ScenarioItem temp = mTheList[index];
            if (temp.ScenParmValue == aValue)
            {
                return (index);
            }
        }
        return (-1);
    }

    /// <summary>
    /// Item form of FindScenParm: the first match, or null.
    /// </summary>
    public ScenarioItem GetScenParm(ParmItem aValue)
    {
        foreach (ScenarioItem temp in mTheList)
        {
            if (temp.ScenParmValue == aValue)
            {
                return (temp);
            }
        }
        return (null);
    }

    /// <summary>
    /// Same first-match scan, comparing PlanetsValue.
    /// </summary>
    public int FindPlanets(PlanetList aValue)
    {
        for (int index = 0; index < mTheList.Count; index++)
        {
            ScenarioItem temp = mTheList[index];
            if (temp.PlanetsValue == aValue)
            {
                return (index);
            }
        }
        return (-1);
    }

    public ScenarioItem GetPlanets(PlanetList aValue)
    {
        foreach (ScenarioItem temp in mTheList)
        {
            if (temp.PlanetsValue == aValue)
            {
                return (temp);
            }
        }
        return (null);
    }

    /// <summary>
    /// Same first-match scan, comparing UnitsValue.
    /// </summary>
    public int FindUnits(UnitList aValue)
    {
        for (int index = 0; index < mTheList.Count; index++)
        {
            ScenarioItem temp = mTheList[index];
            if (temp.UnitsValue == aValue)
            {
                return (index);
            }
        }
        return (-1);
    }

    public ScenarioItem GetUnits(UnitList aValue)
    {
        foreach (ScenarioItem temp in mTheList)
        {
            if (temp.UnitsValue == aValue)
            {
                return (temp);
            }
        }
        return (null);
    }

    /// <summary>
    /// ReinList defines no == operator, so this matches only the same ReinList object, not one with
    /// equal contents.
    /// </summary>
    public int FindReinforcements(ReinList aValue)
    {
        for (int index = 0; index < mTheList.Count; index++)
        {
            ScenarioItem temp = mTheList[index];
            if (temp.ReinforcementsValue == aValue)
            {
                return (index);
            }
        }
        return (-1);
    }

    /// <summary>
    /// Returns the first item holding that very ReinList object, or null.
    /// </summary>
    public ScenarioItem GetReinforcements(ReinList aValue)
    {
        foreach (ScenarioItem temp in mTheList)
        {
            if (temp.ReinforcementsValue == aValue)
            {
                return (temp);
            }
        }
        return (null);
    }

    //---------------------------------------
    // fltsys:ScenarioList:GetCurrentItem:
    public ScenarioItem GetCurrentItem()
    {
        // Null for -1 and for any index at or past Count.
        if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
        {
            return (null);
        }

        return (mTheList[mCurIdx]);
    }

    //---------------------------------------
    // fltsys:ScenarioList:ToString:
    public static String CLASS_NAME = typeof(ScenarioList).ToString();
    /// <summary>
    /// Static so a null list still prints as "null".
    /// </summary>
    public static string ToStringP(ScenarioList aValue)
    {
        if (aValue == null)
        {
            return ("null");
        }
        return (aValue.ToString());
    }

    /// <summary>
    /// Reports only the count and index; mTheList is checked for null because TheListValue can be
    /// set to null.
    /// </summary>
    public override string ToString()
    {
        return (
            "mTheList= " + ((mTheList == null) ? "null" : "(Cnt=" + mTheList.Count + ")") +
            ", mCurIdx=" + mCurIdx
            );
    }

    private static Logger logger = LogManager.GetCurrentClassLogger();

    //-------------------------------------------
    //ScenarioList:Logit:
    public void Logit(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    {
        String outstr = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
        logger.Log(aLevel, outstr);
    }

    //-------------------------------------------
    //ScenarioList:DetailToString:
    public String LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    {
        // Returns an empty string without building anything when the level is below the logger's
        // threshold.
        if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
        {
            return ("");
        }

        StringBuilder sb = new StringBuilder();

        // MINIMUM gives only the one-line header, which is what a parent log uses for a nested
        // list.
        if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
        {
            // MINIMUM should be only a few lines.
            sb.Append(aIndent + aHeader + " ScenarioList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
            return (sb.ToString());
        }

        sb.AppendLine();
        sb.AppendLine(aIndent + aHeader + " ScenarioList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
        for (int index = 0; index < mTheList.Count; index++)
        {
            String outstr;
            // Items print one level shallower than the list: FULL shows them at MODERATE, MODERATE
            // at MINIMUM, and MAX stays MAX. Any other depth gives "unknown" per item.
            switch (aDepth)
            {
                default:
                    outstr = ("unknown");
                    break;
                case IdLibrary.LogDocDepth.MAX:
                    outstr = mTheList[index].LogitDetailToString(aLevel, aIndent + "    ", "[" + index + "]:", aDepth);
                    break;
                case IdLibrary.LogDocDepth.FULL:
                    outstr = mTheList[index].LogitDetailToString(aLevel, aIndent + "    ", "[" + index + "]:", IdLibrary.LogDocDepth.MODERATE);
                    break;
                case IdLibrary.LogDocDepth.MODERATE:
                    outstr = mTheList[index].LogitDetailToString(aLevel, aIndent + "    ", "[" + index + "]:", IdLibrary.LogDocDepth.MINIMUM);
                    break;
            }
            sb.AppendLine(outstr);
        }

        // Closes the block at the same indentation as the items.
        sb.Append(aIndent + "    End of ScenarioList");

        return (sb.ToString());
    }

    //-----------------------------------------
    //ScenarioList:XMLiser:
    public String ToXML()
    {
        // Serializes the whole object through its public properties.
        try 
        {
            // From http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.aspx
            XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ScenarioList));
            using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
            {
                ser.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }
        catch (Exception ex)
        {
            logger.Error("ToXML: Exception '" + ex + "'");
            // The wrapper exception carries the original as its inner exception, after it has been
            // logged as an error.
            throw new Exception("ToXML", ex);
        }
    }

    //-----------------------------------------
    //ScenarioList:FromXML:
    public ScenarioList FromXML(String xml)
    {
        // Gives back a new ScenarioList and leaves this one as it is; null or empty input returns
        // null without parsing.
        ScenarioList myList = null;
        if (xml != null && xml.Length > 0)
        {
            try
            {
                // From http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.aspx
                XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ScenarioList));
                myList = (ScenarioList)(ser.Deserialize(new StringReader(xml)));
            }
            catch (Exception ex)
            {
                logger.Error("FromXML: Got exception '" + ex + "'");
                throw new Exception("FromXML", ex);
            }
        }
        return (myList);
    }

    //----------------------------------------
    //ScenarioList:WriteFile:
    public bool WriteFile(String fileName)
    {
        // Opening the StreamWriter empties an existing file first, so a later ToXML failure leaves
        // it empty and returns false.
        try
        {
            using StreamWriter outfile = new System.IO.StreamWriter(fileName);
            outfile.Write(ToXML());
            outfile.Close();
        }
        catch (Exception ex)
        {
            logger.Info("WriteFile: Got exception '" + ex + "'");
            return (false);
        }

        return (true);
    }

    //----------------------------------------
    //ScenarioList:ReadFile:
    public bool ReadFile(String fileName)
    {
        // Errors are logged at Info level and come back as false, never as an exception.
        try
        {
            using StreamReader infile = new System.IO.StreamReader(fileName);
            String xml = infile.ReadToEnd();
            infile.Close();
            ScenarioList myList = FromXML(xml);
            // An empty file makes FromXML return null. Set throws on that null before it changes
            // anything, so the throw lands in the catch with this list untouched. A
            // deserialization failure throws earlier, inside FromXML, and leaves it untouched too.
            Set(myList);
        }
        catch (Exception ex)
        {
            logger.Info("ReadFile: Got exception '" + ex + "'");
            return (false);
        }

        return (true);
    }

    //----------------
    //ScenarioList:GetCurScenario:
    public ScenarioItem GetCurScenario()
    {
        // Same result as GetCurrentItem: the item at mCurIdx, or null when the index is out of
        // range.
        if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
        {
            return (null);
        }

        return (mTheList[mCurIdx]);
    }
}
}
