#region Used Namespaces
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NLog;
using System.Collections;
using System.Collections.Generic;
using System.Text;
#endregion Used Namespaces


namespace Fed2
{
    /// <summary>
    /// List of UnitItem, and the serializable container pattern. Since this
    /// class just adds a current-item tracker to the standard List class,
    /// copies are made with the UnitItem copy constructor, and the container
    /// itself is what gets saved.
    /// </summary>
    [Serializable]
    public class UnitList
    #region Class Info
    {
        #region Fields
        #region Static Fields
        /// <summary>
        /// Used for NLog and general debugging, contains the class name for convenience.
        /// </summary>
        public static string CLASS_NAME = typeof(UnitList).Name;
        /// <summary>
        /// Common instance that is used for all the NLog calls within this class.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        #endregion Static Fields

        /// <summary>
        /// True list of UnitItem.
        /// </summary>
        private List<UnitItem> mTheList;
        /// <summary>
        /// Current item index. -1 if none.
        /// </summary>
        private int mCurIdx;
        #endregion Fields

        #region Accessors
        /// <summary>
        /// Standard accessor for the true list itself.
        /// </summary>
        /// <returns>The value of the TheList field</returns>
        public List<UnitItem> TheListValue { get { return mTheList; } set { mTheList = value; } }
        /// <summary>
        /// Standard accessor for the current item index.
        /// </summary>
        /// <returns>The value of the CurIdx field</returns>
        public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }
        /// <summary>
        /// C# accessor for the list. Returns value at a particular index or null
        /// if index is invalid.
        /// </summary>
        /// <param name="index">Specified index. Value between 0 and (size-1) is acceptable.</param>
        /// <returns>The List at the specified index, or null if index out of range (index < 0 or index >= List.Count).</returns>
        [System.Xml.Serialization.XmlIgnore]
        public UnitItem this[int index]
        {
            get
            {
                // Out-of-range reads give null instead of throwing.
                if ((index < 0) || (index >= mTheList.Count))
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                // Out-of-range writes are ignored silently. The indexer cannot append; AddItem
                // does that.
                if ((index < 0) || (index >= mTheList.Count))
                {
                    return;
                }
                mTheList[index] = value;
            }
        }
        #endregion Accessors

        #region Constructors
        /// <summary>
        /// Default constructor. Set list to empty and current index to -1.
        /// </summary>
        public UnitList()
        {
            // XmlSerializer also uses this parameterless constructor when loading.
            Reset();
        }
        /// <summary>
        /// Initializes the value of this UnitList using the specified list
        /// and current index.
        /// </summary>
        /// <param name="aTheList">List to pass to Set.</param>
        /// <param name="aCurIdx">Current index to pass to Set.</param>
        public UnitList(List<UnitItem> aTheList, int aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }
        /// <summary>
        /// Initializes the value of this UnitList using the specified UnitList.
        /// </summary>
        /// <param name="aItem">List to pass to Set.</param>
        public UnitList(UnitList aItem)
        {
            Set(aItem);
        }
        #endregion Constructors

        #region Utility Functions
        /// <summary>
        /// Sets the list to empty and current index to -1.
        /// </summary>
        public void Reset()
        {
            mTheList = new List<UnitItem>();
            mCurIdx = -1;
        }
        /// <summary>
        /// Sets the list to the specified value, as well as the
        /// current index.
        /// </summary>
        /// <param name="aTheList">The list to copy</param>
        /// <param name="aCurIdx">The current index to use</param>
        public void Set(List<UnitItem> aTheList, int aCurIdx)
        {
            mTheList = new List<UnitItem>();
            foreach (UnitItem ui in aTheList)
            {
                // The list holds new UnitItem objects built by the copy constructor, not the
                // source list's instances.
                mTheList.Add(new UnitItem(ui));
            }
            // aCurIdx is stored unchecked. A value outside the list only makes GetCurrentItem
            // return null.
            mCurIdx = aCurIdx;
        }
        /// <summary>
        /// Copies the specified UnitList to this UnitList. This sets the current
        /// item and list to reflect the values of the one specified.
        /// </summary>
        /// <param name="aFrom">The object to copy</param>
        public void Set(UnitList aFrom)
        {
            // aFrom must not be null, or this throws before anything changes.
            if (aFrom == null) throw new ArgumentNullException("aFrom");
            mTheList = new List<UnitItem>();
            foreach (UnitItem ui in aFrom.mTheList)
            {
                mTheList.Add(new UnitItem(ui));
            }
            mCurIdx = aFrom.mCurIdx;
        }
        /// <summary>
        /// Adds the specified item to the true list. Does NOT update
        /// the current index, which may compromise list convention.
        /// </summary>
        /// <param name="item">To add</param>
        public void AddItem(UnitItem item)
        {
            // A new UnitItem is stored, so changes made to item afterwards do not reach the list.
            UnitItem u = new UnitItem(item);
            mTheList.Add(u);
        }
        /// <summary>
        /// Returns the number of items in the list.
        /// </summary>
        /// <returns>Item count, 0 if none.</returns>
        public int GetCount()
        {
            return mTheList.Count;
        }
        /// <summary>
        /// Returns the specified item in the list.
        /// </summary>
        /// <param name="idx">List index</param>
        /// <returns>Specified item, null if out of range</returns>
        public UnitItem GetItem(int idx)
        {
            if ((idx < 0) || (idx >= mTheList.Count))
            {
                return null;
            }
            return mTheList[idx];
        }
        /// <summary>
        /// Removes the item from the list. The current index is not changed.
        /// </summary>
        /// <param name="aIdx">Index to delete.</param>
        /// <returns>True if successful, false if the index is out of range.</returns>
        public bool RemoveAt(int aIdx)
        {
            if ((aIdx < 0) || (aIdx >= mTheList.Count))
            {
                return false;
            }
            // mCurIdx is not shifted. After a removal at or before it, it refers to a different
            // item or lies past the end.
            mTheList.RemoveAt(aIdx);
            return true;
        }
        /// <summary>Returns an IEnumerator for this UnitList</summary>
        public IEnumerator GetEnumerator()
        {
            // This enumerates the live list, so changing mTheList during a foreach throws
            // InvalidOperationException.
            foreach (UnitItem o in mTheList)
            {
                yield return o;
            }
        }
        /// <summary>
        /// Returns the index of the item in the list whose Id matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindId(int aValue)
        {
            // Each Find/Get pair returns the first match in list order; later duplicates are never
            // reached.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.IdValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose Id matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetId(int aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.IdValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose IsSelected matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindIsSelected(bool aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.IsSelectedValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose IsSelected matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetIsSelected(bool aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.IsSelectedValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose Name matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindName(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                // String == is an ordinal value comparison, so a null aValue matches only items
                // whose name is null.
                if (item.NameValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose Name matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetName(string aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.NameValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose Sz matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindSz(UnitItem.ShipSize aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.SzValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose Sz matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetSz(UnitItem.ShipSize aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.SzValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose Owner matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindOwner(Player.SideColor aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.OwnerValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose Owner matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetOwner(Player.SideColor aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.OwnerValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose MaxFp matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindMaxFp(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.MaxFpValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose MaxFp matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetMaxFp(int aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.MaxFpValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose ToId matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindToId(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.ToIdValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose ToId matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetToId(int aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.ToIdValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose TfNum matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindTfNum(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.TfNumValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose TfNum matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetTfNum(int aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.TfNumValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose TfSpot matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindTfSpot(bool aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.TfSpotValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose TfSpot matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetTfSpot(bool aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.TfSpotValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the item in the list whose Repair matches
        /// the the specified value, or -1 if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Index in the list, or -1 if not found.</returns>
        public int FindRepair(bool aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem item = mTheList[idx];
                if (item.RepairValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the item in the list whose Repair matches the
        /// the specified value, or null if no item found.
        /// </summary>
        /// <param name="aValue">Desired value to find.</param>
        /// <returns>Item found, null if not found.</returns>
        public UnitItem GetRepair(bool aValue)
        {
            foreach (UnitItem item in mTheList)
            {
                if (item.RepairValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>Returns the current item in the list</summary>
        /// <returns>Ibid.</returns>
        public UnitItem GetCurrentItem()
        {
            // This check also covers the -1 "none" value and an index left stale by RemoveAt.
            if ((mCurIdx < 0) || (mCurIdx >= mTheList.Count))
            {
                return null;
            }
            return mTheList[mCurIdx];
        }
        #endregion Utility Functions

        #region Serialization/Logging Functions
        /// <summary>
        /// Returns the string that represents the specified object.
        /// </summary>
        /// <param name="aValue">Object in question, may be null</param>
        /// <returns>String version.</returns>
        public static string ToStringP(UnitList aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }
        /// <summary>
        /// Package this object up as a string.
        /// </summary>
        /// <returns>This object as a string.</returns>
        public override string ToString()
        {
            return "mTheList= " + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")")
                + ", mCurIdx=" + mCurIdx;
        }
        /// <summary>
        /// Logs the detail listing of this list at the given level.
        /// </summary>
        /// <param name="aLevel">NLog.LogLevel for this call, in case it matters as far as logging levels go.</param>
        /// <param name="aIndent">Indent to set on all lines, or null if none.</param>
        /// <param name="aHeader">Intro string to display before the rest.</param>
        /// <param name="aDepth">Varies output based on this value.</param>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string logString = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, logString);
        }
        /// <summary>
        /// Returns a string for the detail level of logging.
        /// </summary>
        /// <param name="aLevel">NLog.LogLevel for this call, in case it matters as far as logging levels go.</param>
        /// <param name="aIndent">Indent to set on all lines, or null if none.</param>
        /// <param name="aHeader">Intro string to display before the rest.</param>
        /// <param name="aDepth">Varies output based on this value.</param>
        /// <returns>Listing of class contents.</returns>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // When the level is disabled, the string is not built at all.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            // MINIMUM gives the one-line header and no items.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " UnitList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return sb.ToString();
            }
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " UnitList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
            for (int iI = 0; iI < mTheList.Count; iI++)
            {
                string result;
                // Each item is logged one depth lower: MAX stays MAX, FULL becomes MODERATE and
                // MODERATE becomes MINIMUM. Any other depth prints "unknown" for every item.
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        result = mTheList[iI].LogitDetailToString(aLevel, aIndent + "    ", "[" + iI + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        result = mTheList[iI].LogitDetailToString(aLevel, aIndent + "    ", "[" + iI + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        result = mTheList[iI].LogitDetailToString(aLevel, aIndent + "    ", "[" + iI + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default:
                        result = "unknown";
                        break;
                }
                sb.AppendLine(result);
            }
            sb.Append(aIndent + "    End of UnitList");
            return sb.ToString();
        }
        /// <summary>
        /// Serialize the current UnitList to a XML string
        /// </summary>
        public string ToXML()
        {
            try
            {
                // XmlSerializer writes the public read/write properties, TheListValue and
                // CurIdxValue. The indexer is excluded by XmlIgnore.
                XmlSerializer mySerializer = new XmlSerializer(typeof(UnitList));
                using (StringWriter myWriter = new IdLibrary.Utf8StringWriter())
                {
                    mySerializer.Serialize(myWriter, this);
                    return myWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // The exception is wrapped and rethrown; WriteFile catches it and reports false.
                throw new Exception("ToXML", ex);
            }
        }
        /// <summary>
        /// Deserialize the specified XML as a UnitList
        /// </summary>
        /// <param name="xml">XML string to deserialize</param>
        /// <returns>New UnitList</returns>
        public UnitList FromXML(string xml)
        {
            UnitList objout = null;
            // Null or empty input returns null without parsing.
            if ((null != xml) && (0 < xml.Length))
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(UnitList));
                    // XmlSerializer builds the object with the parameterless constructor, so Reset
                    // runs first and the list is then filled from the XML.
                    objout = (UnitList)ser.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return objout;
        }
        /// <summary>
        /// Writes this object as XML to the file.
        /// </summary>
        /// <param name="fileName">Destination of the write</param>
        /// <returns>True if success, false if error.</returns>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter myWriter = new StreamWriter(fileName);
                myWriter.Write(ToXML());
                myWriter.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the file as XML into this object
        /// </summary>
        /// <param name="fileName">Source to read from</param>
        /// <returns>True if success, false if error.</returns>
        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader myReader = new StreamReader(fileName);
                string xmlString = myReader.ReadToEnd();
                myReader.Close();
                UnitList obj = FromXML(xmlString);
                // A null result from an empty file makes Set throw, which the catch below reports
                // as false. Set also copies the loaded items once more.
                Set(obj);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        #endregion Serialization/Logging Functions

        #region Tester
        /// <summary>
        /// Tests all the functions here. If it doesn't pass the test, the error is logged
        /// via NLog and then returns false all in one step.
        /// </summary>
        /// <returns>True if the test succeeds, or false if it fails.</returns>
        public static bool Tester()
        {
            // This is a relative name, so the file is written to the process's current directory.
            string tempFilename = "testUnit.xml";
            UnitItem item1, item2, item3;
            UnitList list1, list2;
            int foundIdx;
            bool gotVal;
            try
            {
                logger.Info("");
                // The current index 2 is beyond the single item added below, so GetCurrentItem on
                // list1 returns null.
                list1 = new UnitList(new List<UnitItem>(), 2);
                item1 = UnitItem.BuildSample(1);
                list1.AddItem(item1);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");
                // list2 is a copy of list1, so the two adds below leave list1 at one item.
                list2 = new UnitList(list1);
                item2 = UnitItem.BuildSample(2);
                list2.AddItem(item2);
                item3 = UnitItem.BuildSample(3);
                list2.AddItem(item3);
                list2.Logit(LogLevel.Info, "", "Tester:3: List2:", IdLibrary.LogDocDepth.MAX);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Build list section got ex: " + e);
                return false;
            }
            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:", IdLibrary.LogDocDepth.MAX);
                foundIdx = list2.FindId(-1);
                if (foundIdx >= 0)
                {
                    logger.Info("Tester: FindId(-1) succeeded, returning false");
                    return false;
                }
                foundIdx = list2.FindId(list2[0].IdValue);
                if (foundIdx < 0)
                {
                    logger.Info("Tester:5: FindId(list2[0].IdValue) failed, returning false");
                    return false;
                }
                // After this removal list2 holds two items.
                gotVal = list2.RemoveAt(foundIdx);
                if (!gotVal)
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + foundIdx + ") failed, returning false");
                    return false;
                }
                list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", IdLibrary.LogDocDepth.MINIMUM);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Build list section got ex: " + e);
                return false;
            }
            try
            {
                if (!list2.WriteFile(tempFilename))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + tempFilename + ") failed, returning false");
                    return false;
                }
                // Reading replaces list1 entirely with what list2 wrote.
                gotVal = list1.ReadFile(tempFilename);
                if (!gotVal)
                {
                    logger.Info("Tester:8: ReadFile(" + tempFilename + ") failed, returning false");
                    return false;
                }
                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + tempFilename + ":", IdLibrary.LogDocDepth.MAX);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Read/Write list section got ex: " + e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds a sample list (up to 3 entries). Like all BuildSample routines
        /// anywhere, call it with 1, 2, 3 to get that UnitItem instead of a random
        /// one.
        /// </summary>
        /// <param name="aValue">1, 2 or 3 means use that particular call, anything else is random.</param>
        /// <returns>Resulting data class.</returns>
        public static UnitList BuildSample(int aValue)
        {
            UnitItem item;
            // The current index 1 points at the second of the three items.
            UnitList list = new UnitList(new List<UnitItem>(), 1);
            if ((aValue == 1) || (aValue == 2) || (aValue == 3))
            {
                // Passing the same aValue three times gives three items built from the same sample
                // number.
                item = UnitItem.BuildSample(aValue);
                list.AddItem(item);
                item = UnitItem.BuildSample(aValue);
                list.AddItem(item);
                item = UnitItem.BuildSample(aValue);
                list.AddItem(item);
            }
            else
            {
                item = UnitItem.BuildSample(-1);
                list.AddItem(item);
                item = UnitItem.BuildSample(-1);
                list.AddItem(item);
                item = UnitItem.BuildSample(-1);
                list.AddItem(item);
            }
            return list;
        }
        /// <summary>
        /// Updates all our items to the initial sample values as
        /// given in BuildSample. Used in tester.
        /// </summary>
        /// <returns>True if success, false if failed.</returns>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (UnitItem item in mTheList)
            {
                // Stops at the first failure; items before it stay updated.
                if (!item.UpdateSample())
                {
                    return false;
                }
            }
            return true;
        }
        #endregion Tester
        #endregion Class Info

        #region IFED2 Function Calls
        /// <summary>Compute power at this planet for given alliance</summary>
        /// <param name="aPlanet">The planet in question (only we know of see)</param>
        /// <param name="aAllNum">The alliance of interest</param>
        /// <param name="aIgnoreSelect">True if we don't include FpInTf of selected ships in TotalBp</param>
        public int GetAlliancePower(PlanetItem aPlanet, int aAllNum, bool aIgnoreSelect)
        {
            int power = GetPower(aPlanet, aAllNum, aIgnoreSelect);
            return ShipToAlliancePower(power);
        }
        /// <summary>Convert ship power to alliance power, since four ships counts about as one alliance BP</summary>
        /// <param name="aShipPower">Sum of ship p (FpInTf or MaxHp/7)</param>
        /// <returns>Equivalent amount of alliance power</returns>
        public static int ShipToAlliancePower(int aShipPower)
        {
            // Adds 2 before dividing by 4 so a non-negative sum rounds to the nearest whole BP,
            // with halves going up: 1 gives 0, 2 gives 1, 5 gives 1, 6 gives 2, 10 gives 3.
            return ((aShipPower + 2) / 4);
        }
        /// <summary>Compute power at this planet for given alliance</summary>
        /// <param name="aPlanet">The planet in question (only we know of see)</param>
        /// <param name="aAllNum">The alliance of interest</param>
        /// <param name="aIgnoreSelect">True if we don't include FpInTf of selected ships in TotalBp</param>
        public int GetPower(PlanetItem aPlanet, int aAllNum, bool aIgnoreSelect)
        {
            int power = 0;
            foreach (UnitItem ui in mTheList)
            {
                Alliance aa = Utility.mAllList.GetAllianceFromSide(ui.OwnerValue);
                // Ships whose side has no alliance are skipped. Matching uses ToId, so ships
                // waiting to retreat, which have a negative ToId, never count toward a planet.
                if ((aa != null) && (aa.AllNum == aAllNum) && (ui.ToIdValue == aPlanet.IdValue))
                {
                    // It is at this planet and it is our guy.
                    if (!(ui.IsSelectedValue && aIgnoreSelect))
                    {
                        power += ui.GetPower();
                    }
                }
            }
            // Logs only when something was found, so empty planets stay out of the log.
            if (power > 0)
            {
                logger.Info("ul.GetPower: Pl=" + aPlanet.HumanNameValue + ", AllNum " + aAllNum
                    + ", IgnoreSelect=" + aIgnoreSelect + ", power=" + power
                    + ", All Power=" + ShipToAlliancePower(power) + "\r\n");
            }
            return power;
        }
        #endregion IFED2 Function Calls

        #region Strip Names
        /// <summary>Loads the strip names for every ship.</summary>
        public void LoadStripNames()
        {
            foreach (UnitItem ui in mTheList)
            {
                ui.LoadStripNames();
            }
        }
        #endregion Strip Names

        #region Other Functions Unexported
        /// <summary>Counts the ships owned by the side and at the given planet</summary>
        /// <param name="aSideColor">Side of interest</param>
        /// <param name="aId">Id of planet of interest</param>
        /// <param name="aCountOnlySelected">T if only count selected ships (used when returning from battle)</param>
        /// <param name="aMobility">Of interest, use Mobility.BOTH for all</param>
        /// <returns>The count</returns>
        public int CountShips(Player.SideColor aSideColor, int aId, bool aCountOnlySelected, UnitItem.Mobility aMobility)
        {
            int cnt = 0;
            foreach (UnitItem ui in mTheList)
            {
                if ((ui.OwnerValue == aSideColor) && (ui.ToIdValue == aId)
                    && ui.IsOfMobilityType(aMobility))
                {
                    // When aCountOnlySelected is false every matching ship counts; when true, only
                    // selected ones count.
                    if (!aCountOnlySelected || ui.IsSelectedValue)
                    {
                        cnt++;
                    }
                }
            }
            return cnt;
        }
        /// <summary>Counts the ships owned by the alliance and at the given planet</summary>
        /// <param name="aAllId">Alliance num of interest</param>
        /// <param name="aId">Id of planet of interest</param>
        /// <param name="aCountOnlySelected">T if only count selected ships (used when returning from battle)</param>
        /// <param name="aMobility">Of interest, use Mobility.BOTH for all</param>
        /// <returns>The count</returns>
        public int CountShips(int aAllId, int aId, bool aCountOnlySelected, UnitItem.Mobility aMobility)
        {
            int cnt = 0;
            foreach (UnitItem ui in mTheList)
            {
                if ((ui.GetOwningAllianceNum() == aAllId) && (ui.ToIdValue == aId)
                   && ui.IsOfMobilityType(aMobility))
                {
                    if (!aCountOnlySelected || ui.IsSelectedValue)
                    {
                        cnt++;
                    }
                }
            }
            return cnt;
        }
        /// <summary>Counts the ships owned by the human side and at the given planet</summary>
        /// <param name="aId">Id of planet of interest</param>
        /// <param name="aCountOnlySelected">T if only count selected ships (used when returning from battle)</param>
        /// <param name="aMobility">Of interest, use Mobility.BOTH for all</param>
        /// <returns>The count</returns>
        public int CountHumanShips(int aId, bool aCountOnlySelected, UnitItem.Mobility aMobility)
        {
            int cnt = 0;
            foreach (UnitItem ui in mTheList)
            {
                if (ui.ToIdValue == aId)
                {
                    Player player = Utility.mAllList.GetPlayerFromSide(ui.OwnerValue);
                    // The owner string "h" marks the human player. A side with no player is
                    // skipped.
                    if ((player != null) && (player.Owner == "h")
                        && ui.IsOfMobilityType(aMobility))
                    {
                        if (!aCountOnlySelected || ui.IsSelectedValue)
                        {
                            cnt++;
                        }
                    }
                }
            }
            return cnt;
        }
        /// <summary>Move any waiting-to-retreat to current planet.</summary>
        public void Unretreat()
        {
            foreach (UnitItem ui in mTheList)
            {
                // A negative ToId marks a ship waiting to retreat, and negating it restores the
                // planet id, so -7 becomes 7. Zero and positive ids are left alone.
                if (0 > ui.ToIdValue)
                {
                    ui.ToIdValue *= -1;
                }
            }
        }
        /// <summary>Counts the ships owned by the alliance</summary>
        /// <param name="aAllNum">Alliance of interest</param>
        /// <param name="aMobility">Of interest, use Mobility.BOTH for all</param>
        /// <returns>The count</returns>
        public int CountAllShips(int aAllNum, UnitItem.Mobility aMobility)
        {
            int cnt = 0;
            foreach (UnitItem ui in mTheList)
            {
                Alliance alliance = ui.GetOwningAlliance();
                if ((alliance.AllNum == aAllNum) && ui.IsOfMobilityType(aMobility))
                {
                    cnt++;
                }
            }
            return cnt;
        }
        /// <summary>Reset high lighting of selected items</summary>
        public void ResetSelection()
        {
            foreach (UnitItem ui in mTheList)
            {
                ui.ResetSelection();
            }
        }
        /// <summary>Initializes the tfSpot values each day</summary>
        public void ResetSpot()
        {
            foreach (UnitItem ui in mTheList)
            {
                // Only alliance 2 ships are reset; every other ship keeps whatever TfSpot value it
                // had.
                if (ui.GetOwningAllianceNum() == Alliance.KLG_ID)
                {
                    ui.TfSpotValue = false;
                }
            }
        }
        /// <summary>Every ship can find every other ship regardless of opaqueness! (even fed alliance)</summary>
        public void SpotAll()
        {
            foreach (UnitItem ui in mTheList)
            {
                ui.TfSpotValue = true;
            }
        }
        /// <summary>Klingon ships at home see 100%, klingon ships away see scenario parm, all others get harder to see</summary>
        public void KlingonSpot()
        {
            ScenarioItem scenItem = Utility.mScenarioList.GetCurScenario();
            int spot = scenItem.ScenParmValue.SpotValue;
            // Integer division, so the away chance is half the scenario value rounded down: 75
            // gives 37, and 1 gives 0.
            int spotAway = spot / 2;
            foreach (UnitItem ui in mTheList)
            {
                // Every ship starts spotted, and the loop below only ever clears the flag.
                // Anything it skips, including a TF whose ToId matches no planet, remains visible.
                ui.TfSpotValue = true;
            }
            // At 100 no roll could hide a TF, so the dice are skipped.
            if (spot == 100)
            {
                return;
            }
            // First, find all the klingon ships and for those at home, everything spots
            for (int tfNum = 1; tfNum < Player.MAX_TF; tfNum++)
            {
                // TF numbers are per side, so this takes the first alliance 2 ship in list order
                // that carries this number.
                UnitItem ui = mTheList.Find(u => u.TfNumValue == tfNum && u.GetOwningAllianceNum() == Alliance.KLG_ID);
                if ((ui != null) && (ui.GetOwningAllianceNum() == Alliance.KLG_ID))
                {
                    // ui is the first klingon ship in a TF with this tfNum, so check out the planet
                    PlanetItem pi = Utility.mPlanets.GetId(ui.ToIdValue);
                    if (pi != null)
                    {
                        // Klingon TF is at a planet, so lets see what anything else can spot
                        int chance = spot;
                        // The chance drops to spotAway at any planet whose owning alliance is not
                        // 1.
                        if (pi.GetOwningAllianceNum() != Alliance.FED_ID)
                        {
                            chance = spotAway;
                        }
                        // Next(100) yields 0 to 99, so the TF stays spotted with exactly chance
                        // percent. With chance 60, rolls 60 to 99 hide it, which is 40 out of 100.
                        int diceRoll = Utility.random.Next(100);
                        if (diceRoll >= chance)
                        {
                            foreach (UnitItem ui2 in mTheList)
                            {
                                // Hiding applies to every alliance 2 ship with this TF number.
                                // Immobile ones are the exception and stay spotted.
                                if ((ui2.TfNumValue == tfNum) && (ui2.GetOwningAllianceNum() == Alliance.KLG_ID) && (ui2.MobilityType() != UnitItem.Mobility.IMMOBILE))
                                {
                                    ui2.TfSpotValue = false;
                                }
                            }
                        } // else nothing to do, this group of ships is spotted
                    }
                }
            }
        }
        /// <summary>Adjust opaqueness for ships at this planet after we land</summary>
        public void AdjustOpaquenessAtPlanet(PlanetItem planetItem)
        {
            foreach (UnitItem ui in mTheList)
            {
                if (ui.ToIdValue == planetItem.IdValue)
                {
                    ui.AdjustOpaqueness();
                }
            }
        }
        /// <summary>Toggle Repair status of any selected ships</summary>
        public void ToggleRepair()
        {
            PlanetItem pi = Utility.mPlanets.GetCurrentItem();
            foreach (UnitItem ui in mTheList)
            {
                if ((ui.ToIdValue == pi.IdValue) && ui.IsSelectedValue)
                {
                    // Deselecting after the toggle means a second call does not flip the same
                    // ships back.
                    ui.ToggleRepair();
                    ui.ResetSelection();
                }
            }
        }
        /// <summary>Let Feds see the wisdom of your decision and retreat</summary>
        public void RetreatPlayer(AnimList aAnimList)
        {
            PlanetItem pi = Utility.mPlanets.GetCurrentItem();
            foreach (UnitItem ui in mTheList)
            {
                if ((ui.ToIdValue == pi.IdValue) && ui.IsSelectedValue)
                {
                    aAnimList.CreateFedRetreat(ui);
                }
            }
            // This tests the total count of aAnimList, so entries already queued before this call
            // also trigger the sound.
            if (aAnimList.GetCount() > 0)
            {
                Utility.mWarpSound.Play();
            }
        }
        /// <summary>
        /// Toggle the select status of the given ship and reset the
        /// opaqueness of all ships
        /// </summary>
        /// <param name="ui">The ship to toggle</param>
        public void FlipSelect(UnitItem ui)
        {
            // After the flip, every ship, the flipped one included, is set back to maximum
            // opacity.
            ui.FlipSelect();
            foreach (UnitItem ui2 in mTheList)
            {
                ui2.SetMaxOpaque();
            }
        }
        /// <summary>
        /// Moves the first selected ship to the destination planet. Also
        /// sets the ship's repair field to false, although doing repairs on a
        /// moving ship won't do any good since the repair action happens before
        /// ships move.
        /// </summary>
        /// <param name="curPlanet">The current planet, source of the move</param>
        /// <param name="aDestPlanet">Intended destination</param>
        /// <returns>False if move oversubscribed planet; true o/w</returns>
        public bool MoveFirstSelectedShip(PlanetItem curPlanet,
            PlanetItem aDestPlanet)
        {
            int idx = FindIsSelected(true);
            // No selected ship means there is nothing to move, which is not a capacity failure, so
            // the result is true.
            if (idx < 0)
            {
                return true;
            }
            // Counts human ships over Utility.mUnits, not this list, across both mobility types
            // and regardless of selection. The moving ship is not counted unless it already sits
            // at the destination.
            int shipCnt = Utility.mUnits.CountHumanShips(aDestPlanet.IdValue,
                false, UnitItem.Mobility.BOTH);
            // Twelve is the cap on human ships at one planet. At the cap nothing changes, and the
            // selected ship stays selected.
            if (shipCnt >= PlanetItem.MAX_SHIPS_AT_PLANET)
            {
                return false;
            }
            mTheList[idx].RepairValue = false;
            mTheList[idx].ToIdValue = aDestPlanet.IdValue;
            // Deselecting makes the next call pick the next selected ship. Repeated calls then
            // move ships one at a time until none are selected or the destination is full.
            mTheList[idx].ResetSelection();
            return true;
        }
        /// <summary>
        /// Returns the ship of the given side at the given planet, counting
        /// only ships of that side at that planet.
        /// </summary>
        /// <param name="aSideColor">Side we require</param>
        /// <param name="aPlanetId">Planet we require</param>
        /// <param name="aIdx">0,1... for which UnitItem we want</param>
        /// <returns>The ship found, or null if there is none.</returns>
        internal UnitItem GetShipIdxAtPlanet(Player.SideColor aSideColor, int aPlanetId, int aIdx)
        {
            int curIdx = 0;
            for (int i = 0; i < mTheList.Count; i++)
            {
                UnitItem ui = mTheList[i];
                if ((ui.ToIdValue == aPlanetId) && (ui.OwnerValue == aSideColor))
                {
                    // aIdx counts only the matching ships. If matches sit at list positions 2 and
                    // 5, aIdx 0 returns position 2 and aIdx 1 returns position 5. A negative aIdx,
                    // or one past the last match, gives null.
                    if (curIdx == aIdx)
                    {
                        return ui;
                    }
                    curIdx++;
                }
            }
            return null;
        }
        /// <summary>
        /// Find any damaged ships that have been directed to repair, and do one
        /// step of repairs. Should be called fairly soon after the new day as it
        /// may show a message. Resets the RepairValue for all ships after the
        /// repairs are done.
        /// </summary>
        /// <param name="aHumanPlayer">The human player. To display a message indicating how many ships were repaired.</param>
        public void DoRepairs(Player aHumanPlayer)
        {
            int cnt = 0;
            foreach (UnitItem ui in mTheList)
            {
                Player player = Utility.mAllList.GetPlayerFromSide(ui.OwnerValue);
                if (player != null)
                {
                    switch (player.Owner)
                    {
                        case "h":
                             // A human ship is fixed if it was ordered to repair, or if it is
                             // immobile and damaged. Immobile ships therefore heal without an
                             // order.
                             if (ui.RepairValue || 
                                (ui.IsOfMobilityType(UnitItem.Mobility.IMMOBILE)
                                    && (ui.CurHpValue < ui.MaxHpValue)))
                             {
                                // Only mobile ships count toward the message, so a day on which
                                // only immobile ships heal reports 0.
                                if (!ui.IsOfMobilityType(UnitItem.Mobility.IMMOBILE))
                                {
                                    cnt++;
                                }
                                ui.Fix(0.34);
                             }
                            break;
                        default:
                             // Non-human ships are fixed at 0.17 every day, whether or not their
                             // repair flag is set.
                             ui.Fix(0.17);
                            break;
                    }
                    // Repair orders last one day. The flag and shields are reset for every ship
                    // whose side has a player, repaired or not; ships with no player are
                    // untouched.
                    ui.RepairValue = false;
                    ui.RestoreShields();
                }
            }
            // This message is added even when the count is 0.
            aHumanPlayer.MessageL.Add("  " + cnt + " ships repaired");
        }
        /// <summary>
        /// all this color's ships in any TF are taken out of TF and sent to limbo
        /// </summary>
        /// <param name="aColor">The color in question</param>
        public void MoveSideOutOfWay(Player.SideColor aColor)
        {
            foreach (UnitItem ui in mTheList)
            {
                // Only ships in a TF, meaning TfNum above 0, are moved. TfNum itself is left as it
                // is, so these ships still carry their TF number.
                if ((ui.OwnerValue == aColor) && (ui.TfNumValue > 0))
                {
                    ui.ToIdValue = -1;
                }
            }
        }
        /// <summary>
        /// Get the indexes in this UnitList of the given TF.
        /// </summary>
        /// <param name="aTfNum">Which TF</param>
        /// <param name="aColor">Which side</param>
        /// <returns>List of the corresponding indexes in mTheList</returns>
        internal List<int> ShipIndexesInTf(int aTfNum, Player.SideColor aColor)
        {
            // These are positions in mTheList at the time of the call. Any removal or insertion
            // made before MoveTf uses them can shift them onto other ships.
            List<int> ourList = new List<int>();
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                UnitItem ui = mTheList[idx];
                if ((ui.OwnerValue == aColor) && (ui.TfNumValue == aTfNum))
                {
                    ourList.Add(idx);
                }
            }
            return ourList;
        }
        /// <summary>
        /// Move a TF, represented by its list of ship indexes
        /// </summary>
        /// <param name="shipsInTf">List of its ships</param>
        /// <param name="pi">Where to put it</param>
        public void MoveTf(List<int> shipsInTf, PlanetItem pi)
        {
            foreach (int sI in shipsInTf)
            {
                // An index past the end makes the List indexer throw ArgumentOutOfRangeException,
                // unlike this class's own indexer.
                UnitItem ui = mTheList[sI];
                ui.ToIdValue = pi.IdValue;
            }
        }
        #endregion Other Functions Unexported
    }  // end of class UnitList
}
