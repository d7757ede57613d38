/*
 * Holds one planet's persisted game state (id, name, colony size, owning side, per-alliance power,
 * texture type, satellite and gun counts) alongside display state that is not persisted, and draws
 * the planet on screen. Layout comes first: PlanetAreaByIndex stores the near, mid or far suffix
 * in mDistanceOut and returns the planet's rectangle, and Draw builds every texture name from that
 * suffix. SetRoundPower or SetAlliancePower sizes the power boxes and loads the power numbers that
 * Draw shows. While a planet is being conquered, AdjustOpaqueness pulses the owner and reduce
 * overlays. AddSatellites turns the pending count in mNumSat into immobile satellite units, capped
 * per planet.
 */
using System;
using System.Linq;
using System.Text;

namespace Fed2
{
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using NLog;
    using MidaRo.BribeVan;
    using MidaRo.ScLib;

    /// <summary>
    /// Marked serializable, and ToXML and FromXML use XmlSerializer on the public properties, so
    /// the public Value properties not marked XmlIgnore form the saved shape of a planet.
    /// </summary>
    [Serializable()]
    public class PlanetItem : SurfaceItem
    {
        /// <summary>
        /// Cap on immobile units of the owning alliance at one planet; AddSatellite stops adding
        /// once this many exist.
        /// </summary>
        public const int MAX_SAT_AT_PLANET = 3;
        /// <summary>
        /// Relative size passed to Utility.GetConsolasBoldFont for the power numbers, both when
        /// measuring the box and when drawing the text.
        /// </summary>
        public const int POWER_RELATIVE_FONT = 2;
        public const int MAX_SHIPS_AT_PLANET = 12;   // Each player can park this many ships above the planet.

        public enum ColonySize { SMALL, MEDIUM, LARGE, NONE };

        //=====================================================================
        #region Fields

        public static string CLASS_NAME = typeof(PlanetItem).Name;

        /// <summary>
        /// Planet id; unit counts such as CountShips and CountHumanShips take it to find units at
        /// this planet, and new satellites record it as their location.
        /// </summary>
        int mId;
        string mHumanName;
        ColonySize mSz;
        /// <summary>
        /// Owning side; it maps to an alliance through mAllList, which decides owner symbols,
        /// nearness, the conquest overlay and the box colours.
        /// </summary>
        Player.SideColor mOwner;
        /// <summary>
        /// Klingon and Federation power at this planet, -1 after Reset until one of the
        /// SetRoundPower or SetAlliancePower methods fills them in.
        /// </summary>
        int mKlgPower;
        int mFedPower;
        /// <summary>
        /// Texture name prefix; Draw and PlanetAreaByIndex append mDistanceOut to it, so "moon"
        /// plus "far" looks up "moonfar".
        /// </summary>
        string mPlanetType;
        /// <summary>
        /// Overwritten by PlanetAreaByIndex on each layout pass, so the value read from XML only
        /// matters until the first layout.
        /// </summary>
        string mDistanceOut;  // near, mid, far
        /// <summary>
        /// Satellites waiting to be created; AddSatellites consumes it and sets it to 0, and -1
        /// after Reset adds none.
        /// </summary>
        int mNumSat;
        int mNumGun;

        // These members are not persisted.
        Vector2 mPowerboxSize;
        /// <summary>
        /// Copied by Set(PlanetItem) but never read here; drawing uses POWER_RELATIVE_FONT
        /// directly.
        /// </summary>
        int mPowerFont;
        /// <summary>
        /// Opacity handed to DrawOpaqueTexture, kept within 0 to 100 by AdjustOpaqueness.
        /// </summary>
        int mCurOpaqueness;
        /// <summary>
        /// Step added to mCurOpaqueness on each AdjustOpaqueness call; its sign flips at either
        /// bound.
        /// </summary>
        int mOpaqueDirection;
        /// <summary>
        /// When false, AdjustOpaqueness does nothing and Draw skips the reduce overlay, so the
        /// owner symbol stays at its current opacity.
        /// </summary>
        bool mIsBeingConquered;
        #endregion
        //=====================================================================
        #region Properties
        public int IdValue
        {
            get { return mId; }
            set { mId = value; }
        }

        public string HumanNameValue
        {
            get { return mHumanName; }
            set { mHumanName = value; }
        }

        public ColonySize SzValue
        {
            get { return mSz; }
            set { mSz = value; }
        }
        public Player.SideColor OwnerValue
        {
            get { return mOwner; }
            set { mOwner = value; }
        }

        public int KlgPowerValue
        {
            get { return mKlgPower; }
            set { mKlgPower = value; }
        }
        public int FedPowerValue
        {
            get { return mFedPower; }
            set { mFedPower = value; }
        }
        public string PlanetTypeValue
        {
            get { return mPlanetType; }
            set { mPlanetType = value; }
        }

        public string DistanceOutValue
        {
            get { return mDistanceOut; }
            set { mDistanceOut = value; }
        }

        public int NumSatValue
        {
            get { return mNumSat; }
            set { mNumSat = value; }
        }

        public int NumGunValue
        {
            get { return mNumGun; }
            set { mNumGun = value; }
        }
            
        /// <summary>
        /// XmlIgnore keeps the animation state out of XML, so a deserialized planet gets 100, -5
        /// and false from the Reset run by the parameterless constructor.
        /// </summary>
        [XmlIgnore]
        public int CurOpaquenessValue
        {
            get { return mCurOpaqueness; }
            set { mCurOpaqueness = value; }
        }

        [XmlIgnore]
        public int OpaqueDirectionValue
        {
            get { return mOpaqueDirection; }
            set { mOpaqueDirection = value; }
        }

        [XmlIgnore]
        public bool IsBeingConqueredValue
        {
            get { return mIsBeingConquered; }
            set { mIsBeingConquered = value; }
        }
        #endregion
        //=====================================================================
        #region Constructors
        public PlanetItem()
        {
            // The parameterless constructor is also the one XmlSerializer uses, so every
            // deserialized planet starts from these Reset defaults before its properties are
            // filled.
            Reset();
        }

        /// <summary>
        /// aStripName becomes the texture prefix mPlanetType; the distance suffix always starts as
        /// "near".
        /// </summary>
        public PlanetItem(int aId, string aName, ColonySize aSz, Player.SideColor aOwner, int aKlgCnt, int aFedCnt,
            string aStripName, int aNumSat, int aNumGun)
        {
            Set(aId, aName, aSz, aOwner, aKlgCnt, aFedCnt, aStripName, aNumSat, aNumGun);
        }

        /// <summary>
        /// Copy constructor
        /// <param name="aItem"></param>
        /// </summary>
        public PlanetItem(PlanetItem aItem)
        {
            // Copies through Set(PlanetItem), which does not run Reset first, so the copy takes
            // the source's display state as well as its game state.
            Set(aItem);
        }
        #endregion
        //=====================================================================
        #region Methods
        public new void Reset()
        {
            // Base Reset runs first, then the defaults of this class; -1 and empty strings mark
            // values not yet set.
            base.Reset();
            mPowerFont = POWER_RELATIVE_FONT;
            mId = -1;
            mHumanName = "";
            mSz = ColonySize.NONE;
            mOwner = Player.SideColor.INVALID;
            mKlgPower = -1;
            mFedPower = -1;
            mPlanetType = "";
            mDistanceOut = "near";
            mNumSat = -1;
            mNumGun = -1;
            mCurOpaqueness = 100;
            mOpaqueDirection = -5;
            mIsBeingConquered = false;
        }

        /// <summary>
        /// Reset runs first, so every display field goes back to its default before the game values
        /// are written.
        /// </summary>
        public void Set(int aId, string aName, ColonySize aSz, Player.SideColor aOwner, int aKlgPower, int aFedPower, string aStripName, int aNumSat, int aNumGun)
        {
            Reset();
            mId = aId;
            mHumanName = aName;
            mSz = aSz;
            mOwner = aOwner;
            mKlgPower = aKlgPower;
            mFedPower = aFedPower;
            mPlanetType = aStripName;
            mDistanceOut = "near";
            mNumSat = aNumSat;
            mNumGun = aNumGun;
        }
        /// <summary>
        /// Set method, which duplicates another object's members.
        /// <param name="aFrom"></param>
        /// </summary>
        public void Set(PlanetItem aFrom)
        {
            // A null aFrom throws here; ReadFile relies on its catch to turn that into a false
            // result.
            mId = aFrom.mId;
            mHumanName = aFrom.mHumanName;
            mSz = aFrom.mSz;
            mOwner = aFrom.mOwner;
            mKlgPower = aFrom.mKlgPower;
            mFedPower = aFrom.mFedPower;
            mPlanetType = aFrom.mPlanetType;
            mDistanceOut = aFrom.mDistanceOut;
            mNumSat = aFrom.mNumSat;
            mNumGun = aFrom.mNumGun;

            mPowerFont = aFrom.mPowerFont;
            mCurOpaqueness = aFrom.mCurOpaqueness;
            mOpaqueDirection = aFrom.mOpaqueDirection;
            mIsBeingConquered = aFrom.mIsBeingConquered;
        }
        /// <summary>
        /// Output values to string, allowing for a null value.
        /// </summary>
        /// <returns></returns>
        public static string ToStringP(PlanetItem aValue)
        {
            // Lets callers log a possibly null planet without a null check of their own.
            if (aValue == null)
                return "null";
            else
                return aValue.ToString();
        }

        public override string ToString()
        {
            // Leaves out mDistanceOut and mNumGun, so two planets differing only in those print
            // the same.
            return "mId=" + mId
                + ", mHumanName='" + mHumanName
                + "', mSz='" + mSz + "'"
                + ", mOwner='" + mOwner + "'"
                + ", mKlgPower=" + mKlgPower
                + ", mFedPower=" + mFedPower
                + ", mPlanetType='" + mPlanetType
                + "', mNumSat=" + mNumSat
                ;
        }
        /// <summary>
        /// Write method to log file using indentation.
        /// Example code:
        /// Fi1.Logit(LogLevel.INFO, "", "Tester: fi1", LogDocDepth.MINIMUM);  
        /// Fi1.Logit(LogLevel.INFO, "   ", "Tester: fi1:", LogDocDepth.MINIMUM;
        /// </summary>
        /// <param name="aLevel">level to log at</param>
        /// <param name="aIndent">indentation to add</param>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader,
            IdLibrary.LogDocDepth aDepth)
        {
            // Builds the text through LogitDetailToString, which returns an empty string when the
            // level is filtered out; the empty string is still passed to the logger.
            string tmp = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, tmp);
        } 

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader,
            IdLibrary.LogDocDepth aDepth)
        {
            // Check for WithinLoggerLevel, so we avoid doing DocDepth processing.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return "";
            // The level check above returns before any string is built, so detailed formatting
            // costs nothing when the level is off.
            StringBuilder sb = new StringBuilder();
            // MINIMUM gives one line built from ToString; every other depth gives a header, three
            // indented field lines and an end marker, each ended by a newline.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
                sb.Append(aIndent + aHeader + " " + this.ToString());
            else
            {
                sb.AppendLine(aIndent + aHeader + " PlanetItem (" + aDepth + "):");
                sb.AppendLine(aIndent + "    " + "mId=" + mId
                    + ", mHumanName='" + mHumanName
                    + "', mSz='" + mSz + "'");
                sb.AppendLine(aIndent + "    mOwner='" + mOwner + "'"
                    + ", mKlgPower=" + mKlgPower
                    + ", mFedPower=" + mFedPower);
                sb.AppendLine(aIndent + "    " + "mPlanetType='" + mPlanetType
                    + "', mNumSat=" + mNumSat);
                sb.AppendLine(aIndent + "    " + "End of PlanetItem");
            }
            return sb.ToString();
        }

        /// <summary>
        ///	Serialize this Value
        /// </summary>
        public string ToXML()
        {
            try
            {
                // Uses a UTF-8 string writer so the XML declaration states UTF-8 rather than the
                // UTF-16 of an ordinary StringWriter.
                XmlSerializer xmlSerializer =
                    new XmlSerializer(typeof(PlanetItem));
                using (StringWriter stringWriter = new IdLibrary.Utf8StringWriter())
                {
                    xmlSerializer.Serialize(stringWriter, this);
                    return stringWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                // Logs the failure and then rethrows it wrapped, so callers still see an
                // exception.
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        ///	Deserialize the specified XML string into a PlanetItem object
        /// </summary>
        public PlanetItem FromXML(string xml)
        {
            PlanetItem result = null;
            // A null or empty string returns null without touching the serializer; callers must
            // handle that null.
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(PlanetItem));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // With DTD processing prohibited and no resolver, a document that contains a
                    // DOCTYPE makes the reader throw, which the catch below wraps.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
                    {
                        result = (PlanetItem)xmlSerializer.Deserialize(reader);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false on any failure, including an exception from ToXML, and logs it at Info
        /// instead of throwing.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                // If Write throws, the writer is disposed and the method returns false.
                using StreamWriter sw = new StreamWriter(fileName);
                // The whole XML text is built in memory first, then written in one call.
                sw.Write(this.ToXML());
                sw.Close();
            }
            catch (Exception ex)
            {
                // Failures are logged at Info level, not Error.
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces this object's members with the file's contents; on false the object may have
        /// been left unchanged.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                // The using declaration disposes the reader, also when ReadToEnd fails.
                using StreamReader sr = new StreamReader(fileName);
                string stXML = sr.ReadToEnd();
                sr.Close();
                // An empty file makes FromXML return null, and Set(null) then throws, so ReadFile
                // returns false.
                PlanetItem planet = FromXML(stXML);
                this.Set(planet);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Self-test: builds samples, logs them, writes sample 1 to a file, reads it back into a
        /// default planet and logs the result; it returns false at the first failing step.
        /// </summary>
        public static bool Tester()
        {
            // A relative name, so the file is written to and read from the process's current
            // directory.
            string xmlName = "testPlanet.xml";
            // Construct simple objects

            logger.Info("");
            logger.Info("Tester:1:");
            PlanetItem fi1;
            PlanetItem fi2;
            PlanetItem fi3; // Obtained from CopyConstruction
            bool bResult;

            try
            {
                fi1 = new PlanetItem();
                fi2 = PlanetItem.BuildSample(1);      // Sample 1
                fi3 = new PlanetItem(fi2);
                fi3.IdValue = 2;
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return false;
            }
            // Common tests
            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + PlanetItem.ToStringP(fi2) + "]");
                logger.Info("");
                fi2.Logit(LogLevel.Info, "", "Tester: Logit without indent:", IdLibrary.LogDocDepth.MAX);
                fi3.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", IdLibrary.LogDocDepth.MINIMUM);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Logit test got ex: " + ex);
                return false;
            }
            try
            {
                logger.Info("");
                if (!fi2.WriteFile(xmlName))
                {
                    logger.Info("Tester: WriteFile(" + xmlName + ") failed, returning false");
                    return false;
                }
                bResult = fi1.ReadFile(xmlName);
                if (!bResult)
                {
                    logger.Info("Tester: Read " + xmlName + " failed, returning false");
                    return false;
                }
                fi1.Logit(LogLevel.Info, "", "Tester: Read " + xmlName + ":", IdLibrary.LogDocDepth.MAX);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return false;
            }
            logger.Info("Tester: tests completed successfully");
            return true;
        }

        /// <summary>
        /// Values 1 to 3 give fixed, filled samples; any other value logs and returns a default
        /// planet.
        /// </summary>
        public static PlanetItem BuildSample(int aValue)
        {
            logger.Info("BuildSample: aValue='" + aValue + "'");
            if (aValue == 1)
                return new PlanetItem(1, "aaa", ColonySize.NONE, Player.SideColor.WHITE,
                    1, 1, "1", 1, 1);
            else if (aValue == 2)
                return new PlanetItem(2, "bbb", ColonySize.SMALL, Player.SideColor.YELLOW,
                    2, 2, "2", 2, 2);
            else if (aValue == 3)
                return new PlanetItem(3, "ccc", ColonySize.MEDIUM, Player.SideColor.RED, 
                    3, 3, "3", 3, 3);
            return new PlanetItem();
        }

        /// <summary>
        /// Sets the id to 2 and always returns true.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Info("UpdateSample:1: mId = 2");
            this.mId = 2;
            return true;
        }

        /// <summary>
        /// Do this during Fed1 era.
        /// </summary>
        /// <param name="roundList"></param>
        public void SetRoundPower(RoundList roundList)
        {
            // Size the power box
            SpriteFont useFont = Utility.GetConsolasBoldFont(POWER_RELATIVE_FONT);
            // The box is measured from "99*" plus 10 pixels on each axis, sizing it for a
            // two-digit value with a marker; longer numbers are still centred in the same box.
            Vector2 patternSize = useFont.MeasureString("99*");
            mPowerboxSize = new Vector2(patternSize.X + 10, patternSize.Y + 10);
            // Power here comes from the round list; SetAlliancePower takes it from the unit list
            // instead.
            mFedPower = roundList.GetAlliancePower(this, Alliance.FED_ID);
            mKlgPower = roundList.GetAlliancePower(this, Alliance.KLG_ID);
        }

        /// <summary>
        /// Do this during Fed2 era.
        /// </summary>
        public void SetAlliancePower()
        {
            // Size the power box
            SpriteFont useFont = Utility.GetConsolasBoldFont(POWER_RELATIVE_FONT);
            // Same sizing as SetRoundPower; until one of the two runs, mPowerboxSize is zero and
            // the boxes have no area.
            Vector2 patternSize = useFont.MeasureString("99*");
            mPowerboxSize = new Vector2(patternSize.X + 10, patternSize.Y + 10);

            // Power comes from the global unit list, with a different third argument for each
            // alliance.
            mFedPower = Utility.mUnits.GetAlliancePower(this, Alliance.FED_ID, true);
            mKlgPower = Utility.mUnits.GetAlliancePower(this, Alliance.KLG_ID, false);
        }

        public override string GetDerivedType()
        {
            return CLASS_NAME;
        }

        /// <summary>
        /// Meant to be called once per frame; each call moves opacity one step, so with a step of 5
        /// a full fade from 100 to 0 and back takes about 40 calls.
        /// </summary>
        public void AdjustOpaqueness()
        {
            // Does nothing unless a conquest is in progress, leaving opacity where it was.
            if (!mIsBeingConquered)
                return;
            // Example: at 0 with direction -5 the sum is -5, which is clamped to 0 and the
            // direction becomes +5; at 100 with +5 it hits 105, is clamped to 100 and turns back
            // to -5.
            mCurOpaqueness += mOpaqueDirection;
            if (mCurOpaqueness < 0)
            {
                mCurOpaqueness = 0;
                mOpaqueDirection *= -1;  // Go the other way
            }
            else if (mCurOpaqueness > 100)
            {
                mCurOpaqueness = 100;
                mOpaqueDirection *= -1;  // Go the other way
            }
        }

        /// <summary>
        /// Restores the same values Reset uses for the three conquest fields, stopping the pulse at
        /// full opacity.
        /// </summary>
        public void ResetConquer()
        {
            mIsBeingConquered = false;
            mCurOpaqueness = 100;
            mOpaqueDirection = -5;
        }

        /// <summary>
        /// Draws in layers: planet, owner symbol, marker for human ships present, conquest overlay,
        /// then two power boxes.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            Texture2D planetTx;
            // Depends on mDistanceOut set by PlanetAreaByIndex, so layout has to run before
            // drawing.
            string texName = mPlanetType + mDistanceOut;
            planetTx = Utility.mTextureList.GetTexture2D(texName);
            aSpriteBatch.Draw(planetTx, mScreenArea, Color.White);

            // Draw owner - Note that values are from Fed1, so dropped 2.0
            if (this.OwnerValue == Player.SideColor.WHITE)
            {
                // Only WHITE and RED owners get a symbol; any other side leaves texName null and
                // no symbol is drawn.
                texName = "fplsym" + mDistanceOut;
            }
            else if (this.OwnerValue == Player.SideColor.RED)
            {
                texName = "kplsym" + mDistanceOut;
            }
            else
                texName = null;

            // The symbol uses mCurOpaqueness, so it pulses while the planet is being conquered.
            if (texName != null)
            {
                Utility.DrawOpaqueTexture(aSpriteBatch, mScreenArea, texName, mCurOpaqueness);
            }

            // Draw ship presence
            int hisHumanShips = Utility.mUnits.CountHumanShips(mId, false, UnitItem.Mobility.MOBILE);
            // Finds the current planet so the ship marker is hidden on it; with no current planet,
            // currId stays -1 and every planet with ships gets the marker.
            PlanetItem current = Utility.mPlanets.GetCurrentItem();
            int currId = -1;
            if (current != null)
            {
                currId = current.mId;
            }
            // Drawn only when mobile human ships are here and this is not the current planet.
            if ((hisHumanShips > 0) && (this.mId != currId))
            {
                Texture2D shipTx = Utility.mTextureList.GetTexture2D("presentfar");
                // The marker sits left of the planet by a quarter of its height and starts three
                // quarters of the way down, drawn at the texture's own size.
                var present = new Rectangle((int)(mScreenArea.X - (mScreenArea.Height * 0.25)),
                    (int)(mScreenArea.Y + (mScreenArea.Height * 0.75)),
                    shipTx.Width, shipTx.Height);
                aSpriteBatch.Draw(shipTx, present, Color.White);
            }

            // Draw conquering level
            int myallianceNum = Utility.mAllList.GetAllianceNumFromSide(mOwner);
            // The reduce overlay shows only when conquest is under way, the owner maps to the
            // Federation alliance and the planet still has a colony.
            if (mIsBeingConquered && (myallianceNum == Alliance.FED_ID) && (mSz != ColonySize.NONE))
            {
                texName = "reduce" + mDistanceOut;
                Utility.DrawOpaqueTexture(aSpriteBatch, mScreenArea, texName, mCurOpaqueness);
            }

            // Draw power for current planet
            Vector2 upperLeft = OffCenterline(-2, true);  
            // With a negative offset the Klingon box ends 2 pixels above the vertical centre, and
            // with a positive one the Federation box starts 2 pixels below it, leaving a 4 pixel
            // gap.
            DrawPower(aSpriteBatch, Alliance.KLG_ID, upperLeft);
            upperLeft = OffCenterline(2, true);  
            DrawPower(aSpriteBatch, Alliance.FED_ID, upperLeft);
        }

        /// <summary>
        /// The x position is 70% across the planet for the current planet, otherwise 10 pixels past
        /// its right edge; y starts at the vertical centre.
        /// </summary>
        private Vector2 OffCenterline(int aYAdj, bool aIsCurrentPlanet)
        {
            Vector2 rVal;
            // Draw only passes true, so the other branch is not reached from here.
            if (aIsCurrentPlanet)
            {
                rVal = new Vector2((int)(mScreenArea.X + (mScreenArea.Width * 0.7)),
                    mScreenArea.Y + mScreenArea.Height / 2);
            }
            else
            {
                rVal = new Vector2(mScreenArea.X + mScreenArea.Width + 10,
                    mScreenArea.Y + mScreenArea.Height / 2);
            }
            // aYAdj is really to allow for the symbols above
            if (aYAdj < 0)
                return new Vector2(rVal.X, rVal.Y + aYAdj - mPowerboxSize.Y);
            else
                return new Vector2(rVal.X, rVal.Y + aYAdj);
        }

        /// <summary>
        /// Draws a black box with a 2 pixel border, fills the inside with a colour that flags the
        /// power state, and centres the number in black.
        /// </summary>
        private void DrawPower(SpriteBatch aSpriteBatch, int aSideId, Vector2 aUpperLeft)
        {
            // Looked up from the owner, so a Klingon-held planet never shows its own Klingon power
            // in red.
            int allianceNum = Utility.mAllList.GetAllianceNumFromSide(mOwner);
            Rectangle r = new Rectangle((int)aUpperLeft.X, (int)aUpperLeft.Y,
                        (int)mPowerboxSize.X, (int)mPowerboxSize.Y);
            // The box rectangle doubles as the source rectangle, so the black texture must be at
            // least as large as the box to fill it.
            aSpriteBatch.Draw(Utility.blackTx, r, r, Color.White);

            // Light gray unless one of the conditions below picks red or white.
            Texture2D useTx = Utility.ltgrayTx;
            if (aSideId == Alliance.KLG_ID)
            {
                if ((allianceNum != Alliance.KLG_ID) && (mKlgPower > 0))
                    useTx = Utility.redTx;
            }
            else if (aSideId == Alliance.FED_ID)
            {
                // Integer division: with Klingon power 7 the threshold is 3, so Federation power 1
                // or 2 turns the box white, while 3 does not.
                if (mFedPower > 0 && mFedPower < (mKlgPower / 2))
                    useTx = Utility.whiteTx;
            }
            // Inset by 2 pixels on every side, leaving the black border visible around the fill.
            Rectangle ri = new Rectangle((int)aUpperLeft.X + 2, (int)aUpperLeft.Y + 2,
                        (int)mPowerboxSize.X - 4, (int)mPowerboxSize.Y - 4);
            aSpriteBatch.Draw(useTx, ri, ri, Color.White);

            SpriteFont useFont = Utility.GetConsolasBoldFont(POWER_RELATIVE_FONT);
            Vector2 size;
            string powStr;
            if (aSideId == Alliance.FED_ID)
                powStr = mFedPower.ToString();
            else
                powStr = mKlgPower.ToString();
            // Measured per value so any number of digits is centred in the inner rectangle.
            size = useFont.MeasureString(powStr);
            aSpriteBatch.DrawString(useFont, powStr,
                new Vector2(ri.X + (ri.Width - size.X) / 2, ri.Y + (ri.Height - size.Y) / 2),
                Color.Black);
         }

        /// <summary>
        /// We need to do the drawing, since the other planets may not be in the same place depending
        /// on how many ships there are.
        /// </summary>
        /// <param name="aCnt"></param>
        /// <param name="aCurIdx"></param>
        /// <param name="idx"></param>
        public Rectangle PlanetAreaByIndex(int aCnt, int aCurIdx, int idx)
        {
            // Stores the nearness suffix as a side effect; Draw later builds all its texture names
            // from it.
            mDistanceOut = PlanetNearness(aCurIdx == idx);

            Texture2D planetTx = Utility.mTextureList.GetTexture2D(mPlanetType + mDistanceOut);
            // With no texture for this type and distance an empty rectangle is returned, and no
            // position is worked out.
            if (planetTx == null)
                return new Rectangle();
            int x = 0, y = 0;

            // The current planet is placed on its own; every other index goes through the battle
            // or base layout below.
            if (idx == aCurIdx)
            { // Draw current in bottom right corner
                // A near planet sits in the bottom right corner with a 10 pixel margin from both
                // edges.
                if (mDistanceOut == "near")
                {
                    x = ScreenDimensions.mClientWidth - planetTx.Width - 10;
                    y = ScreenDimensions.mClientHeight - planetTx.Height - 10;
                }
                else
                {
                    // Mid distance centres the planet at 30% across and 40% down the client area.
                    Point useCenter = ScreenDimensions.PercentToClient(30, 40);
                    Utility.CenterToUpperLeft(useCenter.X, useCenter.Y, planetTx.Width, planetTx.Height,
                        out x, out y);
                }
            }
            else
            {
                if (Utility.mWorkingValues.IsBattlePhase())
                {
                    // During battle the other planets are moved far off screen, to -1280 on both
                    // axes, so they are not seen.
                    x = -1280;  // -320 * 4;
                    y = x;
                }
                else
                {
                    // Outside battle the index picks a fixed screen position from
                    // SetPlanetBasePos.
                    SetPlanetBasePos(aCnt, idx, planetTx.Width, planetTx.Height, out x, out y);
                }
            }
            return new Rectangle(x, y, planetTx.Width, planetTx.Height);
        }

        /// <summary>
        /// Non-current planets are always "far"; the current one is "near" when its owner belongs
        /// to the current alliance, otherwise "mid".
        /// </summary>
        private string PlanetNearness(bool aIsCurrent)
        {
            if (!aIsCurrent)
                return "far";
            Alliance cur = Utility.mAllList.GetCurAlliance();
            Alliance mine = Utility.mAllList.GetAllianceFromSide(mOwner);
            // Either alliance lookup failing, for example an unowned planet, gives "mid".
            if ((cur == null) || (mine == null))
                return "mid";
            if (cur.AllNum == mine.AllNum)
                return "near";
            return "mid";
        }

        private static void SetPlanetBasePos(int aCnt, int idx, int aWidth, int aHeight,
            out int x, out int y)
        {
            x = 0;
            y = 0;
            int adjXForPlayer = 100;
            Point usePt = Point.Zero;
            int unitWidth, unitHeight;

            // unitWidth and unitHeight are computed from the client size but the position below
            // comes only from the index.
            if (aCnt > 8)
                unitWidth = (ScreenDimensions.mClientWidth - adjXForPlayer) / 6;
            else
                unitWidth = (ScreenDimensions.mClientWidth - adjXForPlayer) / 5;

            int adjForScore = 100;
            unitHeight = (ScreenDimensions.mClientHeight - adjForScore) / 4;

            // Indexes 0 to 8 map to fixed percentage centres; any other index leaves usePt at
            // zero, so the planet is centred on the client origin and its upper left becomes
            // negative.
            switch (idx)
            {
                case 0: // Top left corner, left top
                    usePt = ScreenDimensions.PercentToClient(15, 20);
                    break;
                case 1: // Top left corner, right bottom
                    usePt = ScreenDimensions.PercentToClient(30, 16);
                    break;
                case 2: // Top left corner, left bottom
                    usePt = ScreenDimensions.PercentToClient(10, 40);
                    break;
                case 3: // Top middle corner
                    usePt = ScreenDimensions.PercentToClient(45, 14);
                    break;
                case 4: // Center, left bottom
                    usePt = ScreenDimensions.PercentToClient(8, 60);
                    break;
                case 5:
                    usePt = ScreenDimensions.PercentToClient(60, 14);
                    break;
                case 6:
                    usePt = ScreenDimensions.PercentToClient(7, 80);
                    break;
                case 7:
                    usePt = ScreenDimensions.PercentToClient(75, 14);
                    break;
                case 8:
                    usePt = ScreenDimensions.PercentToClient(90, 14);
                    break;
            }
            // Converts the chosen centre into an upper-left corner for a texture of the given
            // size.
            Utility.CenterToUpperLeft(usePt.X, usePt.Y, aWidth, aHeight, out x, out y);
        }

        /// <summary>
        /// Display words for the colony size; NONE and any other value give "Uninhabited", the only
        /// one capitalised.
        /// </summary>
        internal string GetColonySizeString()
        {
            switch (mSz)
            {
                case ColonySize.LARGE: return "colony";
                case ColonySize.MEDIUM: return "settlement";
                case ColonySize.SMALL: return "outpost";
                default: return "Uninhabited";
            }
        }

        /// <summary>
        /// Returns -1 when the owner maps to no alliance; AddSatellite passes that on to its ship
        /// count.
        /// </summary>
        public int GetOwningAllianceNum()
        {
            Alliance alliance = Utility.mAllList.GetAllianceFromSide(mOwner);
            // A null alliance here means the side has no alliance, such as an invalid owner.
            if (alliance == null)
                return -1;
            return alliance.AllNum;
        }

        /// <summary>
        /// Drops one level per call: LARGE to MEDIUM to SMALL, and from SMALL or NONE to no colony.
        /// </summary>
        public void DropCivLevel()
        {
            switch(mSz)
            {
                case ColonySize.LARGE:
                    mSz = ColonySize.MEDIUM;
                    break;
                case ColonySize.MEDIUM:
                    mSz = ColonySize.SMALL;
                    break;
                // Losing the last colony also changes the texture prefix to "moon", so Draw then
                // looks up moon textures.
                default:
                    mSz = ColonySize.NONE;
                    mPlanetType = "moon";
                    break;
            }
        }

        /// <summary>
        /// Decide, by colony size, whether this planet produces a satellite.
        /// </summary>
        /// <returns>1 if a satellite is produced, otherwise 0</returns>
        internal int ProduceSatellite()
        {
            // LARGE always yields and NONE never does; only MEDIUM and SMALL need a roll.
            int chancePct;
            switch (mSz)
            {
                case ColonySize.LARGE:
                    return 1;
                case ColonySize.MEDIUM:
                    chancePct = 66;
                    break;
                case ColonySize.SMALL:
                    chancePct = 33;
                    break;
                default:
                    return 0;
            }
            // Next(100) returns 0 to 99.
            int rnd = Utility.random.Next(100);
            // Because of the <= test, MEDIUM succeeds on 0 to 66, 67 out of 100 values, and SMALL
            // on 0 to 33, 34 out of 100.
            if (rnd <= chancePct)
                return 1;
            return 0;
        }

        /// <summary>
        /// See if there are more than MAX_SHIPS_AT_PLANET at a planet
        /// Note that this should be checked before new credits
        /// are added for the next round.
        /// </summary>
        /// <param name="aAllId"></param>
        public bool OverFull(int aAllId)
        {
            // Counts all ships of the alliance at this planet, mobile and immobile.
            int numShips = Utility.mUnits.CountShips(aAllId, mId, false,
                UnitItem.Mobility.BOTH);

            // True only above the limit: 13 ships is overfull, 12 is not.
            int diff = numShips - MAX_SHIPS_AT_PLANET;
            return (diff > 0);
        }

        /// <summary>
        /// How many more ships can fit above a planet?
        /// Note that this is FED specific.
        /// </summary>
        /// <returns></returns>
        public int GetSlotsAvailable()
        {
            // Always counts Federation ships, whoever owns the planet.
            int numShips = Utility.mUnits.CountShips(Alliance.FED_ID, mId, false,
                UnitItem.Mobility.BOTH);

            int slots = MAX_SHIPS_AT_PLANET - numShips;
            // Clamped so an overfull planet reports 0: 14 ships gives -2, returned as 0.
            if (slots < 0)
                return 0;
            return slots;
        }

        /// <summary>
        /// Add this planet's pending satellites to the unit list.
        /// </summary>
        /// <param name="unitList"></param>
        public void AddSatellites(UnitList unitList)
        {
            // Each call rechecks the cap, so a pending count of 5 with 1 satellite already present
            // adds only 2.
            for (int i = 0; i < mNumSat; i++)
            {
                AddSatellite(unitList);
            }
            // Cleared even if the cap stopped some additions, so the extra pending satellites are
            // lost rather than carried over.
            mNumSat = 0;
        }

        /// <summary>
        /// Add a satellite to this planet
        /// </summary>
        /// <param name="unitList"></param>
        public void AddSatellite(UnitList unitList)
        {
            // Check for immobiles here
            int allId = GetOwningAllianceNum();
            // Immobile units of the owning alliance at this planet are counted as its satellites
            // for the cap.
            int curSats = unitList.CountShips(allId, mId, false,
                UnitItem.Mobility.IMMOBILE);
            // With MAX_SAT_AT_PLANET of 3 and 3 already present, the result is 0 and nothing is
            // added.
            int numSat = MAX_SAT_AT_PLANET - curSats;
            if (numSat < 1)
                return;
            // The new id also names the unit: "K" for a RED owner, "F" for any other, so id 42
            // gives "K42" or "F42".
            int newId = Utility.GetNextId();
            string name;
            // Only RED gives the K prefix, even though alliance membership decides the scenario
            // case below.
            if (mOwner == Player.SideColor.RED)
                name = "K" + newId;
            else
                name = "F" + newId;
            // Special case for Flagship Mercy, colonies produce old rocs
            UnitItem asat;
            // The current scenario is read on each call; its title selects the special case.
            ScenarioItem curScen = Utility.mScenarioList.GetCurScenario();
            // When the title contains "Mercy" and the owner is in the Federation alliance, the
            // satellite is YELLOW and built with different constructor arguments; otherwise it
            // takes the planet's owner.
            if (curScen.ScenParmValue.Title.Contains("Mercy") && Utility.mAllList.GetAllianceNumFromSide(mOwner) == Alliance.FED_ID)
                asat = new UnitItem(newId, name, UnitItem.ShipSize.SATELLITE,
                Player.SideColor.YELLOW, "", 2, 18, 18, 0, 0, mId, 0, true, false, false,
                    100, -5);
            else
                asat = new UnitItem(newId, name, UnitItem.ShipSize.SATELLITE,
                mOwner, "", 2, 15, 15, 5, 5, mId, 0, true, false, false,
                    100, -5);
            // Strip names are loaded before the unit joins the list, so it is ready to draw once
            // added.
            asat.LoadStripNames();
            unitList.AddItem(asat);
        }
        #endregion
    }
}
