/*
 * Holds two kinds of game data: a turn event with its turn number, text lines, units, event type
 * and a new-value string, and an ordered list of planets with a current index and linear lookups
 * by each planet field. Both classes follow the same pattern: Reset gives the empty state, Set
 * copies from arguments or another object into fresh container objects, and ToString and Logit
 * render summaries at a chosen depth. ToXML and FromXML round-trip an object through XmlSerializer
 * as a string, and WriteFile and ReadFile wrap that around a file. ReadFile deserializes into a
 * temporary object and then copies it in through Set. Tester and BuildSample drive these paths
 * with sample data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NLog;
using MidaRo.ScLib;





namespace Fed2 {
#region ReinItem

  /// <summary>
  /// One turn event. Reset marks an unset item with turn -1, an INVALID event type and an empty new
  /// value, and it starts with empty line and unit containers.
  /// </summary>
  [Serializable]
  public class ReinItem {
    /// <summary>
    /// Holds the full type name, Fed2.ReinItem. It is static, so XmlSerializer does not write it.
    /// </summary>
    public static string CLASS_NAME = typeof(ReinItem).ToString();
    /// <summary>
    /// One NLog logger named after this class, shared by every instance; both Logit and the
    /// LogitDetailToString level check use it.
    /// </summary>
    static Logger logger = LogManager.GetCurrentClassLogger();

    //Constructors:

    public
    ReinItem() { Reset(); }

    /// <summary>
    /// Goes through Set, so the item gets its own event-line list and a new UnitList built from
    /// aUnits rather than the caller's objects.
    /// </summary>
    public
    ReinItem(int aTurn, List<string> aEventLines, UnitList aUnits,
               EventType aEventType, string aNewValue) {
      Set(aTurn, aEventLines, aUnits, aEventType, aNewValue);
    }

    /// <summary>
    /// Copy constructor built on Set(ReinItem); a null argument throws a NullReferenceException at
    /// the first field read.
    /// </summary>
    public
    ReinItem(ReinItem aItem) { Set(aItem); }

    //Properties:

    private int mTurn;
    /// <summary>
    /// Public read/write properties such as this one are what XmlSerializer writes and reads back,
    /// so renaming one changes the XML element names.
    /// </summary>
    public int TurnValue {
      get { return mTurn; }
      set { mTurn = value; }
    }

    /// <summary>
    /// INVALID is the value Reset stores. BuildSample uses the other three values.
    /// </summary>
    public enum EventType { REINFORCEMENT, CONTROLLER, RECHARGE, INVALID }

    private List<String> mEventLines;
    /// <summary>
    /// The getter returns the stored list itself, not a copy, so callers that add lines change this
    /// item directly.
    /// </summary>
    public List<String> EventLinesValue {
      get { return mEventLines; }
      set { mEventLines = value; }
    }

    private UnitList mUnits;
    public UnitList UnitsValue {
      get { return mUnits; }
      set { mUnits = value; }
    }

    private EventType mEventType;
    public EventType EventTypeValue {
      get { return mEventType; }
      set { mEventType = value; }
    }

    private string mNewValue;
    public string NewValueValue {
      get { return mNewValue; }
      set { mNewValue = value; }
    }

    public void
    Reset() {
      // A turn of -1 marks an item that has not been set. The new containers mean a reset item
      // never has null lists.
      mTurn       = -1;
      mEventLines = new List<String>();
      mUnits      = new UnitList();
      mEventType  = EventType.INVALID;
      mNewValue   = "";
    }

    public void
    Set(int aTurn, List<string> aEventLines, UnitList aUnits,
        EventType aEventType, string aNewValue) {
      mTurn       = aTurn;
      // Copying into a new List keeps later changes to the caller's list out of this item. A null
      // aEventLines makes the List constructor throw ArgumentNullException, after mTurn has
      // already been assigned.
      mEventLines = new List<string>(aEventLines);
      mUnits      = new UnitList(aUnits);
      mEventType  = aEventType;
      mNewValue   = aNewValue;
    }

    public void
    Set(ReinItem aFrom) {
      // Reads the private fields of aFrom directly. A null aFrom throws here before any field of
      // this item changes.
      mTurn       = aFrom.mTurn;
      mEventLines = new List<string>(aFrom.mEventLines);
      mUnits      = new UnitList(aFrom.mUnits);
      mEventType  = aFrom.mEventType;
      mNewValue   = aFrom.mNewValue;
    }

    /// <summary>
    /// Null-tolerant wrapper, so log lines can print an item reference that may be null.
    /// </summary>
    public static string
    ToStringP(ReinItem aValue) {
      if (aValue == null) {
        return "null";
      }
      else {
        return aValue.ToString();
      }
    }

    public override string
    ToString() {
      // For turn 3, two event lines, four units, CONTROLLER and "3" this gives: mTurn=3,
      // mEventLines= (Cnt=2), mUnits= (Cnt=4), EventType=CONTROLLER, NewValue='3'.
      return "mTurn=" + mTurn +
        ", mEventLines= " + (mEventLines == null ?
                             "null" :
                             "(Cnt=" + mEventLines.Count + ")") +
        ", mUnits= " + (mUnits != null ?
                        "(Cnt=" + mUnits.GetCount() + ")" + ", EventType=" +
                        mEventType.ToString() + ", NewValue='" + mNewValue + "'" :
                        "null");
    }

    /// <summary>
    /// Builds the text through LogitDetailToString and sends it to the class logger at the same
    /// level.
    /// </summary>
    public void
    Logit(NLog.LogLevel aLevel, string aIndent, string aHeader,
          IdLibrary.LogDocDepth aDepth) {
      string temp = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, temp);
    }

    public string
    LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader,
                        IdLibrary.LogDocDepth aDepth) {
      // Skips all string building when the logger would drop this level anyway, and returns an
      // empty string.
      if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
        return "";
      }

      System.Text.StringBuilder lXmlSb = new System.Text.StringBuilder();

      // MINIMUM gives one line with no trailing newline: indent, header, then the ToString
      // summary.
      if (aDepth == IdLibrary.LogDocDepth.MINIMUM) {
        lXmlSb.Append(aIndent + aHeader + " " + ToString());
        return lXmlSb.ToString();
      }

      //No asked for MINIMUM, so it's something with more depth:

      lXmlSb.AppendLine(aIndent + aHeader + " ReinItem (" + aDepth + "):");
      lXmlSb.AppendLine(aIndent + "    mTurn=" + mTurn +
                        ", EventType=" + mEventType.ToString() + ", NewValue='" +
                        mNewValue + "'");
      lXmlSb.AppendLine();

      // Event lines are rendered by ScUtility.LogStringListToString with four extra spaces of
      // indent.
      if (mEventLines == null || mEventLines.Count < 1) {
        lXmlSb.Append(aIndent + "    mEventLines is null or empty");
      }
      else {
        lXmlSb.AppendLine(MidaRo.ScLib.ScUtility.
                        LogStringListToString(logger, aLevel, aIndent + "    ",
                                              "mEventLines:", mEventLines));
      }
      lXmlSb.AppendLine();

      if (mUnits == null || mUnits.GetCount() < 1) {
        lXmlSb.Append(aIndent + "    mUnits is null or empty");
      }
      else {
        lXmlSb.AppendLine(aIndent + "    mUnits (Count=" + mUnits.GetCount() +
                          "):");
        // Each unit gets its index as header and four more spaces of indent. The depth passed down
        // shrinks by one step for FULL and MODERATE, so output stays bounded.
        for (int i = 0; i < mUnits.GetCount(); i++) {
          string liStr;
          switch (aDepth) {
            case IdLibrary.LogDocDepth.MAX:
              // Logit with (aDepth) depth on my items and an index for
              // the created item:
              liStr = mUnits[i].LogitDetailToString(aLevel, aIndent + "    ",
                                                     "[" + i + "]:", aDepth);
              break;

            case IdLibrary.LogDocDepth.FULL:
              // Logit with MODERATE depth on my items and an index for
              // the created item:
              liStr = mUnits[i].
                LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:",
                                    IdLibrary.LogDocDepth.MODERATE);
              break;

            case IdLibrary.LogDocDepth.MODERATE:
              // Logit with MINIMUM depth on my items and an index for
              // the created item:
              liStr = mUnits[i].
                LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:",
                                    IdLibrary.LogDocDepth.MINIMUM);
              break;

            // Any depth other than MAX, FULL and MODERATE writes the word unknown for each unit.
            default:
              liStr = "unknown";
              break;
          }
          lXmlSb.AppendLine(liStr);
        }
      }

      lXmlSb.AppendLine(aIndent + "    End of ReinItem");
      return lXmlSb.ToString();
    }

    public string
    ToXML() {
      try {
        // Serializes the public properties to an XML string. Any failure is logged and rethrown
        // wrapped in an Exception with the message ToXML.
        XmlSerializer x = new XmlSerializer(typeof(ReinItem));
        using (StringWriter xmlTW = new IdLibrary.Utf8StringWriter()) {
          x.Serialize(xmlTW, this);
          return xmlTW.ToString();
        }
      }
      catch (Exception x) {
        logger.Error("ToXML: Exception '" + x + "'");
        throw new Exception("ToXML", x);
      }
    }

    public ReinItem
    FromXML(string xml) {
      // Does not touch this object; it returns a newly deserialized item. Null or empty input
      // returns null, and parse errors are logged and rethrown wrapped.
      ReinItem retValue = null;

      if (xml != null && xml.Length > 0) {
        try {
          XmlSerializer x = new XmlSerializer(typeof(ReinItem));
          retValue        = (ReinItem)x.Deserialize(new StringReader(xml));
        }
        catch (Exception x) {
          logger.Error("FromXML: Got exception '" + x + "'");
          throw new Exception("FromXML", x);
        }
      }

      return retValue;
    }

    /// <summary>
    /// Overwrites fileName with the ToXML text. Every exception, including the wrapped ToXML one,
    /// is logged at Info and turned into a false return.
    /// </summary>
    public bool
    WriteFile(string fileName) {
      try {
        using StreamWriter tw = new StreamWriter(fileName);
        tw.Write(ToXML());
        tw.Close();
      }
      catch (Exception ex) {
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
      }

      return true;
    }

    public bool
    ReadFile(string fileName) {
      try {
        using StreamReader tr = new StreamReader(fileName);
        string xml = tr.ReadToEnd();
        tr.Close();

        // FromXML returns null for an empty file, and Set then fails at its first read, so every
        // field keeps its old value and the catch below returns false.
        ReinItem temp = this.FromXML(xml);
        this.Set(temp);
      }
      catch (Exception ex) {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }

      return true;
    }

    // Test function for class. Returns true on success and false on failure.
    public static bool
    Tester() {
      // The test file is written relative to the current working directory. Success means each
      // step ran without error or a false return; contents are not compared.
      string testFileName = "testRein.xml";
      logger.Info("");

      logger.Info("Tester:1:");
      ReinItem ri1;
      ReinItem ri2;
      ReinItem ri3;
      try {
        ri1     = new ReinItem();
        ri2     = ReinItem.BuildSample(1);
        // ri3 is copied from ri2 and then given turn 2, which exercises the copy constructor and
        // shows that changing the copy leaves ri2 at turn 1.
        ri3     = new ReinItem(ri2);
        ri3.TurnValue = 2;
      }
      catch (System.Exception ex) {
        logger.Error("Tester: Constructor test got ex: " + ex);
        return false;
      }

      try {
        logger.Info("Tester: ToStringP(ri2)=[" + ReinItem.ToStringP(ri2) + "]");
        logger.Info("");

        ri2.Logit(NLog.LogLevel.Info, "", "Tester: Logit without indent:",
                  IdLibrary.LogDocDepth.MAX);
        ri3.Logit(NLog.LogLevel.Info, "   ", "Tester: Logit with indent:",
                  IdLibrary.LogDocDepth.MINIMUM);
      }
      catch (System.Exception ex) {
        logger.Error("Tester: Logit test got ex: " + ex);
        return false;
      }
      try {
        logger.Info("");

        if (!ri2.WriteFile(testFileName)) {
          logger.Info("Tester: WriteFile(" + testFileName +
                      ") failed, returning false");
          return false;
        }

        // Reads what ri2 wrote into the default ri1, so ri1 should afterwards log like ri2: turn
        // 1, RECHARGE, new value 1.
        bool result = ri1.ReadFile(testFileName);
        if (!result) {
          logger.Info("Tester: Read " + testFileName +
                      " failed, returning false");
          return false;
        }

        ri1.Logit(NLog.LogLevel.Info, "", "Tester: Read " + testFileName + ":",
                  IdLibrary.LogDocDepth.MAX);
      }
      catch (System.Exception ex) {
        logger.Error("Tester: Read/Write test got ex: " + ex);
        return false;
      }
      logger.Info("Tester: tests completed successfully");

      return true;
    }

    // Build sample data.  If aValue == -1 build an empty/default object, otherwise
    // it should build a sample object
    public static ReinItem
    BuildSample(int aValue) {
      // Values 1, 2 and 3 give turn N, one line eventlineN, a UnitList built from
      // UnitList.BuildSample(N) and new value "N". Value 2 gives REINFORCEMENT, for example. Any
      // other value, such as -1 or 0, gives the reset item.
      logger.Info("BuildSample: aValue='" + aValue + "'");

      ReinItem retItem;
      if (aValue == 1) {
        int aTurn = 1;
        List<string> aEventLines = new List<string>();
        aEventLines.Add("eventline1");

        UnitList aUnits = new UnitList(UnitList.BuildSample(aValue));
        EventType aEventType = ReinItem.EventType.RECHARGE;
        string aNewValue = "1";

        retItem = new ReinItem(aTurn, aEventLines, aUnits, aEventType, aNewValue);
      }
      else if (aValue == 2) {
        int aTurn = 2;
        List<string> aEventLines = new List<string>();
        aEventLines.Add("eventline2");

        UnitList aUnits = new UnitList(UnitList.BuildSample(aValue));
        EventType aEventType = ReinItem.EventType.REINFORCEMENT;
        string aNewValue = "2";

        retItem = new ReinItem(aTurn, aEventLines, aUnits, aEventType, aNewValue);
      }
      else if (aValue == 3) {
        int aTurn = 3;
        List<string> aEventLines = new List<string>();
        aEventLines.Add("eventline3");

        UnitList aUnits = new UnitList(UnitList.BuildSample(aValue));
        EventType aEventType = ReinItem.EventType.CONTROLLER;
        string aNewValue = "3";

        retItem = new ReinItem(aTurn, aEventLines, aUnits, aEventType, aNewValue);
      }
      else {
        retItem = new ReinItem();
      }

      return retItem;
    }

    // Updates the existing sample data in public way.
    public bool
    UpdateSample() {
      // Changes only the turn, to 2, and always reports success.
      logger.Info("UpdateSample:1: mTurn = 2");
      mTurn = 2;
      return true;
    }

  }; //End of class ReinItem

#endregion ReinItem


#region PlanetList

  /// <summary>
  /// Ordered planets plus a current index. The index is stored separately: Reset sets it to -1, and
  /// AddItem and RemoveAt never change it.
  /// </summary>
  [Serializable]
  public class PlanetList {
    public static string CLASS_NAME = typeof(PlanetList).ToString();
    static Logger logger = LogManager.GetCurrentClassLogger();

    //Constructors:

    public PlanetList() { Reset(); }

    /// <summary>
    /// Goes through Set, so each PlanetItem in aTheList is replaced by a new PlanetItem built from
    /// it; a null aTheList throws from the foreach.
    /// </summary>
    public
    PlanetList(List<PlanetItem> aTheList, int aCurIdx) {
      Set(aTheList, aCurIdx);
    }

    public PlanetList(PlanetList aItem) { Set(aItem); }

    /// <summary>
    /// Out-of-range reads return null instead of throwing, and out-of-range writes are silently
    /// ignored. In-range reads return the stored item itself.
    /// </summary>
    [XmlIgnore]
    public PlanetItem this[int index] {
      get {
        if (index < 0 || index >= mTheList.Count) {
          return null;
        }
        else {
          return mTheList[index];
        }
      }

      set {
        if (index >= 0 && index < mTheList.Count) {
          mTheList[index] = value;
        }
      }
    }

    // ********** Begin Properties **********

    private List<PlanetItem> mTheList;
    /// <summary>
    /// Returns the stored list itself, so changes made through it bypass the copying done by
    /// AddItem and Set.
    /// </summary>
    public List<PlanetItem> TheListValue {
      get { return mTheList; }
      set { mTheList = value; }
    }

    private int mCurIdx;
    /// <summary>
    /// No range check is made here; readers such as GetCurrentItem check it against the list count.
    /// </summary>
    public int CurIdxValue {
      get { return mCurIdx; }
      set { mCurIdx = value; }
    }

    // ********** End Properties ********** 

    //Reset to empty
    public void
    Reset() {
      mTheList = new List<PlanetItem>();
      mCurIdx  = -1;
    }

    public void
    Set(List<PlanetItem> aTheList, int aCurIdx) {
      // Builds a new list so the new items are never shared with the caller's list.
      mTheList = new List<PlanetItem>();
      foreach (var item in aTheList) {
        mTheList.Add(new PlanetItem(item));
      }
      mCurIdx = aCurIdx;
    }

    public void
    Set(PlanetList aFrom) {
      // The explicit null check throws before mTheList is replaced, so a failed call leaves this
      // list unchanged.
      if (aFrom == null) throw new ArgumentNullException("aFrom");
      mTheList = new List<PlanetItem>();
      foreach (var item in aFrom.mTheList) {
        mTheList.Add(new PlanetItem(item));
      }
      mCurIdx = aFrom.mCurIdx;
    }

    /// <summary>
    /// Stores a new PlanetItem built from the argument, not the argument itself, so later changes
    /// to the caller's item do not show in the list.
    /// </summary>
    public void
    AddItem(PlanetItem item) {
      mTheList.Add(new PlanetItem(item));
    }

    public int
    GetCount() { return mTheList.Count; }

    /// <summary>
    /// Same bounds rule as the indexer's getter: -1 or a value at or past the count returns null.
    /// </summary>
    public PlanetItem
    GetItem(int idx) {
      if (idx < 0 || idx >= mTheList.Count) {
        return null;
      }
      else {
        return mTheList[idx];
      }
    }

    /// <summary>
    /// Returns false rather than throwing on a bad index. Later items shift down by one, and
    /// mCurIdx is left as it was.
    /// </summary>
    public bool
    RemoveAt(int aIdx) {
      if (aIdx < 0 || aIdx >= mTheList.Count) {
        return false;
      }
      mTheList.RemoveAt(aIdx);
      return true;
    }
    
    // Iterator/enumerator for mTheList
    public System.Collections.IEnumerator
    GetEnumerator() {
      // Non-generic enumerator, so foreach over a PlanetList yields object values; the loop
      // variable's declared type supplies the cast. Adding or removing items during the loop makes
      // the List enumerator throw.
      foreach (var item in mTheList) {
        yield return item;
      }
    }

    // Returns index of first item with the given id value or -1 if not
    // found
    public int
    FindId(int aValue) {
      // Linear scan, so with duplicate ids the lowest index wins.
      for (int i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        if (listItem.IdValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    // Returns first item with the given id value or null if not found
    public PlanetItem
    GetId(int aValue) {
      // Like FindId but returns the stored item itself, or null when nothing matches.
      foreach (var item in mTheList) {
        if (item.IdValue == aValue) {
          return item;
        }
      }
      return null;
    }

    // methods to find and get items in the sample list by name
    public int
    FindName(string aValue) {
      for (var i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        // String == compares values, ordinal and case-sensitive, so "Vega" does not match "vega".
        if (listItem.NameValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    public PlanetItem
    GetName(string aValue) {
      foreach (var item in mTheList) {
        if (item.NameValue == aValue) {
          return item;
        }
      }
      return null;
    }

    public int
    FindSz(PlanetItem.ColonySize aValue) {
      for (var i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        if (listItem.SzValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    public PlanetItem
    GetSz(PlanetItem.ColonySize aValue) {
      foreach (var item in mTheList) {
        if (item.SzValue == aValue) {
          return item;
        }
      }
      return null;
    }

    public int
    FindOwner(Player.SideColor aValue) {
      for (var i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        if (listItem.OwnerValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    public PlanetItem
    GetOwner(Player.SideColor aValue) {
      foreach (var item in mTheList) {
        if (item.OwnerValue == aValue) {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Matches on KlgPowerValue and returns the first such index, or -1.
    /// </summary>
    public int
    FindKlgCnt(int aValue) {
      for (var i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        if (listItem.KlgPowerValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    public PlanetItem
    GetKlgCnt(int aValue) {
      foreach (var item in mTheList) {
        if (item.KlgPowerValue == aValue) {
          return item;
        }
      }
      return null;
    }

    public int
    FindFedCnt(int aValue) {
      for (var i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        if (listItem.FedPowerValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    public PlanetItem
    GetFedCnt(int aValue) {
      foreach (var item in mTheList) {
        if (item.FedPowerValue == aValue) {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Matches on PlanetTypeValue and returns the first such index, or -1.
    /// </summary>
    public int
    FindStripName(string aValue) {
      for (var i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        if (listItem.PlanetTypeValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    public PlanetItem
    GetStripName(string aValue) {
      foreach (var item in mTheList) {
        if (item.PlanetTypeValue == aValue) {
          return item;
        }
      }
      return null;
    }

    public int
    FindNumSat(int aValue) {
      for (var i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        if (listItem.NumSatValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    public PlanetItem
    GetNumSat(int aValue) {
      foreach (var item in mTheList) {
        if (item.NumSatValue == aValue) {
          return item;
        }
      }
      return null;
    }

    public int
    FindNumGun(int aValue) {
      for (var i = 0; i < mTheList.Count; i++) {
        PlanetItem listItem = mTheList[i];
        if (listItem.NumGunValue == aValue) {
          return i;
        }
      }
      return -1;
    }

    public PlanetItem
    GetNumGun(int aValue) {
      foreach (var item in mTheList) {
        if (item.NumGunValue == aValue) {
          return item;
        }
      }
      return null;
    }
  
    // Return the current item, does error checking
    public PlanetItem
    GetCurrentItem() {
      // Because the index is not adjusted when items are added or removed, this range check is
      // what keeps a stale index from throwing.
      if (mCurIdx < 0 || mCurIdx >= mTheList.Count) {
        return null;
      }
      else {
        return mTheList[mCurIdx];
      }
    }

    // For user readable string
    public static string
    ToStringP(PlanetList aValue) {
      if (aValue == null) {
        return "null";
      }
      else {
        return aValue.ToString();
      }
    }

    public override string
    ToString() {
      // A three-item list with current index 1 gives: mTheList= (Cnt=3), mCurIdx=1.
      return "mTheList= " +
        (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")") +
        ", mCurIdx=" + mCurIdx;
    }

    public void
    Logit(NLog.LogLevel aLevel, string aIndent, string aHeader,
          IdLibrary.LogDocDepth aDepth) {
      string temp = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, temp);
    }

    public string
    LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader,
                        IdLibrary.LogDocDepth aDepth) {
      // Returns an empty string when the level is disabled, as in ReinItem.
      if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
        return "";
      }

      System.Text.StringBuilder lXmlSb = new System.Text.StringBuilder();

      // MINIMUM gives only the one-line header with the current index and count, with no item
      // detail.
      if (aDepth == IdLibrary.LogDocDepth.MINIMUM) {
        lXmlSb.Append(aIndent + aHeader + " PlanetList. CurIdx=" + mCurIdx +
                      ", item count=" + mTheList.Count + ":");
        return lXmlSb.ToString();
      }

      //No asked for MINIMUM, so it's something with more depth:
      lXmlSb.AppendLine();
      // The deeper forms start with an empty line and then list each item under its index, with
      // four extra spaces of indent.
      lXmlSb.AppendLine(aIndent + aHeader + " PlanetList. CurIdx=" + mCurIdx +
                        ", item count=" + mTheList.Count + " (" + aDepth + "):");
      for (int i = 0; i < mTheList.Count; i++) {
        string liStr;
        switch (aDepth) {
          case IdLibrary.LogDocDepth.MAX:
            // Logit with (aDepth) depth on my items and an index for
            // the created item:
            liStr = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                                                     "[" + i + "]:", aDepth);
            break;

          case IdLibrary.LogDocDepth.FULL:
            // Logit with MODERATE depth on my items and an index for
            // the created item:
            liStr = mTheList[i].
              LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:",
                                  IdLibrary.LogDocDepth.MODERATE);
            break;

          case IdLibrary.LogDocDepth.MODERATE:
            // Logit with MINIMUM depth on my items and an index for
            // the created item:
            liStr = mTheList[i].
              LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:",
                                  IdLibrary.LogDocDepth.MINIMUM);
            break;

          // Any depth other than MAX, FULL and MODERATE writes unknown for each item.
          default:
            liStr = "unknown";
            break;
        }
        lXmlSb.AppendLine(liStr);
      }

      // Append rather than AppendLine, so the text ends without a trailing newline.
      lXmlSb.Append(aIndent + "    End of PlanetList");
      return lXmlSb.ToString();
    }

    public string
    ToXML() {
      try {
        // Serializes TheListValue and CurIdxValue; the indexer is marked XmlIgnore. Errors are
        // logged and rethrown wrapped as ToXML.
        XmlSerializer x = new XmlSerializer(typeof(PlanetList));
        using (StringWriter xmlTW = new IdLibrary.Utf8StringWriter()) {
          x.Serialize(xmlTW, this);
          return xmlTW.ToString();
        }
      }
      catch (Exception x) {
        logger.Error("ToXML: Exception '" + x + "'");
        throw new Exception("ToXML", x);
      }
    }

    public PlanetList
    FromXML(string xml) {
      // Returns a new list, or null for null or empty text. This object is never changed here.
      PlanetList retValue = null;

      if (xml != null && xml.Length > 0) {
        try {
          XmlSerializer x = new XmlSerializer(typeof(PlanetList));
          retValue        = (PlanetList)x.Deserialize(new StringReader(xml));
        }
        catch (Exception x) {
          logger.Error("FromXML: Got exception '" + x + "'");
          throw new Exception("FromXML", x);
        }
      }

      return retValue;
    }

    /// <summary>
    /// Overwrites the file with the current XML. Any exception is logged at Info and reported as
    /// false.
    /// </summary>
    public bool
    WriteFile(string fileName) {
      try {
        using StreamWriter tw = new StreamWriter(fileName);
        tw.Write(ToXML());
        tw.Close();
      }
      catch (Exception ex) {
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Replaces both the items and the current index with what the file holds.
    /// </summary>
    public bool
    ReadFile(string fileName) {
      try {
        using StreamReader tr = new StreamReader(fileName);
        string xml = tr.ReadToEnd();
        tr.Close();

        // On an empty file FromXML returns null. Set then throws before it changes anything, so
        // this list keeps its items while ReadFile returns false.
        PlanetList temp = this.FromXML(xml);
        this.Set(temp);
      }
      catch (Exception ex) {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }

      return true;
    }

    // Test function for class. Returns true on success and false on failure.
    public static bool
    Tester() {
      // dlist1 starts with current index 2 and one item. dlist2 copies it and adds two more,
      // giving 3. Removing one leaves 2, and reading them back into dlist1 replaces its single
      // item with those 2.
      string testFileName = "testPlanet.xml";

      // Build object list
      PlanetItem dli;
      PlanetItem dli2;
      PlanetItem dli3;
      PlanetList dlist1;
      PlanetList dlist2;
      try {
        logger.Info("");

        // Build and add one item
        dlist1 = new PlanetList(new List<PlanetItem>(), 2);
        dli    = PlanetItem.BuildSample(1);
        dlist1.AddItem(dli);
        logger.Info("Tester:2: 1 item list string=[" +
                    dlist1.ToString() + "]");

        // Uses the copy constructor, so items added to dlist2 afterwards do not appear in dlist1.
        dlist2 = new PlanetList(dlist1);

        dli2 = PlanetItem.BuildSample(2);
        dlist2.AddItem(dli2);

        dli3 = PlanetItem.BuildSample(3);
        dlist2.AddItem(dli3);
        dlist2.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:",
                     IdLibrary.LogDocDepth.MAX);
      }
      catch (System.Exception ex) {
        logger.Error("Tester: Build list section got ex: " + ex);
        return false;
      }
      // Test item finding and removal:
      try {
        dlist2.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:",
                     IdLibrary.LogDocDepth.MAX);
        // The test counts any item with id -1 as a failure.
        int liIdx = dlist2.FindId(-1);
        if (liIdx >= 0) {
          logger.Info("Tester: FindId(-1) succeeded, returning false");
          return false;
        }
        // Item 0 matches its own id, so FindId returns 0 here and RemoveAt drops the first item.
        liIdx = dlist2.FindId(dlist2[0].IdValue);
        if (liIdx < 0) {
          logger.Info("Tester:5: FindId(list2[0].IdValue) failed, returning false");
          return false;
        }
        bool lRetBool = dlist2.RemoveAt(liIdx);
        if (!lRetBool) {
          logger.Info("Tester:6: list2.RemoveAt(" + liIdx +
                      ") failed, returning false");
          return false;
        }
        dlist2.Logit(NLog.LogLevel.Info, "", "Tester: After remove, list2:",
                     IdLibrary.LogDocDepth.MINIMUM);
      }
      catch (System.Exception ex) {
        logger.Error("Tester: Build list section got ex: " + ex);
        return false;
      }
      // Test file read/write:
      try {
        if (!dlist2.WriteFile(testFileName)) {
          logger.Info("Tester:7: list2 WriteFile(" + testFileName +
                      ") failed, returning false");
          return false;
        }

        // ReadFile through Set overwrites dlist1's one item and its current index 2 with dlist2's
        // two items and dlist2's current index.
        bool lRetBool = dlist1.ReadFile(testFileName);
        if (!lRetBool) {
          logger.Info("Tester:8: ReadFile(" + testFileName +
                      ") failed, returning false");
          return false;
        }

        dlist1.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + testFileName + ":",
                     IdLibrary.LogDocDepth.MAX);
      }
      catch (System.Exception ex) {
        logger.Error("Tester: Read/Write list section got ex: " + ex);
        return false;
      }

      return true;
    }   // end of "Tester"


    // Build sample data.  If aValue == -1 build an empty/default object, otherwise
    // it should build a sample object
    public static PlanetList
    BuildSample(int aValue) {
      // Always three items and current index 1. Values 1 to 3 take three PlanetItem samples of
      // that value, and any other value takes three PlanetItem.BuildSample(-1) items.
      var lRetObj = new PlanetList(new List<PlanetItem>(), 1);
      if (aValue == 1 || aValue == 2 || aValue == 3) {
        PlanetItem li = PlanetItem.BuildSample(aValue);
        lRetObj.AddItem(li);
        li = PlanetItem.BuildSample(aValue);
        lRetObj.AddItem(li);
        li = PlanetItem.BuildSample(aValue);
        lRetObj.AddItem(li);
      }
      else {
        PlanetItem li = PlanetItem.BuildSample(-1);
        lRetObj.AddItem(li);
        li = PlanetItem.BuildSample(-1);
        lRetObj.AddItem(li);
        li = PlanetItem.BuildSample(-1);
        lRetObj.AddItem(li);
      }

      return lRetObj;
    }

    // Updates the existing sample data in public way.
    public bool
    UpdateSample() {
      // Stops at the first planet that reports false, so planets before it stay updated and those
      // after it are not touched.
      logger.Trace("UpdateSample:1:");
      foreach (var planet in mTheList) {
        bool ok = planet.UpdateSample();
        if (!ok) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Hands the same unit list to each planet in list order.
    /// </summary>
    internal void
    AddSatellites(UnitList unitList) {
      foreach (PlanetItem planet in mTheList) {
        planet.AddSatellites(unitList);
      }
    }

    /// <summary>
    /// Walks Utility.mPlanets, not this object's list, and calls SetAlliancePower on each planet
    /// there.
    /// </summary>
    public void
    SetAlliancePower() {
      foreach (PlanetItem pi in Utility.mPlanets) {
        pi.SetAlliancePower();
      }
    }

    /// <summary>
    /// Also counts over Utility.mPlanets. For example, if four planets report alliance 1 and one of
    /// them has size NONE, the result is 4, or 3 when aOnlyInhabited is true.
    /// </summary>
    public int 
    OwnedByAlliance(int aAllNum, bool aOnlyInhabited) {
      int cnt = 0;
      foreach (PlanetItem pi in Utility.mPlanets) {
        int pai = pi.GetOwningAllianceNum();
        if (pai == aAllNum) {
          // The aOnlyInhabited test inside the second operand repeats what the first operand
          // already settles, so only size NONE planets are ever skipped, and only when
          // aOnlyInhabited is true.
          if (! aOnlyInhabited ||
              (aOnlyInhabited && pi.SzValue != PlanetItem.ColonySize.NONE)) {
            cnt += 1;
          }
        }
      }
      return cnt;
    }

  }; //End of class PlanetList

#endregion PlanetList
}
