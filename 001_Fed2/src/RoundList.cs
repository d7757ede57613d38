using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using NLog;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Fed2
{
    /// <summary>
    /// This class represents an ordered list of UnitItems in a combat round.
    /// 
    /// A Sort Order property is assigned to each item that is a random number.
    /// You can then sort the list based on that number to order the ships for combat.
    /// 
    /// This class is also used for listing valid targets.  That is, a target is valid 
    /// if it is not already exploded and is an enemy of the attack-er.
    /// </summary>
    [Serializable()]
    public class RoundList
	{
        /// <summary>
        /// This is the class name.
        /// </summary>
        public static string CLASS_NAME = typeof(Fed2.RoundList).ToString();
        /// <summary>
        /// This is the standard member to use for logging messages.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /* -------------------- Class Constants Properties --------------- */
        /// <summary>
        /// The number of extra Impulses a PLR Match will go past the last unit processed.
        /// </summary>
        public const int LEFTOVER_IMPULSES = 12;
        public enum BattleResult { FED_VIC = 0, KLG_VIC = 1, NO_VICTOR = 2, FED_RETREAT = 3, KLG_RETREAT = 4, STILL_GOING = 5 };

        /* -------------------- Class Member Fields ---------------------- */
        /// <summary>
        /// This object maintains a list of RoundItems.  The list itself is
        /// added to each MtPlBattle. 
        /// </summary>
        private List<RoundItem> mTheList;
        /// <summary>
        /// This member defines the index value where we are currently at.
        /// </summary>
        private int mCurIdx;
        /// <summary>
        /// By Impulse order, this is the RoundItem - or item to fire now.
        /// </summary>
        private int mCurImpulse;
        /// <summary>
        /// This is the number of impulses the round runs.
        /// </summary>
        private int mMaxImpulse;
        /// <summary>
        /// This member shows the latest time a round sound was started.
        /// </summary>
        private DateTime mLastSoundStart;
        /// <summary>
        /// This member shows the latest that a Regular Impulse animation was 
        /// either started or ended.
        /// </summary>
        private DateTime mLastImpulseStart;
        /// <summary>
        /// These are the vertices of pairs of ships firing at each other, or null if no ships are engaging.
        /// </summary>
        private VertexPositionColor[] mVertices;

        /* -------------------- Class Member Fields Properties ----------- */
        public List<RoundItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }
        public int CurImpulseValue
        {
            get { return mCurImpulse; }
            set { mCurImpulse = value; }
        }
        public int MaxImpulseValue
        {
            get { return mMaxImpulse; }
            set { mMaxImpulse = value; }
        }
        public DateTime LastSoundStartValue
        {
            get { return mLastSoundStart; }
            set { mLastSoundStart = value; }
        }
        public DateTime LastImpulseStartValue
        {
            get { return mLastImpulseStart; }
            set { mLastImpulseStart = value; }
        }

        /// <summary>
        /// Left out of XML because the serializer cannot handle an indexer. The list goes out
        /// through TheListValue instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public RoundItem this[int index]
        {
            get
            { // get on this property
                // An out-of-range index returns null instead of throwing, so callers must check
                // for null.
                if ((index < 0) || (index >= mTheList.Count))
                { // not good, let caller handle it
                    return null;
                }
                else
                { // have index, return it
                    return mTheList[index];
                }
            }
            set
            { // set on property
                // An out-of-range set is ignored silently, and the list is left unchanged.
                if ((index < 0) || (index >= mTheList.Count))
                { // not good, let caller handle it
                    return;
                }
                else
                { // have index, replace it
                    mTheList[index] = value;
                }
            }
        }

        /* -------------------- Class Constructors ----------------------- */
        public RoundList()
        {
            Reset();
        }
        public RoundList(List<RoundItem> aTheList, int aCurIdx, int aCurImpulse, int aMaxImpulse)
        {
            Set(aTheList, aCurIdx, aCurImpulse, aMaxImpulse);
        }
        public RoundList(RoundList aItem)
        {
            Set(aItem);
        }

        /* -------------------- Class Member Methods --------------------- */
        public void Reset()
        {
            mTheList = new List<RoundItem>();
            // -1 in the index and impulse fields means nothing has started yet.
            mCurIdx = -1;
            mCurImpulse = -1;
            mMaxImpulse = -1;
            // MinValue makes the first sound and impulse pass any elapsed-time check.
            mLastSoundStart = DateTime.MinValue;
            mLastImpulseStart = DateTime.MinValue;
            mVertices = null;
        }
        public void Set(List<RoundItem> aTheList, int aCurIdx, int aCurImpulse, int aMaxImpulse)
        {
            // Each item is copied through RoundItem's copy constructor, so later changes to the
            // source items do not reach this list.
            mTheList = new List<RoundItem>();
            foreach (RoundItem item in aTheList)
            {
                mTheList.Add(new RoundItem(item));
            }
            mCurIdx = aCurIdx;
            mCurImpulse = aCurImpulse;
            mMaxImpulse = aMaxImpulse;
            // Beams are not carried over. They come back only when StartImpulse runs again.
            mVertices = null;
        }
        public void Set(RoundList aFrom)
        {
            // A null aFrom throws before anything changes.
            if (aFrom == null) throw new ArgumentNullException("aFrom");
            mTheList = new List<RoundItem>();
            foreach (RoundItem item in aFrom.mTheList)
            {
                mTheList.Add(new RoundItem(item));
            }
            mCurIdx = aFrom.mCurIdx;
            mCurImpulse = aFrom.mCurImpulse;
            mMaxImpulse = aFrom.mMaxImpulse;
            // The sound and impulse timestamps are not copied. They keep this object's values.
            mVertices = null;
        }
        /// <summary>
        /// This method appends a copy of the item to the list.
        /// </summary>
        public void AddItem(RoundItem item)
        {
            // A copy is stored, so changing the passed item afterwards does not affect the list.
            mTheList.Add(new RoundItem(item));
        }
		/// <summary>
		/// Returns the count of items in the list.
		/// </summary>
		public int GetCount()
		{
            return mTheList.Count;
        }
        /// <summary>
        /// Return thelist item.  If the index is out of bounds return null.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public RoundItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }
        /// <summary>
        /// This method removes an item assuming it is within bounds of the list.
        /// </summary>
        /// <param name="aIdx">The index of the item to remove.</param>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }
            mTheList.RemoveAt(aIdx);
            return true;
        }
        /// <summary>
        /// This method returns an enumerator for the list.
        /// 
        /// Example:
        /// RoundList lis;
        /// foreach ( RoundItem item in lis )
        /// {
        ///     DoSomething(item);
        /// }
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Supplies foreach over the items without implementing IEnumerable. Adding or removing
            // items during the loop makes List throw.
            foreach (RoundItem item in mTheList)
            {
                yield return item;
            }
        }
        /// <summary>
        /// This method searches the list for the Impulse passed and
        /// returns the index where it is at.  If not found, return -1.
        /// </summary>
        public int FindImpulse(int aValue)
        {
            // Returns the first match only when impulse numbers repeat.
            for (int z = 0; z < mTheList.Count; z++)
            {
                RoundItem item = mTheList[z];
                if (item.ImpulseValue == aValue)
                {
                    return z;
                }
            }
            return -1;
        }
        /// <summary>
        /// This method is the same as FindImpulse except it returns the
        /// actual RoundItem or null.
        /// </summary>
        public RoundItem GetImpulse(int aValue)
        {
            foreach (RoundItem item in mTheList)
            {
                if (item.ImpulseValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// This method searches the list for the sort order passed and
        /// returns the index where it is at.  If not found, return -1.
        /// </summary>
        public int FindSortOrder(int aValue)
        {
            for (int z = 0; z < mTheList.Count; z++)
            {
                RoundItem item = mTheList[z];
                if (item.SortOrderValue == aValue)
                {
                    return z;
                }
            }
            return -1;
        }
        /// <summary>
        /// This method is the same as FindSortOrder except it returns the
        /// actual RoundItem or null.
        /// </summary>
        public RoundItem GetSortOrder(int aValue)
        {
            foreach (RoundItem item in mTheList)
            {
                if (item.SortOrderValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// This method searches the list for the Id passed and
        /// returns the index where it is at.  If not found, return -1.
        /// </summary>
        public int FindId(int aValue)
        {
            for (int z = 0; z < mTheList.Count; z++)
            {
                RoundItem item = mTheList[z];
                if (item.IdValue == aValue)
                {
                    return z;
                }
            }
            return -1;
        }
        /// <summary>
        /// This method is the same as FindId except it returns the
        /// actual RoundItem or null.
        /// </summary>
        public RoundItem GetId(int aValue)
        {
            foreach (RoundItem item in mTheList)
            {
                if (item.IdValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// This method searches the list for an item of the alliance passed
        /// and returns the index where it is at.  If not found, return -1.
        /// </summary>
        private int FindOwner(int aAllNum)
        {
            for (int z = 0; z < mTheList.Count; z++)
            {
                RoundItem item = mTheList[z];
                // Assumes every item has a ship and that its side maps to an alliance.
                Player.SideColor ownerSd = item.ShipValue.OwnerValue;
                Alliance all = Utility.mAllList.GetAllianceFromSide(ownerSd);
                if (all.AllNum == aAllNum)
                {
                    return z;
                }
            }
            return -1;
        }
        /// <summary>
        /// This method searches the list for a ship that matches the one passed
        /// and returns the index.  If not found, return -1.
        /// </summary>
        public int FindShip(UnitItem aValue)
        {
            for (int z = 0; z < mTheList.Count; z++)
            {
                RoundItem item = mTheList[z];
                // Compares by reference, so only the same UnitItem object matches.
                if (item.ShipValue == aValue)
                { // we found it
                    return z;
                }
            }
            return -1;
        }
        /// <summary>
        /// This method searches the list for a ship that matches the one passed
        /// and returns the item.  If not found, return null.
        /// </summary>
        public RoundItem GetShip(UnitItem aValue)
        {
            foreach (RoundItem item in mTheList)
            {
                if (item.ShipValue == aValue)
                { // we found it
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// This method searches the list and determines which RoundItem is the target.
        /// </summary>
        /// <param name="aValue">The RoundItem to find that matches that.</param>
        /// <returns>The item including that target.</returns>
        public RoundItem GetTarget(RoundItem aValue)
        {
            foreach (RoundItem item in mTheList)
            {
                // Compares by reference, and the first item aiming at the passed item wins.
                if (item.TargetValue == aValue)
                {  // we found it
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// This method searches the list and returns the index where
        /// we find the ship with the target option.  If not found, return
        /// -1.
        /// </summary>
        public int FindTarget(RoundItem aValue)
        {
            for (int z = 0; z < mTheList.Count; z++)
            {
                RoundItem item = mTheList[z];
                if (item.TargetValue == aValue)
                {
                    return z;
                }
            }
            return -1;
        }
        /// <summary>
        /// This method uses the current index and returns the RoundItem - or null.
        /// </summary>
        /// <returns>The RoundItem to process now.</returns>
        public RoundItem GetCurrentItem()
        {
            // Returns null for the -1 start value or for an index past the end.
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[mCurIdx];
        }
        public static string ToStringP(RoundList aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }
        public override string ToString()
        {
            return "mTheList= " + ((mTheList == null) ? "null" : "(Cnt=" + mTheList.Count + ")")
                + ", mCurIdx=" + mCurIdx + ", mCurImpulse=" + mCurImpulse + ", mMaxImpulse=" + mMaxImpulse;
        }
        /// <summary>
        /// This method programmatically logs the contents of the object.
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string buff = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, buff);
        }
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Perf concern: Whenever you call in here, the logging may not be enabled.
            //  So, in those cases, we don't want to bother with the overhead of setting up
            //  the strings.  This next block does that, returning a "" string back.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            // MINIMUM depth writes just the one header line and no items.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " RoundList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return sb.ToString();
            }
            else
            {
                sb.AppendLine();
            }
            sb.AppendLine(aIndent + aHeader + " RoundList. CurIdx=" + mCurIdx
                + ", item count=" + mTheList.Count + " (" + aDepth + "):");

            string buff;
            for (int z = 0; z < mTheList.Count; z++)
            {
                // Each item is logged one level shallower than this list, except MAX, which stays
                // at MAX. Any other depth writes "unknown" per item.
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        buff = mTheList[z].LogitDetailToString(aLevel, aIndent + "    ",
                            "[" + z + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        buff = mTheList[z].LogitDetailToString(aLevel, aIndent + "    ",
                            "[" + z + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        buff = mTheList[z].LogitDetailToString(aLevel, aIndent + "    ",
                            "[" + z + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default:
                        buff = "unknown";
                        break;
                }
                sb.AppendLine(buff);
            }
            sb.AppendLine(aIndent + "        mCurImpulse=" + mCurImpulse + ", mMaxImpulse=" + mMaxImpulse);
            sb.Append(aIndent + "    End of RoundList");
            return sb.ToString();
        }
        /// <summary>
        /// This method dumps the entire VOB to XML format.
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(RoundList));
                using (StringWriter strm = new IdLibrary.Utf8StringWriter())
                {
                    ser.Serialize(strm, this);
                    return strm.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // The serializer error is wrapped so callers see which step failed.
                throw new Exception("ToXML", ex);
            }
        }
        /// <summary>
        /// This method converts the XML to an object.
        /// </summary>
        public RoundList FromXML(string xml)
        {
            RoundList theItem = null;
            // A null or empty string returns null and does not throw.
            if (xml != null && 0 < xml.Length)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(RoundList));
                    // Returns a new object and leaves this one untouched. ReadFile copies the
                    // result in with Set.
                    theItem = (RoundList)ser.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return theItem;
        }
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter writer = new StreamWriter(fileName);
                writer.Write(ToXML());
                writer.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader reader = new StreamReader(fileName);
                String xml = reader.ReadToEnd();
                reader.Close();
                // An empty file gives a null result, and Set then throws. That is caught below and
                // reported as false.
                RoundList temp = FromXML(xml);
                Set(temp);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        public static bool Tester()
        {
            string fileNm = "testRound.xml";
            RoundList theList2;
            RoundList list2;
            try
            {
                logger.Info("");
                theList2 = new RoundList(new List<RoundItem>(), 2, 2, 2);
                RoundItem item = RoundItem.BuildSample(1);
                theList2.AddItem(item);
                logger.Info("Tester:2: 1 item list string=[" + theList2.ToString() + "]");
                list2 = new RoundList(theList2);
                item = RoundItem.BuildSample(2);
                list2.AddItem(item);
                item = RoundItem.BuildSample(3);
                list2.AddItem(item);
                list2.Logit(LogLevel.Info, "", "Tester:3: List2:", IdLibrary.LogDocDepth.MAX);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }
            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:", IdLibrary.LogDocDepth.MAX);
                // No item is expected to have impulse -1, so a match here counts as a failure.
                int idx = list2.FindImpulse(-1);
                if (0 <= idx)
                {
                    logger.Info("Tester: FindImpulse(-1) succeeded, returning false");
                    return false;
                }
                idx = list2.FindImpulse(list2[0].ImpulseValue);
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindImpulse(list2[0].ImpulseValue) failed, returning false");
                    return false;
                }
                bool ret = list2.RemoveAt(idx);
                if (!ret)
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }
                list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", IdLibrary.LogDocDepth.MINIMUM);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }
            try
            {
                // Next, try writing the file and then reading it back in.
                bool write = list2.WriteFile(fileNm);
                if (!write)
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileNm + ") failed, returning false");
                    return false;
                }
                // Reading overwrites theList2 with the contents written from list2.
                bool read = theList2.ReadFile(fileNm);
                if (!read)
                {
                    logger.Info("Tester:8: ReadFile(" + fileNm + ") failed, returning false");
                    return false;
                }
                theList2.Logit(LogLevel.Info, "", "Tester:9: Read " + fileNm + ":", IdLibrary.LogDocDepth.MAX);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }
            return true;
        }
        public static RoundList BuildSample(int aValue)
        {
            RoundItem item;
            RoundList theList = new RoundList(new List<RoundItem>(), 1, 1, 1);
            // Values 1 to 3 give three items of that sample. Any other value gives three items
            // built with -1.
            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                item = RoundItem.BuildSample(aValue);
                theList.AddItem(item);
                item = RoundItem.BuildSample(aValue);
                theList.AddItem(item);
                item = RoundItem.BuildSample(aValue);
                theList.AddItem(item);
            }
            else
            { // they want an invalid list so, assign bad values
                item = RoundItem.BuildSample(-1);
                theList.AddItem(item);
                item = RoundItem.BuildSample(-1);
                theList.AddItem(item);
                item = RoundItem.BuildSample(-1);
                theList.AddItem(item);
            }
            return theList;
        }
        /// <summary>
        /// This method updates the RoundItem, which the user may have changed.
        /// </summary>
        /// <returns></returns>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (RoundItem item in mTheList)
            {
                // Stops at the first item that reports failure, and the rest are left as they
                // were.
                if (!item.UpdateSample())
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// This method is called in a battle, passing in the count of friendly ships in orbit.  If
        /// there are no friendlies in orbit, we run 1 impulse to knock out orbital defenses. 
        /// Otherwise, (>0) we run an offset plus the count of the ships in orbit.
        /// </summary>
        /// <param name="aFriendlyCount">The count of friendly ships in orbit.</param>
        public void StartRound(int aFriendlyCount)
        {
            LoadShipsAtPlanet(Utility.mPlanets.GetCurrentItem(), Utility.mUnits);
            if (aFriendlyCount > 0)
            {
                // Uses the count left by LoadShipsAtPlanet above, so it must run after the reload.
                // For example, 5 ships give 5 + 12 = 17 impulses.
                mMaxImpulse = this.mTheList.Count + LEFTOVER_IMPULSES;
            }
            else
            {
                // With no friendlies in orbit, a single impulse runs.
                mMaxImpulse = 1;
            }
            // Impulses are counted from 0 up toward mMaxImpulse.
            mCurImpulse = 0;
            logger.Info("StartRound: mMaxImpulse =" + mMaxImpulse);
        }
        /// <summary>
        /// This method is called when we start an impulse.  It places the phaser beams of the
        /// ships firing now.
        /// 
        /// We want to call this only once per impulse, NOT in every Draw.
        /// </summary>
        public void StartImpulse()
        {
            PlacePhasers();
        }
        /// <summary>
        /// This method loads the member array with the vertices for each ship that is about to fire, based on the current impulse.
        /// </summary>
        private void PlacePhasers()
        {
            int planetId = Utility.mPlanets.GetCurrentItem().IdValue;
            int shipsFiring = CountShipsFiring();
            logger.Trace("PlacePhasers: mCurImpulse=" + mCurImpulse + ", Planet Id=" + planetId + ", total ships firing=" + shipsFiring);
            // With nobody firing, vertices go back to null so DrawDirectX draws nothing this
            // impulse.
            if (shipsFiring < 1)
            { // no point in drawing, return
                mVertices = null;
                return;
            }
            // Two vertices per firing ship, because a LineList draws one segment from each
            // consecutive pair.
            mVertices = new VertexPositionColor[shipsFiring * 2];
            int curIdx = 0;
            foreach (RoundItem rund in mTheList)
            { // unit fires, others are just on screen
                if (rund.TargetValue != null && rund.NeedFire(mCurImpulse))
                { // the fl, kg or rt must be firing something
                    UnitItem item = rund.ShipValue;
                    // The beam starts at the center of the shooter's screen rectangle. Integer
                    // division rounds down, so for example X=100 and Width=51 give 125.
                    mVertices[curIdx].Position = new Vector3(item.ScreenAreaValue.X + item.ScreenAreaValue.Width / 2, item.ScreenAreaValue.Y + item.ScreenAreaValue.Height / 2, 0);
                    if (item.GetOwningAllianceNum() == Alliance.FED_ID)
                    {
                        mVertices[curIdx].Color = Color.LightBlue;
                    }
                    else
                    { // we're Klingon
                        mVertices[curIdx].Color = Color.Red;
                    }
                    // The second vertex of the pair is the target's center. The shooter's alliance
                    // picks both end colors: alliance 1 uses light blue to blue, and any other
                    // uses red to dark red.
                    UnitItem ptarget = rund.TargetValue.ShipValue;
                    mVertices[curIdx + 1].Position = new Vector3(ptarget.ScreenAreaValue.X
                        + ptarget.ScreenAreaValue.Width / 2,
                        ptarget.ScreenAreaValue.Y + ptarget.ScreenAreaValue.Height / 2, 0);
                    if (item.GetOwningAllianceNum() == Alliance.FED_ID)
                    {
                        mVertices[curIdx + 1].Color = Color.Blue;
                    }
                    else
                    { // we're Klingon
                        mVertices[curIdx + 1].Color = Color.DarkRed;
                    }
                    logger.Trace("PlacePhasers: curIdx=" + curIdx + ", firing='"
                        + item.HumanNameValue + "', target='" + ptarget.HumanNameValue + "'");
                    curIdx += 2;
                }
            }
        }
        /// <summary>
        /// This method returns the count of ships that need to fire at a target in the current
        /// impulse.
        /// </summary>
        private int CountShipsFiring()
        {
            int count = 0;
            foreach (RoundItem item in mTheList)
            {
                if (item.NeedFire(mCurImpulse) && item.TargetValue != null)
                { // we need to fire this one
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// We need to lookup our Planet here, along with the RoundList and pass it to UnitItem to draw to.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            // A negative planet index means no planet is selected, so nothing is drawn.
            if (Utility.mPlanets.CurIdxValue < 0)
            { // we're not at a planet, just return
                return;
            }
            PlanetItem tgtplanet = Utility.mPlanets[Utility.mPlanets.CurIdxValue];
            // this next draws the planet name and attack button.
            tgtplanet.Draw(gameTime, aSpriteBatch);
            foreach (RoundItem item in mTheList)
            {
                // Each item receives the current impulse so it can draw itself for that moment.
                item.Draw(mCurImpulse, gameTime, aSpriteBatch);
            }
        }
        /// <summary>
        /// This method draws our phaser beams when we are in DirectX mode.
        /// </summary>
        /// <param name="graphics">The graphics device manager we're drawing to.</param>
        public void DrawDirectX(GameTime gameTime, GraphicsDeviceManager graphics, BasicEffect effect, Rectangle rectangle)
        {
            // Skips drawing when there is not at least one full pair of vertices.
            if (mVertices == null || mVertices.Length < 2)
            { // nothing to do
                return;
            }
            effect.CurrentTechnique.Passes[0].Apply();
            // Primitive count is pairs, not vertices. For example, 6 vertices draw 3 beams.
            graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, mVertices, 0, mVertices.Length / 2);
        }
        /// <summary>
        /// This method starts an instance of phaser-fire.
        /// </summary>
        /// <param name="sdType"></param>
        public void RoundSound(RoundItem.SoundType sdType)
        {
            TimeSpan ts = DateTime.Now - mLastSoundStart;
            // Non-explosion sounds less than 900 ms after the last started sound are dropped. An
            // explosion always plays.
            if(sdType != RoundItem.SoundType.BOOM && ts.TotalMilliseconds  < 900)
            { // it is too soon since the last sound
                return;
            }
            // The timer is reset for every sound that plays, explosions included, so an explosion
            // also holds off phaser sounds for the next 900 ms.
            mLastSoundStart = DateTime.Now;
            switch (sdType)
            {
                case RoundItem.SoundType.FEDPH:
                    // Federation phaser fire goes through MediaPlayer as a song. The other two
                    // sounds play as sound instances.
                    MediaPlayer.Play(Utility.mFedPhaser);
                    break;
                case RoundItem.SoundType.KLGPH:
                    Utility.mTorpFireInstance.Play();
                    break;
                default: //(RoundItem.SoundType.BOOM):
                    Utility.mBoomInstance.Play();
                    break;
            }
        }
        /// <summary>
        /// This method initializes the roundlist at a planet (such as the menu HOME item),
        /// with sorted ships at the planet passed.
        /// </summary>
        public void LoadShipsAtPlanet(PlanetItem aPlanet, UnitList aShipList)
        {
            // Clearing first drops any items left over from an earlier planet. Only ships whose
            // destination Id equals this planet's Id are reloaded.
            mTheList.Clear();
            foreach (UnitItem ship in aShipList)
            {
                if (ship.ToIdValue == aPlanet.IdValue)
                {
                    RoundItem item = new RoundItem();
                    item.ShipValue = ship;
                    item.IdValue = ship.IdValue;
                    // Sort orders are random in 0..99 and may repeat. List.Sort is not stable, so
                    // ships with equal values can come out in either order.
                    item.SortOrderValue = Utility.random.Next(100);
                    mTheList.Add(item);
                }
            }
            // Sorting must happen before impulses are numbered. The impulse number is the ship's
            // place in the descending order. For example, sort orders 72, 15, 40 sort to 72, 40,
            // 15 and get impulses 1, 2, 3.
            SortDown();
            int idx = 1;
            foreach (RoundItem item in mTheList)
            {
                item.ImpulseValue = idx++;
            }
            // Called last so the planet sees the final, numbered list.
            aPlanet.SetRoundPower(this);
        }
        /// <summary>
        /// This method returns a list of the ships that are enemies of the alliance passed and not
        /// exploded or dead.  We make sure to alter the sort order to handle defensive orbital stations last.
        /// </summary>
        public RoundList ListEnemyShips(Alliance alliance)
        {
            RoundList rl = new RoundList();
            for (int z = 0; z < GetCount(); z++)
            {
                RoundItem item = mTheList[z];
                UnitItem ship = item.ShipValue;
                if (ship != null)
                {
                    Alliance toAll = Utility.mAllList.GetAllianceFromSide(ship.OwnerValue);
                    // Ships that are exploding, or at under 1 hit point from any cause, are never
                    // offered as targets.
                    if (toAll.AllNum != alliance.AllNum && item.ExplodeValue <= 0 && item.ShipValue.CurHpValue >= 1)
                    { // it is enemy and not exploded (or dead due to e.g., an asteroid hit)
                        RoundItem newItem = new RoundItem();
                        // Each enemy gets a fresh random order for this target list only. The new
                        // item carries only this order and the Id, not the ship, so callers look
                        // the ship up by Id.
                        newItem.SortOrderValue = Utility.random.Next(100);
                        if (ship.SzValue == UnitItem.ShipSize.BASE || ship.SzValue == UnitItem.ShipSize.STATION)
                        { // always fire these last, we don't want them to hurt our side more than they have to
                            // Bases and stations get 0..99 shifted to -15..84. Under a
                            // highest-first sort such as SortDown they tend to come later. This
                            // list is returned unsorted.
                            newItem.SortOrderValue -= 15;
                        }
                        newItem.IdValue = item.IdValue;
                        rl.AddItem(newItem);
                    }
                }
            }
            return rl;
        }
        /// <summary>
        /// This method adds up the power of the ships for the alliance passed, and then converts
        /// it to an alliance power value we return.
        /// </summary>
        public int GetAlliancePower(PlanetItem aPlanet, int aAllNum)
        {
            return UnitList.ShipToAlliancePower(GetPower(aPlanet, aAllNum));
        }

        public int GetPower(PlanetItem aPlanet, int aAllNum)
        {
            int power = 0;
            foreach (RoundItem ri in mTheList)
            {
                UnitItem ui = ri.ShipValue;
                Alliance sdAlli = Utility.mAllList.GetAllianceFromSide(ui.OwnerValue);
                // Ships whose side maps to no alliance are left out of the total.
                if (sdAlli != null && sdAlli.AllNum == aAllNum)
                {
                    power += ui.GetPower();
                }
            }
            // Logs only when the alliance has some power here.
            if (power > 0)
            {
                logger.Info("rl.GetPower: Pl=" + aPlanet.HumanNameValue + ", AllNum " + aAllNum
                    + " power=" + power
                    + ", All Power=" + UnitList.ShipToAlliancePower(power) + "\r\n");
            }
            return power;
        }
        /// <summary>
        /// This method searches the ships for dead ones. 
        /// 
        /// If a dead ship is found, we remove the ship record from the round
        /// list (since we don't want to loop any more).  We also update the 
        /// Units list to take it out of there fully.
        /// 
        /// If we found a ship and destroyed it, we return true.  If not found, return
        /// false to inform the caller to stop the loop.
        /// </summary>
        public bool RemoveDeadShip()
        {
            // At most one dead ship is removed per call. Returning right after RemoveAt keeps the
            // index loop from running over the shifted list, so callers repeat the call until it
            // returns false.
            for (int z = 0; z < mTheList.Count; z++)
            {
                RoundItem rd = mTheList[z];
                UnitItem ship = rd.ShipValue;
                if (ship != null)
                {
                    int x = Utility.mUnits.FindId(ship.IdValue);
                    if (ship.CurHpValue <= 0)
                    { // found a dead one, remove it
                        // A dead ship with no entry in Utility.mUnits stays in this list and does
                        // not count as a removal.
                        if (x >= 0)
                        {
                            Utility.mUnits.RemoveAt(x);
                            mTheList.RemoveAt(z);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// This method sorts the list from highest to lowest sort order.
        /// </summary>
        public void SortDown()
        { // do Sort.
            // Sorted highest first. The item at index 0 has the largest sort order.
            mTheList.Sort(new Comparison<RoundItem>(CompareSortDown));
        }
        /// <summary>
        /// This method compares two items for a highest-to-lowest sort order.
        /// </summary>
        private static int CompareSortDown(RoundItem x, RoundItem y)
        { // 'sort right' means reverse sort.
            // Arguments are compared in reverse to give a descending order. For example, 80 comes
            // before 30.
            return y.SortOrderValue.CompareTo(x.SortOrderValue);
        }
        /// <summary>
        /// This method is used when we are attacking each ship in the RoundList.  For the alliance passed,
        /// each ship in our RoundList is now retreating into warp.
        /// 
        /// Here is how we do retreats:
        /// If mobility type is IMMOBILE or the ship's player is not the computer, the side keeps fighting.
        /// If active side is Klg, spawn a KlgRetreat animation.
        /// If Fed, spawn an FedRetreat animation.
        /// Otherwise (side is MFC or Rom), change the planet Id to the negative of the current value.
        /// </summary>
        /// <returns>FED_RETREAT, KLG_RETREAT, or STILL_GOING.</returns>
        public BattleResult RetreatSide(int aAllNum, AnimList aAnimList)
        {
            bool stillFight = false;
            foreach (RoundItem item in mTheList)
            { // we set the rt flag and we stop firing
                UnitItem ship = item.ShipValue;
                Player playerSide = Utility.mAllList.GetPlayerFromSide(ship.OwnerValue);
                Alliance shipAlli = ship.GetOwningAlliance();
                if (shipAlli != null && shipAlli.AllNum == aAllNum)
                { // we're on a RT side.
                    // A ship that cannot move, or whose player's Owner is other than "c", keeps
                    // the whole side fighting. The loop still goes on, so the side's other ships
                    // get their retreat animations or drop out anyway.
                    if (ship.IsOfMobilityType(UnitItem.Mobility.IMMOBILE) || playerSide.Owner != "c")
                    {
                        stillFight = true; // We can't really retreat, so just fight.
                    }
                    else if (aAllNum == Alliance.KLG_ID)
                    { // this is the KLG ship, we need to buzz off
                        aAnimList.CreateKlgRetreat(ship);
                    }
                    else if (aAllNum == Alliance.FED_ID)
                    { // this is the FED ship
                        aAnimList.CreateFedRetreat(ship);
                    }
                    else
                    { // it is another alliance, we just drop out
                        // Negating the destination Id means it no longer equals the planet Id for
                        // a nonzero Id. LoadShipsAtPlanet matches on that Id, so the ship is left
                        // out of the next load.
                        ship.ToIdValue = -1 * ship.ToIdValue;
                    }
                }
            }
            // STILL_GOING wins over a retreat result if even one ship on the side could not leave.
            if (stillFight)
            {
                return RoundList.BattleResult.STILL_GOING;
            }
            // Any alliance number other than 1 yields KLG_RETREAT, including alliances handled by
            // the drop-out branch above.
            if (aAllNum == Alliance.FED_ID)
            {
                return RoundList.BattleResult.FED_RETREAT;
            }
            return RoundList.BattleResult.KLG_RETREAT;
        }
        /// <summary>
        /// This method adds up power for a given alliance with a given attack value.
        /// </summary>
        /// <param name="aAllNum">The alliance we're looking for, i.e. Fed=1.</param>
        /// <returns>The power for all items with that alliance.</returns>
        public int GetPower(int aAllNum)
        {
            int power = 0;
            foreach (RoundItem rd in mTheList)
            {
                Alliance all = rd.GetAllianceOwner();
                // Items with no owning alliance add nothing. Power per item comes from
                // RoundItem.GetPower.
                if (all != null && all.AllNum == aAllNum)
                {
                    power += rd.GetPower();
                }
            }
            logger.Info("rl.GetPower: AllNum " + aAllNum + " power=" + power);
            return power;
        }
        /// <summary>
        /// This method returns BattleResult.KLG_VIC or BattleResult.FED_VIC if the battle is won.
        /// Otherwise it returns BattleResult.STILL_GOING if they need to continue, or may return
        /// BattleResult.KLG_RETREAT or BattleResult.FED_RETREAT if either side is very outgunned.
        /// </summary>
        /// <returns>The result from BattleResult.</returns>
        public BattleResult EndOfBattleReached()
        {
            int fedPower = GetPower(Alliance.FED_ID);
            int klgPower = GetPower(Alliance.KLG_ID);
            // This both-sides-empty check has to come before the single-side checks below. If it
            // came after, a mutual wipe-out would always be reported as a Klingon victory instead
            // of going to the planet's owner.
            if (fedPower < 1 && klgPower < 1)
            { // no one is left alive
                // When both sides are gone, the planet's owner decides the result. Alliances other
                // than 1 or 2, or none, give no victor.
                PlanetItem tgtplanet = Utility.mPlanets.GetCurrentItem();
                Alliance planetalli = Utility.mAllList.GetAllianceFromSide(tgtplanet.OwnerValue);
                if (planetalli == null)
                { // this shouldn't happen, is possible
                    return BattleResult.NO_VICTOR;
                }
                if (planetalli.AllNum == Alliance.FED_ID)
                {
                    return BattleResult.FED_VIC;
                }
                if (planetalli.AllNum == Alliance.KLG_ID)
                {
                    return BattleResult.KLG_VIC;
                }
                return BattleResult.NO_VICTOR;
            }
            if (fedPower < 1)
            {
                return BattleResult.KLG_VIC;
            }
            if (klgPower < 1)
            {
                return BattleResult.FED_VIC;
            }
            int fedAlliPower = UnitList.ShipToAlliancePower(fedPower);
            int klgAlliPower = UnitList.ShipToAlliancePower(klgPower);
            // Ratio of alliance-scaled powers, Fed over Klingon. For example 24 against 10 gives
            // 2.4, so the Klingons retreat; 6 against 10 gives 0.6, so the Feds retreat. Anything
            // from 0.7 up to just under 2.4 lets the fight go on.
            double ratio = fedAlliPower * 1.0 / klgAlliPower;
            if (ratio >= 2.4)
            {
                return BattleResult.KLG_RETREAT;
            }
            if (ratio < 0.7)
            {
                return BattleResult.FED_RETREAT;
            }
            // Once the round counter passes 6, a battle still in the balanced band ends with no
            // victor rather than running on.
            if (Utility.mWorkingValues.CurrentRound > 6)
            {
                return BattleResult.NO_VICTOR;
            }
            return BattleResult.STILL_GOING;
        }
    }
}
