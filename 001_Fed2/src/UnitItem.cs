/*
 * Models one game unit on the drawing surface: a ship, base, station or satellite with hull,
 * shield and firepower numbers, an owner, and repair and selection flags. A damage state is
 * derived from current versus maximum values, and it combines with size, owner and distance to
 * build the texture and strip names that Draw, DrawShields and the screen-placement methods use
 * through Utility. Combat code reads GetPower and GetCurFp. ToggleRepair and RestoreShields zero
 * or recompute shields and then refresh the strip names. Selection drives a pulsing opacity that
 * AdjustOpaqueness steps on each call and SetMaxOpaque resets. The object round-trips through
 * XmlSerializer via its public read/write properties, with WriteFile and ReadFile holding that XML
 * in a file and Tester exercising the whole cycle.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;
using MidaRo.BribeVan;
using MidaRo.ScLib;

namespace Fed2
{
	/// <summary>
	/// Marked serializable; the XML path below uses XmlSerializer, which writes the public
	/// read/write properties and needs the parameterless constructor.
	/// </summary>
	[System.Serializable( )]
	public class UnitItem : MidaRo.BribeVan.SurfaceItem
	{
		/// <summary>
		/// Type name returned by GetDerivedType, so callers holding a SurfaceItem can tell this
		/// subtype apart.
		/// </summary>
		public static string CLASS_NAME = typeof( UnitItem ).Name;

		/// <summary>
		/// Opacity step used after a reset or a selection change; being negative, a freshly
		/// selected unit at 100 starts fading down first.
		/// </summary>
		public const int DEFAULT_ADJ = -3;

		//  class managed fields   ==================================================
		private int mId;
		private string mHumanName;
		private ShipSize mSz;
		private Player.SideColor mOwner;
		private string mShipType;
		private string mShieldType;
		/// <summary>
		/// Distance suffix appended to every ship and shield image name, such as "near" or "mid";
		/// the area-by-index methods overwrite it before they look up textures.
		/// </summary>
		private string mDistanceOut;
		private int mMaxFp;
		private int mCurHp;
		private int mMaxHp;
		private int mCurSh;
		private int mMaxSh;
		private int mToId;
		/// <summary>
		/// Compared against nothing here; only carried, copied, serialized and logged.
		/// </summary>
		private int mTfNum;
		/// <summary>
		/// GetPower returns 0 unless this is true.
		/// </summary>
		private bool mTfSpot;
		/// <summary>
		/// Repair changes drawing (dock images, no shields), halves firepower for most owners and
		/// forces shields to 0.
		/// </summary>
		private bool mRepair;
		private bool mIsSelected;
		/// <summary>
		/// Opacity percent passed to every texture draw, kept within 0 to 100 by AdjustOpaqueness.
		/// </summary>
		private int mCurOpaqueness;
		/// <summary>
		/// Signed amount added to the opacity each AdjustOpaqueness call; its sign flips at either
		/// bound.
		/// </summary>
		private int mOpaqueDirection;

		//  external properties   ===================================================
		public int IdValue { get { return mId; } set { mId = value; } }
		public string HumanNameValue { get { return mHumanName; } set { mHumanName = value; } }
		public ShipSize SzValue { get { return mSz; } set { mSz = value; } }
		public Player.SideColor OwnerValue { get { return mOwner; } set { mOwner = value; } }
		public string ShieldTypeValue { get { return mShieldType; } set { mShieldType = value; } }
		/// <summary>
		/// Reads and writes the ship type field, so in XML the ship type appears under this
		/// property name.
		/// </summary>
		public string PlanetTypeValue { get { return mShipType; } set { mShipType = value; } }
		/// <summary>
		/// Reads and writes the distance suffix used in image names.
		/// </summary>
		public string StripSizeValue { get { return mDistanceOut; } set { mDistanceOut = value; } }
		public int MaxFpValue { get { return mMaxFp; } set { mMaxFp = value; } }
		public int CurHpValue { get { return mCurHp; } set { mCurHp = value; } }
		public int MaxHpValue { get { return mMaxHp; } set { mMaxHp = value; } }
		public int CurShValue { get { return mCurSh; } set { mCurSh = value; } }
		public int MaxShValue { get { return mMaxSh; } set { mMaxSh = value; } }
		public int ToIdValue { get { return mToId; } set { mToId = value; } }
		public int TfNumValue { get { return mTfNum; } set { mTfNum = value; } }
		public bool TfSpotValue { get { return mTfSpot; } set { mTfSpot = value; } }
		public bool RepairValue { get { return mRepair; } set { mRepair = value; } }
		public bool IsSelectedValue { get { return mIsSelected; } set { mIsSelected = value; } }
		public int CurOpaquenessValue { get { return mCurOpaqueness; } set { mCurOpaqueness = value; } }
		public int OpaqueDirectionValue { get { return mOpaqueDirection; } set { mOpaqueDirection = value; } }

		//============================================================================
		public UnitItem() { Reset(); }

		//============================================================================
		public UnitItem( int aId, string aHumanName, ShipSize aSz, Player.SideColor aOwner, string aStripName
				, int aMaxFp, int aCurHp, int aMaxHp, int aCurSh, int aMaxSh, int aToId, int aTfNum
				, bool aTfSpot, bool aRepair, bool aIsSelected, int aCurOpaqueness, int aOpaqueDirection )
		{
			// The strip name argument is stored as the ship type.
			Set( aId, aHumanName, aSz, aOwner, aStripName, aMaxFp, aCurHp, aMaxHp, aCurSh, aMaxSh,
				aToId, aTfNum, aTfSpot, aRepair, aIsSelected, aCurOpaqueness, aOpaqueDirection );
		}

		//============================================================================
		public UnitItem( UnitItem aItem ) { Set( aItem ); }

		//============================================================================
		public void Reset()
		{
			// Defaults of -1 mark ids and stat values as unset; with a maximum of -1,
			// GetGeneralState yields DEAD because -1 is below both thresholds and not above 0.
			mId				= -1;
			mHumanName		= "unused";
			mSz				= ShipSize.BASE;
			mOwner			= Player.SideColor.INVALID;
			mShipType		= "";
			// Image names need a distance suffix, so one is given even for an unused unit.
			mDistanceOut		= "near";
			mMaxFp			= -1;
			mCurHp			= -1;
			mMaxHp			= -1;
			mCurSh			= -1;
			mMaxSh			= -1;
			mToId			= -1;
			mTfNum			= -1;
			mTfSpot			= false;
			mRepair			= false;
			mIsSelected		= false;
			// Starts fully opaque with the default fading step, the same pair SetMaxOpaque
			// restores.
			mCurOpaqueness	= 100;
			mOpaqueDirection = DEFAULT_ADJ;
		}

		//============================================================================
		public void Set( int aId, string aHumanName, ShipSize aSz, Player.SideColor aOwner, string aShipType
				, int aMaxFp, int aCurHp, int aMaxHp, int aCurSh, int aMaxSh, int aToId, int aTfNum
				, bool aTfSpot, bool aRepair, bool aIsSelected, int aCurOpaqueness, int aOpaqueDirection )
		{
			// Field-by-field assignment; the shield type is not among the arguments and is filled
			// later by LoadStripNames.
			mId				= aId;
			mHumanName		= aHumanName;
			mSz				= aSz;
			mOwner			= aOwner;
			mShipType		= aShipType;
			// The distance is forced to "near" regardless of earlier state.
			mDistanceOut		= "near";
			mMaxFp			= aMaxFp;
			mCurHp			= aCurHp;
			mMaxHp			= aMaxHp;
			mCurSh			= aCurSh;
			mMaxSh			= aMaxSh;
			mToId			= aToId;
			mTfNum			= aTfNum;
			mTfSpot			= aTfSpot;
			mRepair			= aRepair;
			mIsSelected		= aIsSelected;
			mCurOpaqueness	= aCurOpaqueness;
			mOpaqueDirection = aOpaqueDirection;
		}

		//============================================================================
		public void Set( UnitItem aFrom )
		{
			// Copies every field, including shield type and distance that the argument-list Set
			// does not take; a null source throws here.
			mId				= aFrom.mId;
			mHumanName		= aFrom.mHumanName;
			mSz				= aFrom.mSz;
			mOwner			= aFrom.mOwner;
			mShipType		= aFrom.mShipType;
			mShieldType		= aFrom.mShieldType;
			mDistanceOut		= aFrom.mDistanceOut;
			mMaxFp			= aFrom.mMaxFp;
			mCurHp			= aFrom.mCurHp;
			mMaxHp			= aFrom.mMaxHp;
			mCurSh			= aFrom.mCurSh;
			mMaxSh			= aFrom.mMaxSh;
			mToId			= aFrom.mToId;
			mTfNum			= aFrom.mTfNum;
			mTfSpot			= aFrom.mTfSpot;
			mRepair			= aFrom.mRepair;
			mIsSelected		= aFrom.mIsSelected;
			mCurOpaqueness	= aFrom.mCurOpaqueness;
			mOpaqueDirection = aFrom.mOpaqueDirection;
		}

		//============================================================================
		public static string ToStringP( UnitItem aValue )
		{
			// Null-tolerant wrapper so log lines can print a possibly missing unit.
			if ( aValue == null ) return "null";
			return aValue.ToString();
		}

		//============================================================================
		override public string ToString()
		{
			return
					  "mId=" + mId
					+ ", mHumanName='" + mHumanName
					+ "', mSz='" + mSz
					+ "', mOwner='" + mOwner
					+ "', mShipType='" + mShipType
					+ "', mMaxFp=" + mMaxFp
					+ ", mCurHp=" + mCurHp
					+ ", mMaxHp=" + mMaxHp
					+ ", mCurSh=" + mCurSh
					+ ", mMaxSh=" + mMaxSh
					+ ", mIsSelected=" + mIsSelected
					+ ", mToId=" + mToId
					+ ", mTfNum=" + mTfNum
					+ ", mTfSpot=" + mTfSpot
					+ ", mRepair=" + mRepair
					;
		}

		//============================================================================
		public void Logit( LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth )
		{
			// The level check happens inside LogitDetailToString, so the multi-line text is only
			// assembled when that level is enabled.
			string output = LogitDetailToString( aLevel, aIndent, aHeader, aDepth );
			MidaRo.BribeVan.SurfaceItem.logger.Log( aLevel, output );
		}

		//============================================================================
		public string LogitDetailToString( LogLevel aLevel, string aIndent, string aHeader
				, IdLibrary.LogDocDepth aDepth )
		{
			// Returns an empty string when the logger would discard this level, skipping all
			// string building.
			if ( !IdLibrary.WithinLoggerLevel( logger, aLevel ) ) return "";

			StringBuilder output = new StringBuilder();

			// MINIMUM depth gives a single line using ToString; any other depth gives the
			// multi-line block below.
			if ( aDepth == IdLibrary.LogDocDepth.MINIMUM )
			{
				output.Append( aIndent + aHeader + " " + ToString() );
				return output.ToString();
			}

			// Every line after the header is prefixed with the caller's indent plus four spaces so
			// nested dumps line up.
			output.AppendLine( aIndent + aHeader + " UnitItem (" + aDepth + "):" );

			output.AppendLine( aIndent
					+ "    mId=" + mId
					+ ", mHumanName='" + mHumanName
					+ "', mSz='" + mSz
					+ "'"
					);

			output.AppendLine( aIndent
					+ "    mOwner='" + mOwner
					+ "', mMaxFp=" + mMaxFp
					+ ", mCurHp=" + mCurHp
					);

			output.AppendLine( aIndent
					+ "    mMaxHp=" + mMaxHp
					+ ", mCurSh=" + mCurSh
					+ ", mMaxSh=" + mMaxSh
					);

			output.AppendLine( aIndent
					+ "    mToId=" + mToId
					+ ", mTfNum=" + mTfNum
					);

			output.AppendLine( aIndent
					+ "    mTfSpot=" + mTfSpot
					+ ", mRepair=" + mRepair
					+ ", mShipType='" + mShipType
					+ "', mShieldType='" + mShieldType
					+ "'"
					);

			output.AppendLine( aIndent
					+ "    mIsSelected=" + mIsSelected
					+ ", mCurOpaqueness=" + mCurOpaqueness
					+ ", mOpaqueDirection=" + mOpaqueDirection
					);

			output.AppendLine( aIndent + "    End of UnitItem" );
			return output.ToString();
		}

		//============================================================================
		public string ToXML()
		{
			try
			{
				// Serializes this object's public read/write properties, including those inherited
				// from SurfaceItem.
				XmlSerializer xml = new XmlSerializer( typeof( UnitItem ) );
				using ( StringWriter sw = new IdLibrary.Utf8StringWriter() )
				{
					// Any serialization failure is logged and rethrown wrapped, so callers such as
					// WriteFile must catch it.
					xml.Serialize( sw, this );
					return sw.ToString();
				}
			}
			catch ( Exception aEx )
			{
				MidaRo.BribeVan.SurfaceItem.logger.Error( "ToXML: Exception '" + aEx + "'" );
				throw new Exception( "ToXML", aEx );
			}
		}

		//============================================================================
		//	slightly different... cannot load into our object
		public UnitItem FromXML( string xml )
		{
			UnitItem unit = null;
			// Null or empty input skips deserialization and returns null rather than throwing.
			if ( xml != null && xml.Length > 0 )
			{
				try
				{
					XmlSerializer xs = new XmlSerializer( typeof( UnitItem ) );
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTDs are refused and no resolver is set, so the reader fetches no external
					// entities.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					using ( XmlReader reader = XmlReader.Create( new StringReader( xml ), settings ) )
					{
						// Creates a new unit through the parameterless constructor and then
						// assigns properties, so fields absent from the XML keep Reset's defaults.
						unit = ( UnitItem )xs.Deserialize( reader );
					}
				}
				catch ( Exception aEx )
				{
					MidaRo.BribeVan.SurfaceItem.logger.Error( "FromXML: Got exception '" + aEx + "'" );
					throw new Exception( "FromXML", aEx );
				}
			}
			// The result is a separate object; ReadFile copies it into this instance with Set.
			return unit;
		}

		//============================================================================
		public bool WriteFile( string fileName )
		{
			try
			{
				// On an exception, the writer is disposed and the catch returns false.
				using StreamWriter sw = new StreamWriter( fileName );
				// Writes the whole XML text built by ToXML; a ToXML exception ends up in the catch
				// below.
				sw.Write( ToXML( ) );
				sw.Close( );
			}
			catch ( Exception Ex )
			{
				MidaRo.BribeVan.SurfaceItem.logger.Info( "WriteFile: Got exception '" + Ex + "'" );
				return false;
			}
			return true;
		}

		//============================================================================
		public bool ReadFile( string fileName )
		{
			try
			{
				using StreamReader sr = new StreamReader( fileName );
				// Reads the whole file into memory before parsing.
				string xml = sr.ReadToEnd();
				sr.Close();

				// An empty file gives a null unit, and the Set below then throws, which the catch
				// turns into false.
				UnitItem unit = FromXML( xml );
				// Copies the parsed values into this instance, since FromXML only returns a new
				// object.
				Set( unit );
			}
			catch ( Exception Ex )
			{
				MidaRo.BribeVan.SurfaceItem.logger.Info( "ReadFile: Got exception '" + Ex + "'" );
				return false;
			}
			return true;
		}

		//============================================================================
		public static bool Tester()
		{
			// Relative name, so the file lands in the process's current working directory.
			const string XML_FILE_NAME = "testUnit.xml";
			bool rtn;

			UnitItem sItem;
			UnitItem fi2;
			UnitItem sSm;
			logger.Info( "" );
			logger.Info( "Tester:1:" );

			try
			{
				// Builds a default unit to read into later, sample 1, and a copy of it with a
				// changed id to check that the copy constructor gives an independent object.
				sItem = new UnitItem();
				fi2 = BuildSample( 1 );
				sSm = new UnitItem( fi2 );
				sSm.IdValue = 2;
			}
			catch ( Exception aEx )
			{
				logger.Error( "Tester: Constructor test got ex: " + aEx );
				return false;
			}

			try
			{
				logger.Info( "Tester: ToStringP(fi2)=[" + ToStringP( fi2 ) + "]" );
				logger.Info( "" );
				// Logs once at full depth without indent and once at minimum depth with indent,
				// covering both formatting branches.
				fi2.Logit( LogLevel.Info, "", "Tester: Logit without indent:", IdLibrary.LogDocDepth.MAX );
				sSm.Logit( LogLevel.Info, "   ", "Tester: Logit with indent:", IdLibrary.LogDocDepth.MINIMUM );
			}
			catch ( Exception aEx )
			{
				logger.Error( "Tester: Logit test got ex: " + aEx );
				return false;
			}


			try
			{
				logger.Info( "" );
				// Round trip: sample 1 is written to disk and then read into the default unit,
				// whose log should then show sample 1's values.
				if ( !fi2.WriteFile( XML_FILE_NAME ) )
				{
					logger.Info( "Tester: WriteFile(" + XML_FILE_NAME + ") failed, returning false" );
					return false;
				}

				// ReadFile reports failure through its return value rather than an exception.
				rtn = sItem.ReadFile( XML_FILE_NAME );
				if ( !rtn )
				{
					logger.Info( "Tester: Read " + XML_FILE_NAME + " failed, returning false" );
					return false;
				}
				sItem.Logit( LogLevel.Info, "", "Tester: Read " + XML_FILE_NAME + ":", IdLibrary.LogDocDepth.MAX );
			}
			catch ( Exception aEx )
			{
				logger.Error( "Tester: Read/Write test got ex: " + aEx );
				return false;
			}

			logger.Info( "Tester: tests completed successfully" );
			return true;
		}

		//============================================================================
		public static UnitItem BuildSample( int aValue )
		{
			logger.Info( "BuildSample: aValue='" + aValue + "'" );

			// Each supported sample value fills every numeric field with that same number and the
			// strip name with its digit, so round-trip output is easy to check by eye.
			if ( aValue == 1 )
			{
				int aId = 1;
			    string aHumanName = "aaa";
			    ShipSize aSz = UnitItem.ShipSize.BASE;
				Player.SideColor aOwner = Player.SideColor.INVALID;
			    string aStripName = "1";
			    int aMaxFp = 1;
			    int aCurHp = 1;
			    int aMaxHp = 1;
			    int aCurSh = 1;
			    int aMaxSh = 1;
			    int aToId = 1;
			    int aTfNum = 1;
			    bool aTfSpot = true;
			    bool aRepair = true;
			    bool aIsSelected = true;
				int aCurOpaqueness = 1;
				int aOpaqueDirection = 1;
				return new UnitItem( aId, aHumanName, aSz, aOwner, aStripName, aMaxFp, aCurHp, aMaxHp, aCurSh, aMaxSh, aToId, aTfNum, aTfSpot, aRepair, aIsSelected, aCurOpaqueness, aOpaqueDirection );
			}

			if ( aValue == 2 )
			{
				int aId = 2;
			    string aHumanName = "bbb";
			    ShipSize aSz = UnitItem.ShipSize.SMALL;
			    Player.SideColor aOwner = Player.SideColor.RED;
			    string aStripName = "2";
			    int aMaxFp = 2;
			    int aCurHp = 2;
			    int aMaxHp = 2;
			    int aCurSh = 2;
			    int aMaxSh = 2;
			    int aToId = 2;
			    int aTfNum = 2;
			    bool aTfSpot = false;
			    bool aRepair = false;
			    bool aIsSelected = true;
				int aCurOpaqueness = 2;
				int aOpaqueDirection = 2;
				return new UnitItem( aId, aHumanName, aSz, aOwner, aStripName, aMaxFp, aCurHp, aMaxHp, aCurSh, aMaxSh, aToId, aTfNum, aTfSpot, aRepair, aIsSelected, aCurOpaqueness, aOpaqueDirection );
			}

			if ( aValue == 3 )
			{
				int aId = 3;
			    string aHumanName = "ccc";
			    ShipSize aSz = UnitItem.ShipSize.MEDIUM;
			    Player.SideColor aOwner = Player.SideColor.BROWN;
			    string aStripName = "3";
			    int aMaxFp = 3;
			    int aCurHp = 3;
			    int aMaxHp = 3;
			    int aCurSh = 3;
			    int aMaxSh = 3;
			    int aToId = 3;
			    int aTfNum = 3;
			    bool aTfSpot = false;
			    bool aRepair = false;
			    bool aIsSelected = true;
				int aCurOpaqueness = 3;
				int aOpaqueDirection = 3;
				return new UnitItem( aId, aHumanName, aSz, aOwner, aStripName, aMaxFp, aCurHp, aMaxHp, aCurSh, aMaxSh, aToId, aTfNum, aTfSpot, aRepair, aIsSelected, aCurOpaqueness, aOpaqueDirection );
			}

			//	not being tested - so we still need something with default values
			return new UnitItem();
		}

		//============================================================================
		public bool UpdateSample()
		{
			// Changes only the id, giving tests a visible difference from the sample.
			logger.Info( "UpdateSample:1: mId = 2" );
			mId = 2;
			return true;
		}

		//============================================================================
		public enum GeneralState
		{
			/// <summary>
			/// Ordered from worst to best; GetGeneralState maps current/maximum ratios onto these.
			/// </summary>
			DEAD = 0,
			CRITICAL = 1,
			DAMAGED = 2,
			NORMAL = 3
		}

		//============================================================================
		public enum Mobility
		{
			MOBILE = 0,
			IMMOBILE = 1,
			BOTH = 2
		}

		//============================================================================
		public Mobility MobilityType()
		{
			// The three fixed installations count as immobile and every other size as mobile.
			if ( mSz == ShipSize.BASE
					|| mSz == ShipSize.STATION
					|| mSz == ShipSize.SATELLITE ) return Mobility.IMMOBILE;
			return Mobility.MOBILE;
		}

		//============================================================================
		public bool IsOfMobilityType( Mobility aMobility )
		{
			Mobility myMobility = MobilityType();
			// BOTH matches any unit, so callers can ask for all units with one value.
			if ( myMobility == aMobility || aMobility == Mobility.BOTH ) return true;
			return false;
		}

		//============================================================================
		public enum ShipSize
		{
			SMALL = 0,
			MEDIUM = 1,
			LARGE = 2,
			BASE = 3,
			STATION = 4,
			SATELLITE = 5,
		}

		//============================================================================
		public override String GetDerivedType() { return CLASS_NAME; }

		//============================================================================
		//	On input X, Y are mouse coordinates before they are transformed into
		//		world coordinates.
		public bool CoordinatesWithinArea( int aX, int aY )
		{
			// The base class test runs first, and then the click must fall in the middle of the
			// unit's screen box.
			if ( !base.CoordinatesWithinArea( aX, aY ) ) return false;
			// Inner rectangle trimmed by 20% on each side, keeping the central 60%; for a 100x50
			// box at (0,0) it spans x 20 to 79 and y 10 to 39 under XNA Rectangle.Contains.
			Rectangle aRect = new Rectangle(
					( int )( mScreenArea.X + ( mScreenArea.Width * .20 ) )
					, ( int )( mScreenArea.Y + ( mScreenArea.Height * .20 ) )
					, ( int )( mScreenArea.Width * .60 )
					, ( int )( mScreenArea.Height * .60 )
					);
			// XNA Contains includes the left and top edges and excludes the right and bottom ones.
			return aRect.Contains( aX, aY );
		}

		//============================================================================
		public bool IsAtPlanet( PlanetItem aPi ) { return ( mToId == aPi.IdValue ); }

		//============================================================================
		//	Note that owner dependent semantics do not exist in data model until shortCense/scen file
		//		is read... Yet other considerations (other than owner) determine semantics.
		//		Thus, owner dependent semantics are passed in as needed
		public static string ShipSizeToString( ShipSize aSz, Player.SideColor aOwner )
		{
			// Only the two smallest sizes depend on owner; larger installations and the large ship
			// have one name for every side.
			switch ( aSz )
			{
				case ShipSize.SATELLITE:	return "Satellite";
				case ShipSize.STATION:		return "Station";
				case ShipSize.BASE:			return "Starbase";
				case ShipSize.LARGE:		return "Dreadnaught";
				// WHITE and the fallback give the same name here; only YELLOW differs.
				case ShipSize.MEDIUM:
					if ( aOwner == Player.SideColor.WHITE ) return "Cruiser";
					if ( aOwner == Player.SideColor.YELLOW ) return "Assaulter";
					return "Cruiser";
				case ShipSize.SMALL:
					if ( aOwner == Player.SideColor.WHITE ) return "Destroyer";
					if ( aOwner == Player.SideColor.YELLOW ) return "Patroller";
					return "Frigate";
				default: break;
			}

			return "none";
		}

		//============================================================================
		public string GetShipImageName()
		{
			//	Example "fedbgn" for "fed/sidecolor"+"b/size"+"g/generalstate"+"near/distanceOut"
			string sidebasename = GetSideBaseName();
			// Owners without a side prefix get the literal name "error" instead of a composed
			// name.
			if ( sidebasename == null ) return "error";
			string aSizeLetter = GetSizeLetter();
			string aState = GetStateLetter( true );
			// Prefix, size letter, state letter (empty when NORMAL because true is passed), then
			// distance; a damaged RED medium unit at "mid" gives "klgmymid".
			return sidebasename + aSizeLetter + aState + mDistanceOut;
		}

		//============================================================================
		//	The only difference between this and GetShipImageName( ) is the shield specifier
		//		"With shield", in this context, means... There are shields present.  The ship
		//		shield strength determines if they are green, yellow or red
		public string GetShieldImageName()
		{
			//	example "fedsgyfar" for "fed/sidecolor"+"s/size"+"s"+"g/generalstate"+"far/distanceOut"
			string sidebasename = GetSideBaseName();
			if ( sidebasename == null ) return "error";
			string aSizeLetter = GetSizeLetter();
			string aState = GetShieldStateLetter();
			// Like the ship name but with an "s" after the size letter and a shield-based state
			// letter; a YELLOW small unit with critical shields at "far" gives "halssrfar".
			return sidebasename + aSizeLetter + "s" + aState + mDistanceOut;
		}

		//============================================================================
		private string GetSizeLetter()
		{
			switch ( mSz )
			{
				//	l large, m medium, s small, b base, t satellite, p station
				case ShipSize.SMALL: return "s";
				case ShipSize.MEDIUM: return "m";
				case ShipSize.LARGE: return "l";
				case ShipSize.SATELLITE: return "t";
				case ShipSize.STATION: return "p"; // p='hole in station'
				default: break;
			}
			// BASE and any unlisted size fall through to "b".
			return "b";
		}

		//============================================================================
		private string GetStateLetter( bool aGreenMissing )
		{
			// The state comes from hull points, not shields.
			switch ( GetGeneralState( mCurHp, mMaxHp ) )
			{
				// The flag lets the normal state have no letter, as GetShipImageName wants;
				// GetShieldStateLetter always uses "g".
				case GeneralState.NORMAL: return ( aGreenMissing ? "" : "g" );
				case GeneralState.DAMAGED: return "y";
				default: break;
			}
			// CRITICAL and DEAD share the red letter.
			return "r";
		}

		//============================================================================
		private string GetShieldStateLetter()
		{
			switch ( GetGeneralState( mCurSh, mMaxSh ) )
			{
				case GeneralState.NORMAL: return "g";
				case GeneralState.DAMAGED: return "y";
				default: break;
			}
			return "r";
		}

		//============================================================================
		private string GetSideBaseName()
		{
			string aSideBaseName;
			switch ( mOwner )
			{
				case Player.SideColor.WHITE: aSideBaseName = "fed"; break;
				case Player.SideColor.RED: aSideBaseName = "klg"; break;
				case Player.SideColor.YELLOW: aSideBaseName = "hal"; break;
				// Only WHITE, RED and YELLOW have image prefixes; the null makes both image-name
				// methods return "error".
				default: aSideBaseName = null; break;
			}
			return aSideBaseName;
		}

		//============================================================================
		public void Draw( GameTime gameTime, SpriteBatch aSpriteBatch )
		{
			//	state processing
			if ( mRepair )
			{
				// The back dock image is drawn before the ship and the front dock image after it,
				// so the ship sits between the two layers.
				Utility.DrawOpaqueTexture( aSpriteBatch, mScreenArea, "dockbnear", mCurOpaqueness );
			}

			//	main ship processing
			string shipImageName = GetShipImageName( );
			// Texture lookup is by name, so the current state and distance pick the image on every
			// frame.
			Utility.DrawOpaqueTexture( aSpriteBatch, mScreenArea, shipImageName, mCurOpaqueness );

			//	for now we only draw the shield when appropriate... if regenerating, don't show shields
			//	  thus, this function invisibly can skip the DrawShields() call
			if ( Utility.mWorkingValues.IsBattlePhase() ) DrawShields( gameTime, aSpriteBatch );

			//	finish state processing
			if ( mRepair )
			{
				// Closes the repair layering started above.
				Utility.DrawOpaqueTexture( aSpriteBatch, mScreenArea, "docktnear", mCurOpaqueness );
			}
		}

		//============================================================================
		//	note that we only draw a shield if called this time
		//	We have challenged this code with repair, and no shields today, but no not have a
		//	  target plan
		private void DrawShields( GameTime gameTime, SpriteBatch aSpriteBatch )
		{
			// A unit under repair never shows a shield, even in the battle phase.
			if ( mRepair ) return;
			// No shield image when shields are at zero or below.
			if ( mCurSh < 1 ) return;
			string shieldImageName = GetShieldImageName();
			Utility.DrawOpaqueTexture( aSpriteBatch, mScreenArea, shieldImageName, mCurOpaqueness );
		}

		//============================================================================
		public Rectangle FedShipAreaByIndex( int idx )
		{
			// Forces the near distance so the texture, and so the size returned, matches the near
			// image; this also changes what later draws use.
			mDistanceOut = "near";
			string anImageName = GetShipImageName( );
			Texture2D shipTx = Utility.mTextureList.GetTexture2D( anImageName );
			// A missing texture gives an empty rectangle at the origin.
			if ( shipTx == null ) return new Rectangle();

			int aX = 0;
			int aY = 0;
			SetFedShipBasePos( idx, shipTx.Width, shipTx.Height, out aX, out aY );

			return new Rectangle( aX, aY, shipTx.Width, shipTx.Height );
		}

		//============================================================================
		public Rectangle KlgShipAreaByIndex( int idx )
		{
			// The distance depends on the current phase: near during battle, mid otherwise.
			if ( Utility.mWorkingValues.IsBattlePhase() ) mDistanceOut = "near";
			else mDistanceOut = "mid";
			string anImageName = GetShipImageName( );
			Texture2D shipTx = Utility.mTextureList.GetTexture2D( anImageName );
			if ( shipTx == null ) return new Rectangle();

			int aX = 0;
			int aY = 0;
			SetKlgShipBasePos( idx, shipTx.Width, shipTx.Height, out aX, out aY );

			return new Rectangle( aX, aY, shipTx.Width, shipTx.Height );
		}

		//============================================================================
		private static void SetFedShipBasePos( int idx, int aWidth, int aHeight
				, out int x, out int y )
		{
			Point aPoint = Point.Zero;
			//	these numbers are percentages of Width and Height
			x = y = 0;
			// Indices 0 to 4 form one diagonal line starting at 90%,45% and stepping 5% left and
			// 10% down; indices 5 to 11 form a second line from 82%,32% with the same step.
			switch ( idx )
			{
				case  0: aPoint = ScreenDimensions.PercentToClient( 90, 45 ); break;
				case  1: aPoint = ScreenDimensions.PercentToClient( 85, 55 ); break;
				case  2: aPoint = ScreenDimensions.PercentToClient( 80, 65 ); break;
				case  3: aPoint = ScreenDimensions.PercentToClient( 75, 75 ); break;
				case  4: aPoint = ScreenDimensions.PercentToClient( 70, 85 ); break;

				case  5: aPoint = ScreenDimensions.PercentToClient( 82, 32 ); break;
				case  6: aPoint = ScreenDimensions.PercentToClient( 77, 42 ); break;
				case  7: aPoint = ScreenDimensions.PercentToClient( 72, 52 ); break;
				case  8: aPoint = ScreenDimensions.PercentToClient( 67, 62 ); break;
				case  9: aPoint = ScreenDimensions.PercentToClient( 62, 72 ); break;
				case 10: aPoint = ScreenDimensions.PercentToClient( 57, 82 ); break;
				case 11: aPoint = ScreenDimensions.PercentToClient( 52, 92 ); break;
				// Any other index is placed relative to the client size and returns without using
				// the texture size.
				default: x = ( ScreenDimensions.mClientWidth - 1200 );
						y = ( ScreenDimensions.mClientHeight - 50 ); return;
			}

			// The default case returns first, so an index outside 0 to 11 keeps its x and y.
			Utility.CenterToUpperLeft( aPoint.X, aPoint.Y, aWidth, aHeight, out x, out y );
		}

		//============================================================================
		private static void SetKlgShipBasePos( int idx, int aWidth, int aHeight
				, out int x, out int y )
		{
			Point aPoint = Point.Zero;
			//	these numbers are percentages of Width and Height
			x = y = 0;
			switch ( idx )
			{
				// Indices 0 to 5 run from 50%,30% stepping 5% left and 10% down; indices 6 to 11
				// run the same way from 56%,40%.
				case  0: aPoint = ScreenDimensions.PercentToClient( 50, 30 ); break;
				case  1: aPoint = ScreenDimensions.PercentToClient( 45, 40 ); break;
				case  2: aPoint = ScreenDimensions.PercentToClient( 40, 50 ); break;
				case  3: aPoint = ScreenDimensions.PercentToClient( 35, 60 ); break;
				case  4: aPoint = ScreenDimensions.PercentToClient( 30, 70 ); break;
				case  5: aPoint = ScreenDimensions.PercentToClient( 25, 80 ); break;
				case  6: aPoint = ScreenDimensions.PercentToClient( 56, 40 ); break;
				case  7: aPoint = ScreenDimensions.PercentToClient( 51, 50 ); break;
				case  8: aPoint = ScreenDimensions.PercentToClient( 46, 60 ); break;
				case  9: aPoint = ScreenDimensions.PercentToClient( 41, 70 ); break;
				case 10: aPoint = ScreenDimensions.PercentToClient( 36, 80 ); break;
				case 11: aPoint = ScreenDimensions.PercentToClient( 31, 90 ); break;
				// Indices outside 0 to 11 are placed relative to the client area's origin instead.
				default: x = ( ScreenDimensions.mClientArea.X + 1200 ); y = ( ScreenDimensions.mClientArea.Y + 500 ); return;
			}

			// As in SetFedShipBasePos, the default case returns first with its own x and y.
			Utility.CenterToUpperLeft( aPoint.X, aPoint.Y, aWidth, aHeight, out x, out y );
		}

		//============================================================================
		//	Assumption: Correct owner has been established
		public void LoadStripNames()
		{
			// Hull state picks the ship strip and shield state picks the shield strip, each
			// independently.
			GeneralState aCurHpState = GetGeneralState( mCurHp, mMaxHp );
			GeneralState aCurShState = GetGeneralState( mCurSh, mMaxSh );
			switch ( mOwner )
			{
				case Player.SideColor.WHITE:
					mShipType = StripNameByState( "FED", mSz, aCurHpState );
					mShieldType = StripNameByState( "FES", mSz, aCurShState );
					break;
				case Player.SideColor.RED:
					mShipType = StripNameByState( "KLG", mSz, aCurHpState );
					mShieldType = StripNameByState( "KLS", mSz, aCurShState );
					break;
				// Any owner other than WHITE or RED, INVALID included, gets the third set of
				// prefixes.
				default:
					mShipType = StripNameByState( "HAL", mSz, aCurHpState );
					mShieldType = StripNameByState( "HAS", mSz, aCurShState );
					break;
			}
		}

		//============================================================================
		public static string StripNameByState( string aBase, ShipSize aSz, GeneralState aState )
		{
			char strSz, strState;

			// STATION has no letter of its own here and falls into 'B', unlike GetSizeLetter.
			switch ( aSz )
			{
				case ShipSize.SMALL: strSz = 'S'; break;
				case ShipSize.MEDIUM: strSz = 'M'; break;
				case ShipSize.LARGE: strSz = 'L'; break;
				case ShipSize.SATELLITE: strSz = 'T'; break;
				// BASE, STATION and any unlisted size give 'B'.
				default: strSz = 'B'; break;
			}

			// DEAD has no letter of its own and shares 'r' with CRITICAL.
			switch ( aState )
			{
				case GeneralState.NORMAL: strState = 'n'; break;
				case GeneralState.DAMAGED: strState = 'y'; break;
				case GeneralState.CRITICAL: strState = 'r'; break;
				default: strState = 'r'; break;
			}

			// Prefix, size letter, state letter and a fixed suffix; "FED" with MEDIUM and DAMAGED
			// gives "FEDMystrip".
			return aBase + strSz + strState + "strip";
		}

		//============================================================================
		public static UnitItem.GeneralState GetGeneralState( int aCur, int aMax )
		{
			//	see FHX nameBySize6 and N stripLogic
			if ( aCur >= aMax * .67 ) return GeneralState.NORMAL;
			// With a maximum of 10: 7 to 10 is NORMAL (7 ≥ 6.7), 4 to 6 is DAMAGED (4 ≥ 3.3), 1 to
			// 3 is CRITICAL and 0 or below is DEAD.
			if ( aCur >= aMax * .33 ) return GeneralState.DAMAGED;
			// Also catches a zero maximum: 0 ≥ 0 makes any non-negative current NORMAL at the
			// first test.
			if ( aCur > 0 ) return GeneralState.CRITICAL;

			// Reached for non-positive current values, including the -1 defaults.
			return GeneralState.DEAD;
		}

		//============================================================================
		public static string StateToString( GeneralState aState )
		{
			switch ( aState )
			{
				case GeneralState.NORMAL: return "Normal";
				case GeneralState.DAMAGED: return "Damaged";
				case GeneralState.CRITICAL: return "Critical";
				default: break;
			}
			return "None";
		}

		//============================================================================
		public void ResetSelection()
		{
			// Clearing selection also stops the pulse at full opacity, since AdjustOpaqueness
			// ignores unselected units.
			mIsSelected = false;
			SetMaxOpaque();
		}

		//============================================================================
		public void AdjustOpaqueness()
		{
			if ( !mIsSelected ) return;

			// With the default step of -3, opacity goes 100, 97, … 1, then -2, which is clamped to
			// 0 and turns the step to +3.
			mCurOpaqueness += mOpaqueDirection;
			// Clamping before the flip keeps the value within 0 to 100 for any step size.
			if ( mCurOpaqueness < 0 )
			{
				mCurOpaqueness = 0;
				// Reversing the sign makes the next calls move back the other way, giving the
				// pulse.
				mOpaqueDirection *= -1;
			}
			else if ( mCurOpaqueness > 100 )
			{
				mCurOpaqueness = 100;
				mOpaqueDirection *= -1;
			}
		}

		//============================================================================
		public void FlipSelect()
		{
			// Selecting or deselecting both restart the pulse from full opacity.
			mIsSelected = !mIsSelected;
			SetMaxOpaque();
		}

		//============================================================================
		public void ToggleRepair()
		{
			mRepair = !mRepair;
			// Leaving repair recomputes shields from hull state (which also refreshes strip
			// names); entering repair drops shields to 0.
			if ( !mRepair ) RestoreShields();
			else mCurSh = 0;
		}

		//============================================================================
		internal void SetMaxOpaque()
		{
			// Full opacity with a downward step, matching Reset.
			mCurOpaqueness = 100;
			mOpaqueDirection = DEFAULT_ADJ;
		}

		//============================================================================
		public int GetPower()
		{
			//	mirror of asc2: midCense:midScens:3w: shiptab.calcTotalSectorPower()...
			//		.getSectorFirePower( nextSide ) + ( shiptab.getCurHp() / 5 ) + (shiptab.getCurSh() / 8);
			//	Basically: fp + 1/5of curHp + 1/8of curSh
			//	Added y clause for critical/damaged ship bonuses
			//	Added tfSpot multiplier
			//Fed66I        asc2:array:5: 8
			//		0		Size	Ship Class ex Small FederationShip
			//		1		Begin
			//	    2		end
			//	    3		ex shield type ex Large FireShield
			//	    4		-? Used to be hull type ex one or many
			//	    5		Ship Design 1-6
			//	    6		ship design (as 5) © version

			//	asc2:midCense:midScens:2j: etc  sideToSpecState
			//	asc2: FleetRes
			//	...CurFp
			//	...MaxFp
			//		CurHp, MaxHp
			//	asc2: curHp
			//	asc2: CurSh, MaxSH
			//	4K Engine, shiptab.calcTotalSectorPower()
			//      asc2: 5: shiptab: includes fp, curHp, curSh in the total

			if ( !mTfSpot ) return 0; //	pg, form 10/17: only top of the heap generates fire
			// Only a unit with this flag set contributes power.
			int myCurFp = GetCurFp();
			int myCurSh = mCurSh;
			if ( mRepair ) myCurSh = 0;
			// Hull/5 + shields/8 + twice the firepower, using integer division; shields count as 0
			// under repair. Example: hull 50 of 100 (DAMAGED), shields 40, max firepower 9 gives
			// firepower 6 and 10 + 5 + 12 = 27.
			int thePower = mCurHp / 5 + myCurSh / 8 + ( 2 * GetCurFp() );
			///	apply modifier for critical/damaged
			UnitItem.GeneralState aHpState = GetGeneralState( mCurHp, mMaxHp );
			// Weaker hulls get a bonus: the 27 above becomes (int)(27 × 1.2) = 32; a CRITICAL unit
			// would get × 1.5.
			if ( aHpState == UnitItem.GeneralState.CRITICAL ) thePower = ( int )( thePower * 1.50 );
			else if ( aHpState == UnitItem.GeneralState.DAMAGED ) thePower = ( int )( thePower * 1.20 );
			logger.Trace( "ui.GetPower: HName=" + mHumanName + "(" + GetGeneralState( mCurHp, mMaxHp ) + "/" + GetGeneralState( mCurSh, mMaxSh ) + "), curFp=" + myCurFp + ", curHp=" + mCurHp + ", curSh=" + mCurSh + ", totalPower=" + thePower );
			return thePower;
		}

		//============================================================================
		public int GetCurFp()
		{
			int rtn;
			// Firepower is scaled from the maximum by hull state: full, two thirds or one third,
			// each with a minimum of 1 except DEAD, which starts at 0.
			switch ( GetGeneralState( mCurHp, mMaxHp ) )
			{
				case GeneralState.NORMAL: rtn = mMaxFp; break;
				case GeneralState.DAMAGED: rtn = mMaxFp * 2 / 3; if ( rtn < 1 ) rtn = 1; break;
				// CRITICAL returns here, so the repair halving below never applies to it; a
				// maximum of 2 gives 2/3 = 0, raised to 1.
				case GeneralState.CRITICAL: rtn = mMaxFp / 3; if ( rtn < 1 ) rtn = 1; return rtn;	//	never half meaning repairing
				default: rtn = 0; break;
			}
			// Repair halves firepower for every owner except YELLOW, with a floor of 1; a DAMAGED
			// unit with maximum 4 has 8/3 = 2, halved to 1, and a DEAD one goes from 0 to 1.
			if ( mRepair && mOwner != Player.SideColor.YELLOW )
			{
				rtn = rtn / 2; if ( rtn < 1 ) rtn = 1;
			}
			return rtn;
		}

		//============================================================================
		public Alliance GetOwningAlliance()
		{
			//	A single owner can be part of multiple alliances
			//	In this version, just search 'em until you hit the first 'Allies' entry
			return Utility.mAllList.GetAllianceFromSide( mOwner );
		}

		//============================================================================
		public int GetOwningAllianceNum()
		{
			return Utility.mAllList.GetAllianceNumFromSide( mOwner );
		}

		//============================================================================
		public void Fix( double aPercent )
		{
			// aPercent is a fraction of the maximum hull: 0.25 with a maximum of 40 adds 10.
			int restore = ( int )( aPercent * mMaxHp );
			mCurHp += restore;
			// Clamped so repairs never push hull past its maximum.
			if ( mCurHp > mMaxHp ) mCurHp = mMaxHp;
		}

		//============================================================================
		public void RestoreShields()
		{
			//	CurHp may be dead or damaged or critical
			//	Adjustment: 1) RechargePercent, 2) 67/33% HP ratio adjustment
			//	Mirrors of asc2... Fed66I: asc2:array:11 & Klg66I: asc2:array:13 
			//	M: FedRecharge 
			//	N: KlgRecharge 

			if ( mMaxSh < 1 || mRepair ) { mCurSh = 0; }
			else { mCurSh = ShieldAdjust( mMaxSh, GetGeneralState( mCurHp, mMaxHp ) ); }
			// Strip names are refreshed because the shield value, and possibly its state, has just
			// changed.
			LoadStripNames( );
		}

		//============================================================================
		private int ShieldAdjust( int aMaxSh, GeneralState generalState )
		{
			//	M & N scenario stats: RechargePercent: 100/100 Default
			int myFedRechargePercent = 100;
			// The scenario's recharge percent applies only to units whose owner resolves to the
			// FED alliance number; others keep 100.
			if ( GetOwningAllianceNum() == Alliance.FED_ID )
			{
				ScenarioItem scen = Utility.mScenarioList.GetCurScenario();
				myFedRechargePercent = scen.ScenParmValue.FedRechargeValue;
			}

			//	See notes in FHX, nameBySize6
			int adjPercent = 100;
			// Hull state caps how much shield returns: 100%, 66%, 32% or 10% for DEAD.
			switch ( generalState )
			{
				case GeneralState.NORMAL: adjPercent = 100; break;
				case GeneralState.DAMAGED: adjPercent = 66; break;
				case GeneralState.CRITICAL: adjPercent = 32; break;
				default: adjPercent = 10; break;
			}

			double fullRechargePercent = 1.0;
			// The smaller of the scenario percent and the hull-state percent is used; recharge 50
			// with a DAMAGED hull uses 50%, recharge 100 uses 66%.
			if ( myFedRechargePercent < adjPercent )
			{
				// The percent becomes a 0 to 1 fraction, so aMaxSh is scaled down and never up.
				fullRechargePercent = ( ( double )myFedRechargePercent / 100 );
			}
			else
			{
				fullRechargePercent = ( ( double )adjPercent / 100 );
			}
			// Truncates toward zero: a maximum of 50 at 66% gives 33.
			int newCurSh = ( int )( aMaxSh * fullRechargePercent );
			// At least 1 shield point is restored, even for DEAD hulls at 10% of a small maximum
			// such as 5 (0.5 gives 0, raised to 1).
			if ( newCurSh < 1 ) newCurSh = 1;
			return newCurSh;
		}

		//============================================================================
		public bool IsSelectable()
		{
			// A side with no player makes the unit unselectable.
			Player aPlayer = Utility.mAllList.GetPlayerFromSide( mOwner );
			if ( aPlayer == null ) return false;
			// Only a player whose Owner string is "h" may select units.
			if ( aPlayer.Owner != "h" ) return false;
			// Immobile sizes (base, station, satellite) can never be selected, whatever the
			// player.
			if ( IsOfMobilityType( Mobility.IMMOBILE ) ) return false;
			return true;
		}

	}
}
