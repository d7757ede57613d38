/*
 * Holds one animation request (ship move, ship retreat or planet flash) as a type plus generic
 * integer and string arguments whose meaning depends on the type. A CreateXxx method fills the
 * arguments from a unit or planet and adjusts that object's state. The matching XxxEvent method is
 * then called once per step; it moves the unit's screen rectangle or counts down a flash, and it
 * returns true when the animation has finished. The item can also be logged, turned into XML and
 * written to or read from a file.
 */
using System; // for Serializable
using System.IO;
using System.Xml;
using System.Xml.Serialization; // for XmlSerializer
using System.Text; // StringBuilder
using NLog;
using Microsoft.Xna.Framework; // required for Point struct.
using MidaRo.ScLib;

namespace Fed2
{

// ========================================================================
/// <summary>
/// Item for holding animation item details.  Note: Setup to be serializable
/// since we want to be able to save this to disk if we must.
/// </summary>
[Serializable()]
public class AnimItem
{
    public static string CLASS_NAME = typeof(AnimItem).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    #region Members
    // ---------------------------------------------------------------------
    private AnimType mType;
    /// <summary>
    /// PLANET_FLASH is set by CreatePlanetFlash, SHIP_MOVE by CreateShipMove, and SHIP_RETREAT by
    /// both retreat creators; Reset leaves INVALID.
    /// </summary>
    public enum AnimType
    {
        SHIP_MOVE,
        SHIP_RETREAT,
        PLANET_FLASH,
        INVALID,
    }
    //
    private int mImpulse; // countdown
    /// <summary>
    /// Planet id for PLANET_FLASH; unit id for SHIP_MOVE and SHIP_RETREAT.
    /// </summary>
    private int mIntArg1; // use depend on type.
    /// <summary>
    /// Remaining flash steps for PLANET_FLASH, destination planet id for SHIP_MOVE, target screen X
    /// for SHIP_RETREAT.
    /// </summary>
    private int mIntArg2;	// use depend on type
    /// <summary>
    /// Target screen Y, used only by SHIP_RETREAT; it has no public property, so XmlSerializer
    /// neither writes nor reads it.
    /// </summary>
    private int mIntArg3; // use depend on type
    /// <summary>
    /// For PLANET_FLASH, "white" or "red", giving the owner the planet gets when the flash ends.
    /// </summary>
    private string mStrArg1; // use depend on type
    #endregion

    #region Accessor Classes
    // ---------------------------------------------------------------------
    public AnimType TypeValue
    {
        get { return mType; }
        set { mType = value; }
    }
    public int ImpulseValue
    {
        get { return mImpulse; }
        set { mImpulse = value; }
    }
    public int IntArg1Value
    {
        get { return mIntArg1; }
        set { mIntArg1 = value; }
    }
    public int IntArg2Value
    {
        get { return mIntArg2; }
        set { mIntArg2 = value; }
    }
    public string ArgS1Value
    {
        get { return mStrArg1; }
        set { mStrArg1 = value; }
    }
    #endregion

    #region Create
    // ---------------------------------------------------------------------
    public AnimItem()
    {
		// Starts in the Reset state: INVALID type, -1 integers and "unused".
		Reset();
    }
    public AnimItem(AnimType aType, int aImpulse, int aArg1, int aArg2, string aArgS1)
    {
        Set(aType, aImpulse, aArg1, aArg2, aArgS1);
    }
    public AnimItem(AnimItem aItem)
    {
    	// Copies every field including mIntArg3, which the argument constructor cannot set.
    	Set(aItem);
    }
    #endregion

    #region Setters
    // ---------------------------------------------------------------------
    public void Reset()
    {
        mType = AnimType.INVALID;
        mImpulse = -1;
        mIntArg1 = -1;
        mIntArg2 = -1;
        mStrArg1 = "unused";
    }
    public void Set(AnimType aType, int aImpulse, int aArg1, int aArg2, string aArgS1)
    {

        // This overload has no third integer, so a retreat's Y target comes only from the retreat
        // creators or from copying another item.
        mType = aType;
        mImpulse = aImpulse;
        mIntArg1 = aArg1;
        mIntArg2 = aArg2;
        mStrArg1 = aArgS1;
    }
    public void Set(AnimItem aFrom)
    {
        // aFrom must not be null; ReadFile relies on the exception raised here to report an empty
        // file as a failure.
        mType = aFrom.mType;
        mImpulse = aFrom.mImpulse;
        mIntArg1 = aFrom.mIntArg1;
        mIntArg2 = aFrom.mIntArg2;
        mIntArg3 = aFrom.mIntArg3;
        mStrArg1 = aFrom.mStrArg1;
    }
    #endregion

    #region Console
    // ---------------------------------------------------------------------
    public static string ToStringP(AnimItem aValue)
    {
        // Null-safe wrapper, so a missing item can be logged without a check.
        if (aValue == null) return "null";
        return aValue.ToString();
    }
    //
    public override string ToString()
    {
        return
            "mType=" + mType +
            ", mImpulse=" + mImpulse +
            ", mArg1=" + mIntArg1 +
            ", mArg2=" + mIntArg2 +
            ", mArgS1='" + mStrArg1 + "'"
            ;
    }    
    #endregion

    #region Logging
    // ---------------------------------------------------------------------
    public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
        // Builds the text first; at a disabled level that text is the empty string.
        string wkDoc = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
        logger.Log(aLevel, wkDoc);
    }
    //
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
        // Skips building the text when the logger would drop this level anyway.
        if( ! IdLibrary.WithinLoggerLevel(logger, aLevel) ) { return ""; }
        StringBuilder wkDoc = new StringBuilder();
        // MINIMUM gives one line from ToString; every other depth gives a header, two field lines
        // and an end marker.
        if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
        {
            wkDoc.Append(aIndent + aHeader + " " + ToString());
            return wkDoc.ToString();
        }
        //
        wkDoc.AppendLine(aIndent + aHeader + " AnimItem (" + aDepth + "):");
        wkDoc.AppendLine(aIndent + "    mType=" + mType  + ", mImpulse=" + mImpulse + ", mArg1=" + mIntArg1);
        wkDoc.AppendLine(aIndent + "    mArg2=" + mIntArg2 + ", mArgS1='" + mStrArg1 + "'");
        wkDoc.AppendLine(aIndent + "    End of AnimItem");
        return wkDoc.ToString();
    }
    #endregion

    #region XML_Storage
    // ---------------------------------------------------------------------
    public string ToXML()
    {
        try
        {
            // XmlSerializer works from the public read/write properties, so the XML carries the
            // type, impulse, the first two integers and the string argument.
            XmlSerializer xml = new XmlSerializer(typeof(AnimItem));
            using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
            {
                xml.Serialize(textWriter, this);
                return textWriter.ToString();

            } //using StringWriter

        } //try
        catch (Exception e)
        {
            logger.Error("ToXML: Exception '" + e + "'");
            // The failure is logged and rethrown wrapped in an Exception whose message is "ToXML",
            // with the original as the inner exception.
            throw new Exception("ToXML", e);
        } //
    }
    //
    public AnimItem FromXML(string xml)
    {
        // Returns a new item, or null for null or empty text; this instance is not changed.
        AnimItem item = null;
        if (xml != null && xml.Length > 0)
        {
            try
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(AnimItem));
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are refused and no resolver is set, so the reader does not fetch external
                // resources while parsing.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
                {
                    item = (AnimItem)xmlSer.Deserialize(reader);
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
            SW.Write(this.ToXML());
            SW.Close();

        } //try
        catch (Exception e)
        {
            // Errors are logged at Info and reported as false; no exception leaves this method.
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
            AnimItem data = this.FromXML(xmlText);
            // An empty file makes FromXML return null, and Set then throws, so the catch below
            // returns false; on any failure this item keeps its earlier values.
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

    #region Create_Anims
    // ---------------------------------------------------------------------
    public void CreatePlanetFlash(PlanetItem aPlanet, Player.SideColor aEndingColor)
    {
        // Only the type and the first two integers and the string are set; the impulse keeps its
        // earlier value.
        mType = AnimType.PLANET_FLASH;
        mIntArg1 = aPlanet.IdValue;
        // PlanetFlashEvent decrements this once per call, so from 200 the first 200 calls count
        // down and the 201st call applies the new owner.
        mIntArg2 = 200;  // This is the counter for how long we will be flashing.
        if (aEndingColor == Player.SideColor.WHITE)
            mStrArg1 = "white";
        else 
            mStrArg1 = "red";
            
        // Clears the planet's conquest state and flags it as being conquered while the flash runs;
        // PlanetFlashEvent clears it again at the end.
        aPlanet.ResetConquer();
        aPlanet.IsBeingConqueredValue = true;
    }
    // ---------------------------------------------------------------------
    public void CreateShipMove(UnitItem aUnit, PlanetItem aDestPlanet)
    {
        mType = AnimType.SHIP_MOVE;
        mIntArg1 = aUnit.IdValue;
        mIntArg2 = aDestPlanet.IdValue;
        
        // The unit's selection is flipped and repair is switched off if it was on.
        aUnit.FlipSelect();
        
        if (aUnit.RepairValue == true)
            aUnit.ToggleRepair();
    }
    // ---------------------------------------------------------------------
    public void CreateFedRetreat(UnitItem aUnit)
    {
        mType = AnimType.SHIP_RETREAT;
        mIntArg1 = aUnit.IdValue;
        // Target point lies 100 pixels beyond the right and bottom edges; the retreat ends within
        // 50 pixels of it, so the unit's centre finishes off screen.
        mIntArg2 = ScreenDimensions.mClientWidth + 100;
        mIntArg3 = ScreenDimensions.mClientHeight + 100;
        
        aUnit.FlipSelect();
        
        if (aUnit.RepairValue == true)
            aUnit.ToggleRepair();
    }
    // ---------------------------------------------------------------------
    public void CreateKlgRetreat(UnitItem aUnit)
    {
        mType = AnimType.SHIP_RETREAT;
        mIntArg1 = aUnit.IdValue;
        // Target point lies 100 pixels beyond the top-left corner.
        mIntArg2 = -100;
        mIntArg3 = -100;
        
        // Unlike CreateFedRetreat, the selection is not flipped here.
        if (aUnit.RepairValue == true)
            aUnit.ToggleRepair();
    }
    #endregion


    #region Event_Anims
    // ---------------------------------------------------------------------
    // ---------------------------------------------------------------------
    // ---------------------------------------------------------------------
    public bool PlanetFlashEvent()
    {
        // The planet id is looked up again on each call; the result is true when the flash is
        // over.
        PlanetItem planet = Utility.mPlanets.GetId(mIntArg1);

        if (mIntArg2 > 0)
        {
            mIntArg2--;
        }
        else
        {
            // Any value other than "white" takes the RED branch.
            if (mStrArg1 == "white") // is the flashin to white?
            {
                planet.OwnerValue = Player.SideColor.WHITE;
                planet.DistanceOutValue = "near";
            }
            else
            {
                planet.OwnerValue = Player.SideColor.RED;
                planet.DistanceOutValue = "mid";
                planet.DropCivLevel();
            }

            // Ends the conquest state set by CreatePlanetFlash before reporting the animation
            // done.
            planet.ResetConquer();
            return true;
        }
        
        // center over planet
        Microsoft.Xna.Framework.Point screenLoc = planet.ScreenAreaValue.Center;

        return false; // keep going
    }
    // ---------------------------------------------------------------------
    public bool ShipMoveEvent()
    {
        // Both centres are read fresh on each call, so the unit heads toward the planet's current
        // position.
        UnitItem unit = Utility.mUnits.GetId(mIntArg1);
        Point uCenter = unit.ScreenAreaValue.Center;
        
        PlanetItem planet = Utility.mPlanets.GetId(mIntArg2);
        Point pCenter = planet.ScreenAreaValue.Center;

        // -----------------------------------------------------------------
        double dist = Globals.Distance2D(uCenter.X, uCenter.Y, pCenter.X, pCenter.Y);
        // Arrival is anywhere within 100 pixels: the unit's ToIdValue becomes the planet id and
        // the planet's alliance power is recomputed.
        if (dist < 100.0)
        {
            unit.ToIdValue = planet.IdValue;
            planet.SetAlliancePower();
            return true;
        }

        // Each axis step is clamped to ±10 pixels per call.
        int ydiff = pCenter.Y - uCenter.Y;
        int ydmax = 10;
        if (ydiff > ydmax)
            ydiff = ydmax;
        if (ydiff < -ydmax)
            ydiff = -ydmax;

        //
        int xdiff = pCenter.X - uCenter.X;
        int xdmax = 10;
        if (xdiff > xdmax)
            xdiff = xdmax;
        if (xdiff < -xdmax)
            xdiff = -xdmax;

        // When one axis is nearly lined up (step under 5), the other axis moves four times as
        // fast. From unit (0,0) to planet (300,2), ydiff=2 and xdiff=10 become 40, so the step is
        // (40,2). The second test sees the boosted xdiff, so both axes never get boosted together.
        if (Math.Abs(ydiff) < 5)
            xdiff = xdiff * 4;
        if (Math.Abs(xdiff) < 5)
            ydiff = ydiff * 4;

        // Update the x/y of the screen.
        unit.ScreenAreaValue = new Rectangle(unit.ScreenAreaValue.X + xdiff,unit.ScreenAreaValue.Y + ydiff,
        
            unit.ScreenAreaValue.Width, unit.ScreenAreaValue.Height);


        return false; // keep going
    }
    // ---------------------------------------------------------------------
    public bool ShipRetreatEvent()
    {
        UnitItem unit = Utility.mUnits.GetId(mIntArg1);
        // With no unit for the id, the current planet's alliance power is reset and the animation
        // ends.
        if (unit == null)
        {
            // Reset the alliance power of the current planet.
            PlanetItem plan = Utility.mPlanets.GetCurrentItem();
            plan.SetAlliancePower();
            return true;
        }

        Point uCenter = unit.ScreenAreaValue.Center;
        double dist = Globals.Distance2D(uCenter.X, uCenter.Y, mIntArg2, mIntArg3);
        // Finishes within 50 pixels of the target, which lies off screen.
        if (dist < 50.0)
        {
            // The negative number is the singnal that this should not be drawn anymore.
            PlanetItem planet = Utility.mPlanets.GetCurrentItem();
            // Stores the current planet id negated; the negative value tells drawing code to stop
            // drawing this unit.
            unit.ToIdValue = planet.IdValue * -1;
            planet.SetAlliancePower();
            return true;
        }

        // Same ±10 clamp as ShipMoveEvent but with no speed-up, so the unit moves diagonally until
        // one axis reaches the target.
        int ydiff = mIntArg3 - uCenter.Y;
        int ydmax = 10;
        if (ydiff > ydmax)
            ydiff = ydmax;
        if (ydiff < -ydmax)
            ydiff = -ydmax;

        //
        int xdiff = mIntArg2 - uCenter.X;
        int xdmax = 10;
        if (xdiff > xdmax)
            xdiff = xdmax;
        if (xdiff < -xdmax)
            xdiff = -xdmax;

        // Update the x/y of the screen.
        unit.ScreenAreaValue = new Rectangle(unit.ScreenAreaValue.X + xdiff,unit.ScreenAreaValue.Y + ydiff,
            unit.ScreenAreaValue.Width, unit.ScreenAreaValue.Height);

        return false;
    }
    #endregion
    
} // class AnimItem


} // namespace Fed2
