/*
 * Holds an ordered list of ReinItem objects plus a current-index marker, and moves that state
 * between memory, log text and XML files. Items enter through Set, AddItem or the copy
 * constructor, each stored as a new ReinItem built from the one passed in, while the getters and
 * the indexer hand back the stored objects themselves. The finders scan from index 0 and return
 * the first match. ToXML and FromXML run XmlSerializer over the two public properties, and
 * WriteFile and ReadFile wrap them with a file, turning any failure into a false return. Tester
 * runs a build, find, remove, write and read cycle as a self-check.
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
public class ReinList
{

//------------------------------
// ReinList:Serialize:
//
// This section is the temporary local variable list. It normally will be externally synched with the list
// defined and initialized below at ReinList:PropertyAccess:, so these MUST BE EXACTLY THE SAME.
// And XMLsation only works if the return is IN THE SAME ORDER WITH EXACTLY THE SAME ELEMENTS.
//
// Note: there is no built-in serialization of a locally-defined collection, so I created a List.

    // Temporary variables for serialization
    //------------------------------
    // This section contains all the lists. 
    private List<ReinItem> mTheList;
    /// <summary>
    /// Index of the current item; -1 after Reset means none. Nothing here keeps it in range, so
    /// GetCurrentItem checks it on every call.
    /// </summary>
    private int mCurIdx;

    //------------------------------
    // ReinList:PropertyAccess:
    public List<ReinItem> TheListValue { get { return mTheList; } set { mTheList = value; } }
    /// <summary>
    /// XmlSerializer writes and reads only public members, so these two properties are what the XML
    /// holds; the private fields never appear in it directly.
    /// </summary>
    public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }

    //------------------------------
    // Index property with get and set
    [System.Xml.Serialization.XmlIgnore]
    public ReinItem this[int index]
    {
        // An index outside 0..Count-1 gives null instead of throwing, so a caller cannot tell a
        // bad index from a stored null.
        get
        {
            if (index < 0 || index >= mTheList.Count)
            {
                return (null);
            }

            return (mTheList[index]);
        }
        // An index outside the range is ignored silently. The value is stored as given, not
        // copied, unlike AddItem.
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
    // ReinList:CON:
    public ReinList()
    {
        // XmlSerializer needs this public parameterless constructor to build the object in
        // FromXML.
        Reset();
    }

    //-----------------------------------------
    //ReinList:Construct:
    public ReinList(List<ReinItem> aTheList, int aCurIdx)
    {
        // The list passed in is not kept; its items are copied into a fresh list by Set.
        Set(aTheList, aCurIdx);
    }


    //-----------------------------------------
    //ReinList:Construct:
    public ReinList(ReinList aItem)
    {
        // Copies items and current index from another ReinList, so later changes to either list do
        // not add or remove items in the other.
        Set(aItem);
    }

    //---------------------------------------
    // fltsys:ReinList:Reset:
    public void Reset()
    {
        // Gives an empty list with no current item, which every method that reads mTheList.Count
        // relies on.
        mTheList = new List<ReinItem>();
        mCurIdx = -1;
    }

    //---------------------------------------
    // fltsys:ReinList:Set:
    public void Set(List<ReinItem> aTheList, int aCurIdx)
    {
        // A new list is built each time, so the caller's list object is never shared. aCurIdx is
        // taken as is, even if out of range.
        mTheList = new List<ReinItem>();
        foreach (ReinItem item in aTheList)
        {
            mTheList.Add(new ReinItem(item));
        }
        mCurIdx = aCurIdx;
    }

    //---------------------------------------
    // fltsys:ReinList:Set:
    public void Set(ReinList aFrom)
    {
        // A null aFrom throws here, before mTheList is replaced.
        if (aFrom == null) throw new ArgumentNullException("aFrom");
        // Each item goes through the ReinItem constructor, so this list holds different ReinItem
        // objects from aFrom.
        mTheList = new List<ReinItem>();
        foreach (ReinItem item in aFrom.mTheList)
        {
            mTheList.Add(new ReinItem(item));
        }
        mCurIdx = aFrom.mCurIdx;
    }

    //---------------------------------------
    // fltsys:ReinList:AddItem:
    public void AddItem(ReinItem item)
    {
        // The stored object is new, so changing item afterwards does not change the list entry.
        mTheList.Add(new ReinItem(item));
    }

    //---------------------------------------
    // fltsys:ReinList:GetCount:
    public int GetCount()
    {
        return (mTheList.Count);
    }

    //---------------------------------------
    // fltsys:ReinList:GetItem:
    public ReinItem GetItem(int idx)
    {
        // Same range rule as the indexer getter: null for any index outside 0..Count-1.
        if (idx < 0 || idx >= mTheList.Count)
        {
            return (null);
        }

        return (mTheList[idx]);
    }

    //---------------------------------------
    // fltsys:ReinList:RemoveAt:
    public bool RemoveAt(int aIdx)
    {
        // Returns false without change for a bad index. mCurIdx is not shifted, so after removing
        // an item before it, the current index points one item further on.
        if (aIdx < 0 || aIdx >= mTheList.Count)
        {
            return (false);
        }

        mTheList.RemoveAt(aIdx);
        return (true);
    }


    /// <summary>
    /// Lets foreach run over a ReinList by pattern; items come out as object. Changing the list
    /// during the loop makes the underlying List enumerator throw.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        foreach (Object obj in mTheList)
            yield return obj;
    }

    //---
    // Local finders
    public int FindTurn(int aValue)
    {
        // Returns the index of the first item whose TurnValue equals aValue, or -1 when none does
        // or the list is empty.
        for (int index = 0; index < mTheList.Count; index++)
        {
            ReinItem temp = mTheList[index];
            if (temp.TurnValue == aValue)
            {
                return (index);
            }
        }
        return (-1);
    }

    /// <summary>
    /// Same scan as FindTurn but returns the item itself, or null.
    /// </summary>
    public ReinItem GetTurn(int aValue)
    {
        foreach (ReinItem temp in mTheList)
        {
            if (temp.TurnValue == aValue)
            {
                return (temp);
            }
        }
        return (null);
    }

    /// <summary>
    /// For a List&lt;String&gt; the == operator compares references, so only the very same list
    /// object matches, not one with equal lines.
    /// </summary>
    public int FindEventLines(List<String> aValue)
    {
        for (int index = 0; index < mTheList.Count; index++)
        {
            ReinItem temp = mTheList[index];
            if (temp.EventLinesValue == aValue)
            {
                return (index);
            }
        }
        return (-1);
    }

    public ReinItem GetEventLines(List<String> aValue)
    {
        foreach (ReinItem temp in mTheList)
        {
            if (temp.EventLinesValue == aValue)
            {
                return (temp);
            }
        }
        return (null);
    }

    /// <summary>
    /// Same first-match scan as FindTurn, comparing UnitsValue.
    /// </summary>
    public int FindUnits(UnitList aValue)
    {
        for (int index = 0; index < mTheList.Count; index++)
        {
            ReinItem temp = mTheList[index];
            if (temp.UnitsValue == aValue)
            {
                return (index);
            }
        }
        return (-1);
    }

    public ReinItem GetUnits(UnitList aValue)
    {
        foreach (ReinItem temp in mTheList)
        {
            if (temp.UnitsValue == aValue)
            {
                return (temp);
            }
        }
        return (null);
    }

    //---------------------------------------
    // fltsys:ReinList:GetCurrentItem:
    public ReinItem GetCurrentItem()
    {
        // Null both for -1 (no current item) and for an index left past the end, e.g. after
        // RemoveAt.
        if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
        {
            return (null);
        }

        return (mTheList[mCurIdx]);
    }

    //---------------------------------------
    // fltsys:ReinList:ToString:
    public static String CLASS_NAME = typeof(ReinList).ToString();
    /// <summary>
    /// Static so it can be called on a null reference, giving the text "null".
    /// </summary>
    public static string ToStringP(ReinList aValue)
    {
        if (aValue == null)
        {
            return ("null");
        }
        return (aValue.ToString());
    }

    /// <summary>
    /// Shows only the count, not the items; it checks mTheList for null because the TheListValue
    /// setter can store null.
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
    //ReinList:Logit:
    public void Logit(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    {
        String outstr = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
        logger.Log(aLevel, outstr);
    }

    //-------------------------------------------
    //ReinList:DetailToString:
    public String LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    {
        // Skips all string building when the logger would drop this level, returning an empty
        // string.
        if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
        {
            return ("");
        }

        StringBuilder sb = new StringBuilder();

        // MINIMUM is one line with no newline and no items, so a parent list can embed it as one
        // entry.
        if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
        {
            // MINIMUM should be only a few lines.
            sb.Append(aIndent + aHeader + " ReinList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
            return (sb.ToString());
        }

        // Other depths start with a newline so the block begins on its own line under the log
        // prefix.
        sb.AppendLine();
        sb.AppendLine(aIndent + aHeader + " ReinList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
        for (int index = 0; index < mTheList.Count; index++)
        {
            String outstr;
            // Each item is shown one depth lower: MAX stays MAX, FULL gives MODERATE, MODERATE
            // gives MINIMUM. Any other depth prints "unknown" for each item. Example: two items at
            // FULL give a blank line, the header, lines "[0]:" and "[1]:" indented four spaces at
            // MODERATE, then the end line.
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

        sb.Append(aIndent + "    End of ReinList");

        return (sb.ToString());
    }

    //-----------------------------------------
    //ReinList:XMLiser:
    public String ToXML()
    {
        // A new XmlSerializer is built per call; the whole object goes out through TheListValue
        // and CurIdxValue.
        try 
        {
            // From http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.aspx
            XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ReinList));
            using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
            {
                ser.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }
        catch (Exception ex)
        {
            logger.Error("ToXML: Exception '" + ex + "'");
            // Logs the error and rethrows wrapped with "ToXML", so callers see an Exception whose
            // inner one holds the cause.
            throw new Exception("ToXML", ex);
        }
    }

    //-----------------------------------------
    //ReinList:FromXML:
    public ReinList FromXML(String xml)
    {
        // Does not touch this object: it returns a new ReinList, or null for a null or empty
        // string.
        ReinList myList = null;
        if (xml != null && xml.Length > 0)
        {
            try
            {
                // From http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.aspx
                XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ReinList));
                myList = (ReinList)(ser.Deserialize(new StringReader(xml)));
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
    //ReinList:WriteFile:
    public bool WriteFile(String fileName)
    {
        // The StreamWriter constructor creates or overwrites the file before ToXML runs, so a
        // failing ToXML leaves an empty file and a false return.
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
    //ReinList:ReadFile:
    public bool ReadFile(String fileName)
    {
        // Any failure, from a missing file to bad XML, is logged at Info level and reported as
        // false.
        try
        {
            using StreamReader infile = new System.IO.StreamReader(fileName);
            String xml = infile.ReadToEnd();
            infile.Close();
            ReinList myList = FromXML(xml);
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

    //----------------------------------------------
    //ReinList:Tester:
    public static bool Tester()
    {
        // Uses a relative file name, so the file lands in the process's working directory and is
        // overwritten on each run.
        String testFilename = "testRein.xml";
        ReinList testList1;
        ReinList testList2;

        try
        {
            logger.Info("");
            // Current index 2 with a single item, so GetCurrentItem on this list would give null.
            testList1 = new ReinList(new List<ReinItem>(), 2);
            ReinItem item1 = ReinItem.BuildSample(1);
            testList1.AddItem(item1);

            logger.Info("Tester:2: 1 item list string=[" + testList1.ToString() + "]");

            // testList2 starts as a copy of testList1's one item and then gets two more, making
            // three.
            testList2 = new ReinList(testList1);
            ReinItem item2 = ReinItem.BuildSample(2);
            testList2.AddItem(item2);
            ReinItem item3 = ReinItem.BuildSample(3);
            testList2.AddItem(item3);

            testList2.Logit(LogLevel.Info, "", "Tester:3: List2:", IdLibrary.LogDocDepth.MAX);
        }
        catch (Exception ex)
        {
            logger.Error("Tester: Build list section got ex: " + ex);
            return (false);
        }

        try
        {

            testList2.Logit(LogLevel.Info, "", "Tester:4: created list:", IdLibrary.LogDocDepth.MAX);

            // The check passes only if no sample item has TurnValue -1.
            int foundIdx = testList2.FindTurn(-1);
            if (foundIdx >= 0)
            {
                logger.Info("Tester: FindTurn(-1) succeeded, returning false");
                return (false);
            }

            // The scan starts at 0 and item 0 matches its own turn, so this gives 0 unless an
            // earlier item shares the turn.
            foundIdx = testList2.FindTurn(testList2[0].TurnValue);
            if (foundIdx < 0)
            {
                logger.Info("Tester:5: FindTurn(list2[0].TurnValue) failed, returning false");
                return (false);
            }

            // Removing index 0 leaves two items; CurIdx stays 2, now past the end.
            bool retb = testList2.RemoveAt(foundIdx);
            if (!retb)
            {
                logger.Info("Tester:6: list2.RemoveAt(" + foundIdx + ") failed, returning false");
                return (false);
            }

            testList2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", IdLibrary.LogDocDepth.MINIMUM);
        }
        catch (Exception ex)
        {
            logger.Error("Tester: Build list section got ex: " + ex);
            return (false);
        }

        try
        {
            // Write the file and read it back in
            if (!testList2.WriteFile(testFilename))
            {
                logger.Info("Tester:7: list2 WriteFile(" + testFilename + ") failed, returning false");
                return (false);
            }

            // Reading into testList1 replaces its one item with the two written from testList2,
            // and its CurIdx becomes 2.
            bool retb = testList1.ReadFile(testFilename);
            if (!retb)
            {
                logger.Info("Tester:8: ReadFile(" + testFilename + ") failed, returning false");
                return (false);
            }

            testList1.Logit(LogLevel.Info, "", "Tester:9: Read " + testFilename + ":", IdLibrary.LogDocDepth.MAX);
        }
        catch (Exception ex)
        {
            logger.Error("Tester: Read/Write list section got ex: " + ex);
            return (false);
        }

        return (true);
    }


    //----------------------------
    //ReinList:BuildSample:
    public static ReinList BuildSample(int aValue)
    {
        ReinList sample;

        // CurIdx 1 makes the second of the three items current.
        sample = new ReinList(new List<ReinItem>(), 1);

        if (aValue == 1 || aValue == 2 || aValue == 3)
        {
            // test data
            ReinItem item = ReinItem.BuildSample(aValue);
            sample.AddItem(item);
            item = ReinItem.BuildSample(aValue);
            sample.AddItem(item);
            item = ReinItem.BuildSample(aValue);
            sample.AddItem(item);
        }
        else
        {
            // unset data
            ReinItem item = ReinItem.BuildSample(-1);
            sample.AddItem(item);
            item = ReinItem.BuildSample(-1);
            sample.AddItem(item);
            item = ReinItem.BuildSample(-1);
            sample.AddItem(item);
        }
        return (sample);
    }

    //----------------------------
    //ReinList:UpdateSample:
    public bool UpdateSample()
    {
        logger.Trace("UpdateSample:1:");
        
        // Items are updated in order and the loop stops at the first false, leaving earlier items
        // already updated. An empty list returns true.
        foreach (ReinItem item in mTheList)
        {
            if (!item.UpdateSample())
            {
                return (false);
            }
        }

        return (true);
    }
}
}
