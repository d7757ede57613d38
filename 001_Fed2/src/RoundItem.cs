/*
 * Represents one unit's entry in a battle round: the impulse it starts firing on, a sort order, an
 * id, the unit it wraps, the entry it is shooting at and the impulse its explosion begins. On each
 * impulse a caller can ask NeedFire, and RoundFire then picks a target from the shared RoundList
 * when none is held, plays a fire sound on the first impulse and applies damage to the target's
 * unit while the impulse is at most two past the fire impulse. A lethal hit stamps the target's
 * explode impulse, and from then GetExplosionState drives NeedExplode, RoundExplode's sound and
 * the staged drawing in Draw. The remaining methods copy and log an entry and round-trip it
 * through XML strings and files.
 */
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using NLog;
using static Fed2.IdLibrary;
using MidaRo;
using MidaRo.ScLib;

namespace Fed2
{
    /// <summary>
    /// An entry holds references, not copies, to its unit and target, so damage done through
    /// mTarget changes the unit that the target entry and every other holder of it see.
    /// </summary>
    [Serializable]
    public class RoundItem
    {
        /// <summary>
        /// NONE means no explosion is showing; STAGE1 to STAGE9 map to the nine impulses starting
        /// at mExplode in GetExplosionState, and Draw picks its overlays from them.
        /// </summary>
        public enum ExplosionState { NONE, STAGE1, STAGE2, STAGE3, STAGE4, STAGE5, STAGE6, STAGE7, STAGE8, STAGE9 };
        /// <summary>
        /// Passed to RoundList.RoundSound: FEDPH when the firer's alliance is the Federation, KLGPH
        /// for any other side, BOOM when an explosion starts.
        /// </summary>
        public enum SoundType { FEDPH, KLGPH, BOOM };
        public static string CLASS_NAME = typeof(RoundItem).Name;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        // ---------- Instance Variables ----------
        int mFireImpulse;
        int mSortOrder;
        int mId;
        /// <summary>
        /// Impulse on which this entry's explosion begins; any value below 1 means it is not
        /// exploding, and any value above 0 also stops it firing and zeroes its power.
        /// </summary>
        int mExplode;
        /// <summary>
        /// The unit this entry fights with; its hit points decide whether it fires and whether it
        /// is drawn.
        /// </summary>
        UnitItem mShip;
        /// <summary>
        /// The entry being shot at; damage goes to its mShip, and a killed entry has its own target
        /// cleared.
        /// </summary>
        RoundItem mTarget;

        // ---------- Properties ----------

        public int ImpulseValue
        {
            get { return mFireImpulse; }
            set { mFireImpulse = value; }
        }
        public int ExplodeValue
        {
            get { return mExplode; }
            set { mExplode = value; }
        }
        public int SortOrderValue
        {
            get { return mSortOrder; }
            set { mSortOrder = value; }
        }
        public int IdValue
        {
            get { return mId; }
            set { mId = value; }
        }
        public UnitItem ShipValue
        {
            get { return mShip; }
            set { mShip = value; }
        }
        public RoundItem TargetValue
        {
            get { return mTarget; }
            set { mTarget = value; }
        }
        // ---------- Constructors ----------

        public RoundItem()
        {
            Reset();
        }

        public RoundItem(int aImpulse, int aSortOrder, int aId, UnitItem aShip, RoundItem aTarget, int aExplode)
        {
            Set(aImpulse, aSortOrder, aId, aShip, aTarget, aExplode);
        }

        public RoundItem(RoundItem aItem)
        {
            Set(aItem);
        }

        // -----------------------------------------------------------------------------------------------------------
        // ---------- Methods ----------
        // -----------------------------------------------------------------------------------------------------------

        public void Reset()
        {
            // -1 and null mark unset values; with mExplode at -1 the entry reports no explosion,
            // and with no ship it never fires and has no power.
            mFireImpulse = -1;
            mSortOrder = -1;
            mId = -1;
            mShip = null;
            mTarget = null;
            mExplode = -1;
        }
        public void Set(int aImpulse, int aSortOrder, int aId, UnitItem aShip, RoundItem aTarget, int aExplode)
        {
            mFireImpulse = aImpulse;
            mSortOrder = aSortOrder;
            mId = aId;
            mShip = aShip;
            mTarget = aTarget;
            mExplode = aExplode;
        }
        /// <summary>
        /// Copies the ship and target references, so both entries share them; a null aFrom throws
        /// before any field changes, which ReadFile catches and reports as false.
        /// </summary>
        public void Set(RoundItem aFrom)
        {
            mFireImpulse = aFrom.mFireImpulse;
            mSortOrder = aFrom.mSortOrder;
            mId = aFrom.mId;
            mShip = aFrom.mShip;
            mTarget = aFrom.mTarget;
            mExplode = aFrom.mExplode;
        }

        /// <summary>
        /// Null-tolerant wrapper for logging an entry that may be missing.
        /// </summary>
        public static string ToStringP(RoundItem aValue)
        {
            if (aValue == null)
                return "null";
            return aValue.ToString();
        }   // ToStringP
        public override string ToString()
        {
            // Reports only whether the ship and target are set, not their contents, and leaves out
            // mExplode.
            return "mImpulse=" + mFireImpulse + ", mSortOrder=" + mSortOrder + ", mId=" + mId + ", mShip= " + (mShip == null ? "null" : "set") + ", mTarget= " + (mTarget == null ? "null" : "set");
        }   // ToString

        /// <summary>
        /// For logging.
        /// </summary>
        /// <param name="aLevel"></param>
        /// <param name="aIndent"></param>
        /// <param name="aHeader"></param>
        /// <param name="aDepth"></param>
        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            String temp = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, temp);
        }   // Logit
        /// <summary>
        /// Below MINIMUM, the nested ship and target are logged one depth lower: MAX stays MAX for
        /// the ship, FULL becomes MODERATE and MODERATE becomes MINIMUM. Any other depth prints
        /// "unknown". At MAX the target is logged at FULL, so items that target each other end the
        /// chain.
        /// </summary>
        public string LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Skips building any text when aLevel is not enabled for this class's logger.
            if (!WithinLoggerLevel(logger, aLevel))
                return "";

            StringBuilder sb = new StringBuilder();
            // MINIMUM gives one line built from ToString with no nested output, which is where the
            // recursion stops.
            if (aDepth == LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " " + ToString());
                return sb.ToString();
            }
            sb.AppendLine(aIndent + aHeader + " RoundItem (" + aDepth + "):");
            sb.AppendLine(aIndent + "    mImpulse=" + mFireImpulse + ", mSortOrder=" + mSortOrder + ", mId=" + mId);
            sb.AppendLine();
            if (mShip == null)
                sb.Append(aIndent + "    mShip is null or empty");
            else
            {
                sb.AppendLine(aIndent + "    mShip:");
                string temp;
                switch (aDepth)
                {
                    case LogDocDepth.MAX:
                        // MAX is passed unchanged to the unit, so the unit's own formatter decides
                        // how deep it goes.
                        temp = mShip.LogitDetailToString(aLevel, aIndent + "    ", "", aDepth);
                        break;
                    case LogDocDepth.FULL:
                        temp = mShip.LogitDetailToString(aLevel, aIndent + "    ", "", LogDocDepth.MODERATE);
                        break;
                    case LogDocDepth.MODERATE:
                        temp = mShip.LogitDetailToString(aLevel, aIndent + "    ", "", LogDocDepth.MINIMUM);
                        break;
                    default:
                        temp = "unknown";
                        break;
                }
                sb.AppendLine(temp);
            }
            sb.AppendLine();
            if (mTarget == null)
                sb.Append(aIndent + "    mTarget is null or empty");
            else
            {
                sb.AppendLine(aIndent + "    mTarget:");
                string temp;
                switch (aDepth)
                {
                    case LogDocDepth.MAX:
                        temp = mTarget.LogitDetailToString(aLevel, aIndent + "    ", "", LogDocDepth.FULL);
                        break;
                    case LogDocDepth.FULL:
                        temp = mTarget.LogitDetailToString(aLevel, aIndent + "    ", "", LogDocDepth.MODERATE);
                        break;
                    case LogDocDepth.MODERATE:
                        temp = mTarget.LogitDetailToString(aLevel, aIndent + "    ", "", LogDocDepth.MINIMUM);
                        break;
                    default:
                        temp = "unknown";
                        break;
                }
                sb.AppendLine(temp);
            }
            sb.AppendLine(aIndent + "    End of RoundItem");
            return sb.ToString();
        }   // LogitDetailToString

        /// <summary>
        /// Repackages the private data as an XML string.
        /// </summary>
        /// <returns>XML string</returns>
        public string ToXML()
        {
            string returnString;

            try
            {
                // XmlSerializer writes the public read-write properties, so the target entry is
                // nested inside its own element recursively; a target chain that loops back makes
                // serialization fail, and that failure is rethrown wrapped.
                XmlSerializer serializer = new XmlSerializer(typeof(RoundItem));
                using (StringWriter writer = new Utf8StringWriter())
                {
                    serializer.Serialize(writer, this);
                    returnString = writer.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                // Rethrown so the caller sees the failure; WriteFile turns it into a false result.
                throw new Exception("ToXML", e);
            }

            return returnString;

        }   // ToXML

        /// <summary>
        /// Translates the XML string into a RoundItem object.  The test either needs to be
        /// placed in a try-catch block, or the caller will need to catch Exceptions.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>Reference to the RoundItem object</returns>
        public RoundItem FromXML(string xml)
        {
            // Does not change this entry; it returns a new one, or null for null or empty text, so
            // callers must check before use.
            RoundItem returnNode = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(RoundItem));
                    returnNode = (RoundItem)serializer.Deserialize(new StringReader(xml));     //explicit cast required here
                }
                catch (Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }

            return returnNode;

        }   // FromXML

        /// <summary>
        /// Overwrites fileName with the XML; any failure, including one rethrown by ToXML, is
        /// logged at Info and reported as false.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter str = new StreamWriter(fileName);
                str.Write(ToXML());
                str.Close();
            }
            catch (Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }

            return true;

        }   // Write

        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader str = new StreamReader(fileName);
                String contents = str.ReadToEnd();
                str.Close();
                // An empty file gives null here, Set(null) then throws, so ReadFile returns false
                // and this entry keeps its old values.
                RoundItem temp = FromXML(contents);
                Set(temp);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }

            return true;

        }   // ReadFile

        /// <summary>
        /// Runs a construct, log and file round trip on samples and returns false at the first step
        /// that throws or fails; testRound.xml is written relative to the current directory.
        /// </summary>
        public static bool Tester()
        {
            string fileName = "testRound.xml";
            logger.Info("");
            logger.Info("Tester:1:");
            RoundItem ri1, ri2, ri1a;
            try
            {
                ri1 = new RoundItem();
                ri2 = BuildSample(1);
                // The copy shares ship and target with ri2, so only its impulse differs after the
                // next line.
                ri1a = new RoundItem(ri2);
                ri1a.ImpulseValue = 2;
            }
            catch (Exception e)
            {
                logger.Error("Tester: Constructor test got ex: " + e);
                return false;
            }
            try
            {
                logger.Info("Tester: ToStringP(ri2)=[" + ToStringP(ri2) + "]");
                logger.Info("");
                ri2.Logit(LogLevel.Info, "", "Tester: Logit without indent:", LogDocDepth.MAX);
                ri1a.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", LogDocDepth.MINIMUM);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Logit test got ex: " + e);
                return false;
            }
            bool retcd;
            try
            {
                logger.Info("");
                retcd = ri2.WriteFile(fileName);
                if (!retcd)
                {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                // ri1 starts reset, so a successful read replaces all six of its fields with the
                // values written from ri2.
                retcd = ri1.ReadFile(fileName);
                if (!retcd)
                {
                    logger.Info("Tester: Read " + fileName + " failed, returning false");
                    return false;
                }
                ri1.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":", LogDocDepth.MAX);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Read/Write test got ex: " + e);
                return false;
            }
            logger.Info("Tester: tests completed successfully");
            return true;
        }   // Tester

        /// <summary>
        /// The recursion gives a three-deep target chain for 3 and always ends at a reset entry;
        /// values outside 1 to 3 give only a reset entry.
        /// </summary>
        public static RoundItem BuildSample(int aValue)
        {
            logger.Info("BuildSample: aValue='" + aValue + "'");

            // For values 1 to 3, the impulse, sort order, id and explode value all equal aValue,
            // and the target is the sample one lower (a reset item for 1).
            if (aValue == 1)        // KM #9
            {
                int imp = 1;
                int sor = 1;
                int ids = 1;
                UnitItem usrc = new UnitItem(UnitItem.BuildSample(aValue));
                // The copy constructor makes a new entry that still shares the sample's ship and
                // target references.
                RoundItem rsri = new RoundItem(RoundItem.BuildSample(aValue - 1));
                int exp = 1;
                return new RoundItem(imp, sor, ids, usrc, rsri, exp);
            }
            if (aValue == 2)    // enemy selection test
            {
                int imp = 2;
                int sor = 2;
                int ids = 2;
                UnitItem usrc = new UnitItem(UnitItem.BuildSample(aValue));
                RoundItem rsri = new RoundItem(RoundItem.BuildSample(aValue - 1));
                int exp = 2;
                return new RoundItem(imp, sor, ids, usrc, rsri, exp);
            }
            if (aValue == 3)
            {
                int imp = 3;
                int sor = 3;
                int ids = 3;
                UnitItem usrc = new UnitItem(UnitItem.BuildSample(aValue));
                RoundItem rsri = new RoundItem(RoundItem.BuildSample(aValue - 1));
                int exp = 3;
                return new RoundItem(imp, sor, ids, usrc, rsri, exp);
            }

            return new RoundItem();

        }   // BuildSample

        /// <summary>
        /// Test helper that moves the fire impulse to 2 and always returns true.
        /// </summary>
        public bool UpdateSample()
        {

            logger.Info("UpdateSample:1: mImpulse = 2");
            mFireImpulse = 2;
            return true;
        }   // UpdateSample

        /// <summary>
        /// Needs mShip set, as it reads the unit's hit points without a check. A dead unit with no
        /// explosion stage showing is not drawn, so once STAGE9 has passed the unit disappears from
        /// the screen.
        /// </summary>
        public void Draw(int aCurImpulse, GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            ExplosionState estate = GetExplosionState(aCurImpulse);
            UnitItem shipRef = mShip;
            if (shipRef.CurHpValue <= 0 && estate == RoundItem.ExplosionState.NONE)
                return;
            // The unit is overlaid with exp1 for two impulses, then exp2 alone shows for two, exp3
            // for one, exp3 with the name for one, and the name alone for three; NONE on a live
            // unit draws just the unit.
            switch (estate)
            {
                case ExplosionState.STAGE1:
                case ExplosionState.STAGE2:
                    shipRef.Draw(gameTime, aSpriteBatch);
                    Utility.DrawOpaqueTexture(aSpriteBatch, shipRef.ScreenAreaValue, "exp1", 100);
                    break;
                case ExplosionState.STAGE3:
                case ExplosionState.STAGE4:
                    Utility.DrawOpaqueTexture(aSpriteBatch, shipRef.ScreenAreaValue, "exp2", 100);
                    break;
                case ExplosionState.STAGE5:
                    Utility.DrawOpaqueTexture(aSpriteBatch, shipRef.ScreenAreaValue, "exp3", 100);
                    break;
                case ExplosionState.STAGE6:
                    Utility.DrawOpaqueTexture(aSpriteBatch, shipRef.ScreenAreaValue, "exp3", 100);
                    DrawCenteredName(aSpriteBatch, Utility.GetConsolasBoldFont(2));
                    break;
                case ExplosionState.STAGE7:
                case ExplosionState.STAGE8:
                case ExplosionState.STAGE9:
                    DrawCenteredName(aSpriteBatch, Utility.GetConsolasBoldFont(2));
                    break;

                default:
                    shipRef.Draw(gameTime, aSpriteBatch);
                    break;
            }    // switch
        }   // Draw
        /// <summary>
        /// Centres the name in the unit's screen area: for an area at X 100 that is 80 wide and a
        /// name 40 wide, the text starts at X 120; a name wider than the area starts left of it.
        /// </summary>
        private void DrawCenteredName(SpriteBatch aSpriteBatch, SpriteFont nameFont)
        {
            UnitItem shipRef = mShip;
            Color nameColor = Player.SideToColor(shipRef.OwnerValue, true);
            Vector2 nameSize = nameFont.MeasureString(shipRef.HumanNameValue);
            Vector2 textPos = new Vector2(
                shipRef.ScreenAreaValue.X + (shipRef.ScreenAreaValue.Width - nameSize.X) / 2,
                shipRef.ScreenAreaValue.Y + (shipRef.ScreenAreaValue.Height - nameSize.Y) / 2);
            aSpriteBatch.DrawString(nameFont, shipRef.HumanNameValue, textPos, nameColor);
        }   // DrawCenteredName

        /// <summary>
        /// True for a live unit on the five impulses from mFireImpulse to mFireImpulse+4, so a fire
        /// impulse of 3 gives impulses 3 to 7, although RoundFire only lands damage on the first
        /// three of them.
        /// </summary>
        public bool NeedFire(int aImpulse)
        {
            if (mShip == null || mShip.CurHpValue < 1)
                return false;
            if (aImpulse < mFireImpulse || aImpulse > (mFireImpulse + 4))
                return false;
            return true;
        }   // NeedFire

        public void RoundFire(RoundList aRoundL, int aImpulse)
        {
            // An entry with an explosion set does not fire, and neither does one whose held target
            // is already exploding; both return without any sound or damage.
            if (mExplode > 0)       // if already exploding
                return;
            if (mTarget != null && mTarget.mExplode > 0)    // if target already exploding
                return;
            // A target is chosen only when none is held, so an entry keeps shooting the same
            // target across impulses.
            if (mTarget == null)
                mTarget = SelectTarget(aRoundL);
            if (mTarget == null)        // no action
                return;
            // The fire sound plays once, on the first impulse of the fire window.
            if (aImpulse == mFireImpulse)   // start of fire
            {
                Alliance allref = Utility.mAllList.GetAllianceFromSide(mShip.OwnerValue);
                if (allref.AllNum == Alliance.FED_ID)     // if Federation
                    aRoundL.RoundSound(RoundItem.SoundType.FEDPH);
                else
                    aRoundL.RoundSound(RoundItem.SoundType.KLGPH);
            }
            // Damage lands on the fire impulse and the two after it, so fire impulse 3 damages on
            // 3, 4 and 5; no lower bound is checked here, NeedFire has it.
            if (aImpulse <= mFireImpulse + 2)
                RoundDamage(aImpulse);
        }   // RoundFire
        /// <summary>
        /// Needs mTarget and both units set. Shields soak damage first: a hit of 5 on 3 shield
        /// points leaves 2 for the hull, while a hit of 2 on 3 shield points leaves 1 shield point
        /// and nothing for the hull.
        /// </summary>
        private void RoundDamage(int aImpulse)
        {
            int loss = DetDamage();
            logger.Trace("RoundDamage:1: Id=" + mId + ", hp=" + mShip.CurHpValue + ", dmg=" + loss);
            UnitItem shipRef = mTarget.mShip;
            if (shipRef.CurShValue > 0)     // damage shields first
            {
                if (loss > shipRef.CurShValue)
                {
                    loss -= shipRef.CurShValue;
                    shipRef.CurShValue = 0;
                }
                else
                {
                    shipRef.CurShValue = shipRef.CurShValue - loss;
                    loss = 0;
                }
            }
            // A remaining hit at least equal to the hit points kills: the target's explosion
            // starts on the next impulse and it stops targeting anything, so a remaining hit of 2
            // at impulse 4 against 2 hit points sets its explode value to 5.
            if (loss >= shipRef.CurHpValue)   // if dead, spawn explosion
            {
                mTarget.ExplodeValue = aImpulse + 1;
                mTarget.ShipValue.CurHpValue = 0;
                mTarget.TargetValue = null;
            }
            shipRef.CurHpValue = shipRef.CurHpValue - loss;
            shipRef.LoadStripNames();
            logger.Trace("round_damage:3: after shot at '" + shipRef.HumanNameValue + "', sh=" + shipRef.CurShValue + ", hp=" + shipRef.CurHpValue +
                ", Explode=" + mTarget.ExplodeValue);
        }   // RoundDamage
        /// <summary>
        /// Damage is the firer's current fire power from GetCurFp, raised to at least 1 so every
        /// shot does some harm; no ship gives 0.
        /// </summary>
        private int DetDamage()
        {
            int loss;
            UnitItem shipRef = mShip;
            if (shipRef == null)
                return 0;
            loss = shipRef.GetCurFp();
            if (loss < 1)
                loss = 1;
            return loss;
        }   // DetDamage

        /// <summary>
        /// Asks the round list for entries enemy to this unit's alliance and takes the first after
        /// SortDown, then stores the entry aRoundL returns for that id; null when there are no
        /// enemies or the id is not found.
        /// </summary>
        private RoundItem SelectTarget(RoundList aRoundL)
        {
            // Deal with a potentially many-way melee between the planet, all player fleets and all enemy fleets
            RoundList enemyList = aRoundL.ListEnemyShips(Utility.mAllList.GetAllianceFromSide(mShip.OwnerValue));
            if (enemyList.GetCount() < 1)
                return null;
            enemyList.SortDown();
            RoundItem firstItem = enemyList[0];
            RoundItem returnItem = aRoundL.GetId(firstItem.mId);
            if (returnItem == null)
                logger.Error("sel_target: no target");
            else
                logger.Trace("sel_target: returning tgi:\n" + returnItem.ToString());
            return returnItem;
        }   // SelectTarget

        public bool NeedExplode(int aImpulse)
        {
            return GetExplosionState(aImpulse) != RoundItem.ExplosionState.NONE;
        }   // NeedExplode
        /// <summary>
        /// Each impulse from mExplode to mExplode+8 maps to one stage: with mExplode 5, impulse 5
        /// is STAGE1, 10 is STAGE6 and 13 is STAGE9, while impulse 4 or 14 gives NONE. Impulse 0
        /// always gives NONE.
        /// </summary>
        public RoundItem.ExplosionState GetExplosionState(int aImpulse)
        {
            if (mExplode < 1)
                return RoundItem.ExplosionState.NONE;
            if (aImpulse == 0 || aImpulse < mExplode)
                return RoundItem.ExplosionState.NONE;
            if (aImpulse == mExplode)
                return RoundItem.ExplosionState.STAGE1;
            if (aImpulse == (mExplode + 1))
                return RoundItem.ExplosionState.STAGE2;
            if (aImpulse == (mExplode + 2))
                return RoundItem.ExplosionState.STAGE3;
            if (aImpulse == (mExplode + 3))
                return RoundItem.ExplosionState.STAGE4;
            if (aImpulse == (mExplode + 4))
                return RoundItem.ExplosionState.STAGE5;
            if (aImpulse == (mExplode + 5))
                return RoundItem.ExplosionState.STAGE6;
            if (aImpulse == (mExplode + 6))
                return RoundItem.ExplosionState.STAGE7;
            if (aImpulse == (mExplode + 7))
                return RoundItem.ExplosionState.STAGE8;
            if (aImpulse == (mExplode + 8))
                return RoundItem.ExplosionState.STAGE9;
            return RoundItem.ExplosionState.NONE;

        }   // GetExplosionState

        /// <summary>
        /// Only the first explosion impulse plays the boom, so calls on later stages only write the
        /// trace line.
        /// </summary>
        public void RoundExplode(RoundList aRoundL, int aImpulse)
        {
            logger.Trace("RoundExplode:1: mId=" + mId + ", explode=" + mExplode + ", impulse=" + mFireImpulse);
            if (aImpulse == mExplode)       // if start of explosion
                aRoundL.RoundSound(RoundItem.SoundType.BOOM);
        }   // RoundExplode

        /// <summary>
        /// An entry with an explosion set counts for nothing, even on impulses before the explosion
        /// shows.
        /// </summary>
        public int GetPower()
        {
            if (mShip == null || mExplode > 0)
                return 0;
            return mShip.GetPower();
        }   // GetPower

        /// <summary>
        /// Null when no ship is set; otherwise the alliance found for the unit's owning side.
        /// </summary>
        public Alliance GetAllianceOwner()
        {
            if (mShip == null)
                return null;
            return Utility.mAllList.GetAllianceFromSide(mShip.OwnerValue);
        }   // GetAllianceOwner
    }   // class RoundItem
}   // namespace Fed2
