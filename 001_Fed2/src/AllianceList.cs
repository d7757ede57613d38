using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;

namespace Fed2
{
    /** Maintain a list of Alliance objects.
     */
    [Serializable()]
    public class AllianceList
    {
        /// <summary>
        /// Alliances in turn order. CurIdx selects the alliance whose turn it is, and each
        /// alliance's PlayerList.CurIdx selects the player within it. -1 means no current alliance.
        /// </summary>
        public static string CLASS_NAME = typeof( AllianceList ).ToString( );
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Data members
        private List<Alliance> mAllList;    //!< The list of Alliance objects.
        private int mCurIdx = -1;       //!< The zero-based index into the list

        #region Setters and Getters
        // Properties
        public List<Alliance> AllList
        {
            get { return mAllList; }
            set { mAllList = value; }
        }
        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }
        #endregion

        /** Standard constructor, calls Reset to initialize data members.*/
        public AllianceList( ) { Reset( ); }
        /** Copy constructor.
         * \param aList The object to fill this object with.
         */
        public AllianceList( AllianceList aList ) { Set( aList ); }

        /** Initialize the member variables.
         * All the Alliances are removed from the list.  The index is zeroed.
         */
        public void Reset( )
        {
            this.mAllList  = new List<Alliance>( );
            this.mCurIdx = -1;
        }
        /** Set all the members of this object from another list object.
         * \param from  The object to take the values from.
         */
        public void Set( AllianceList from )
        {
            // Copies every Alliance with its copy constructor, so this list shares no Alliance
            // objects with from. A null from throws before the list is cleared, which ReadFile
            // reports as false.
            if( from == null ) throw new ArgumentNullException( "from" );
            this.mAllList = new List<Alliance>( ); //! < Clear old list.
            for( int i=0; i<from.mAllList.Count; i++ )
            {
                this.mAllList.Add( new Alliance( from.mAllList[i] ) );
            }
            this.mCurIdx = from.mCurIdx;
        }

        /** Add an item at the end of the list.
         * \param item  The item to add to the list.
         */
        public void AddItem( Alliance item )
        {
            // Stores the caller's object itself, with no copy and no check for a duplicate AllNum.
            // Add is the path that rejects duplicates.
            mAllList.Add( item );
        }
        /** Return item count.
         * \return Return the count of items.
         */
        public int GetCount( )
        {
            return mAllList.Count;
        }
        /** Return an item at given index.
         * \param idx   The zero-based index of the item to be returned.
         * \return      Return the item if the idx is valid, return null if idx is invalid.
         */
        public Alliance GetItem( int idx )
        {
            if( idx < 0 || idx >= mAllList.Count )
                return null;
            return mAllList[idx];
        }
        /** Remove an item from the list.
         * \param aIdx  The zero-based index of the item to be removed.
         */
        public bool RemoveAt( int aIdx )
        {
            if( aIdx < 0 || aIdx >= mAllList.Count )
                return false;
            mAllList.RemoveAt( aIdx );
            return true;
        }
        /** Find the index of an Alliance with the given allnum.
         * \param aAlNum    The alliance num to look for.
         * \return  The zero-based index of the Alliance, or -1 if not found.
         */
        public int FindAlNum( int aAlNum )
        {
            // Returns the first match only. Duplicate AllNums can exist if they were added through
            // AddItem.
            for( int i = 0; i < mAllList.Count; i++ )
            {
                Alliance nextAl = mAllList[i];
                if( nextAl.AllNum == aAlNum )
                    return i;
            }
            return -1;
        }
        /** Presents the current values of the object in display format.
         * \return A string representation of the object.
         */
        public override string ToString()
        {
            string string1 = "AllianceList. CurIdx=" + mCurIdx +
                            ", item count=" + mAllList.Count( ) +
                            "\r\n";
            for( int i = 0; i < mAllList.Count( ); i++ )
                string1 = string1 + "[" + i + "]:" + mAllList[i].ToString( ) + "\r\n";
            string1 += "End of AllianceList";
            return string1;
        }
        public void Logit( LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth )
        {
            string s = LogitDetailToString( aLevel, aIndent, aHeader, aDepth );
            logger.Log( aLevel, s );
        }
        public string LogitDetailToString( LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth )
        {
            // Returns "" without building anything when the level is off.
            if( !IdLibrary.WithinLoggerLevel( logger, aLevel ) )
                return "";
            StringBuilder sb = new StringBuilder( );
            if( aDepth == IdLibrary.LogDocDepth.MINIMUM )
            {
                sb.Append( aIndent + aHeader + " AllianceList. CurIdx=" + mCurIdx +
                    ", item count=" + mAllList.Count + ":"
                    );
            }
            else
            {
                sb.AppendLine( );
                sb.AppendLine( aIndent + aHeader + " AllianceList. CurIdx=" + mCurIdx +
                    ", item count=" + mAllList.Count + " (" + aDepth + "):"
                    );
                // Each alliance is logged one depth lower: MAX stays MAX, FULL becomes MODERATE,
                // MODERATE becomes MINIMUM. Other depths print "unknown".
                for( int i = 0; i < mAllList.Count; i++)
                {
                    string nextStr;
                    switch (aDepth)
                    {
                    case IdLibrary.LogDocDepth.MAX:
                        nextStr = mAllList[i].LogitDetailToString( aLevel, aIndent + "    ", "[" + i + "]:", aDepth );
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        nextStr = mAllList[i].LogitDetailToString( aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE );
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        nextStr = mAllList[i].LogitDetailToString( aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM );
                        break;
                    default:
                        nextStr = "unknown";
                        break;
                    }
                    sb.AppendLine( nextStr );
                }
                sb.Append( aIndent + "    End of AllianceList" );
            }
            return sb.ToString();
        }

        /** Generate an XML string based on the current values of the object.
         * \return A string representation of the object.
         */
        public string ToXML()
        {
            try
            {
                MemoryStream sw = new MemoryStream();
                XmlSerializer s = new XmlSerializer(typeof(AllianceList));
                // Written as UTF-8 bytes with no byte-order mark and two-space indentation, then
                // decoded back to a string below.
                XmlTextWriter w = new XmlTextWriter(sw, new UTF8Encoding(false));
                w.Formatting = Formatting.Indented;
                w.Indentation = 2;
                s.Serialize(w, this);
                return UTF8ByteArrayToString(sw.ToArray());
            }
            catch (Exception e)
            {
                logger.Error( CLASS_NAME + ".ToXML: Exception '" + e + "'" );
                throw new Exception( CLASS_NAME + ".ToXML", e );
            }
        }
        static string UTF8ByteArrayToString(Byte[] characters) 
        { 
             return new UTF8Encoding().GetString(characters);
        }
        /** Create an object from the given XML string.
         * \param xml   The XML string that represents a AllianceList.
         * \return  The object created, or null if there was an error.
         */
        public AllianceList FromXML( string xml )
        {
            AllianceList aList = null;
            // A null or empty string returns null without throwing. Parse errors are logged and
            // rethrown wrapped.
            if( xml != null && xml.Length > 0 )
            {
                try
                {
                    XmlSerializer s = new XmlSerializer(typeof(AllianceList));
                    aList = (AllianceList)s.Deserialize(new StringReader(xml));
                }
                catch (Exception e)
                {
                    logger.Error( CLASS_NAME + ".FromXML: Got exception '" + e + "'"  );
                    throw new Exception( CLASS_NAME + ".FromXML", e );
                }
            }
            return aList;
        }
        /** Write a XML representation of object to a file.
         * \param fileName  The name of the file to write, can include path specs.
         * \return  True if successful, false if not.
         */
        public bool WriteFile( string fileName )
        {
            try
            {
                using StreamWriter sw = new StreamWriter(fileName);
                sw.Write(ToXML());
                sw.Close();
            }
            catch (Exception e)
            {
                logger.Error( CLASS_NAME + ".WriteFile: Got exception '" + e + "'" );
                return false;
            }
            return true;
        }
        /** Create an object from a XML file.
         * \param fileName  The name of the file to read, can include path specs.
         * \return  True if successful, false if not.
         */
        public bool ReadFile( string fileName )
        {
            try
            {
                using StreamReader sr = new StreamReader(fileName);
                string results = sr.ReadToEnd();
                sr.Close();
                // An empty file gives a null from FromXML, so Set throws and the method returns
                // false with the list unchanged.
                Set( FromXML( results ) );
            }
            catch (Exception e)
            {
                logger.Error( CLASS_NAME + ".ReadFile: Got exception '" + e + "'"  );
                return false;
            }
            return true;
        }
        public void VariableLogit( LogLevel aLevel, string aIndent, string aHeader )
        {
            string s = VariableLogitDetailToString( aLevel, aIndent, aHeader );
            logger.Log( aLevel, s );
        }
        /// <summary>
        /// Always logs every alliance at FULL depth, whatever depth other calls use, and has no
        /// one-line MINIMUM form.
        /// </summary>
        public string VariableLogitDetailToString( LogLevel aLevel, string aIndent, string aHeader )
        {
            if( !IdLibrary.WithinLoggerLevel( logger, aLevel ) )
                return "";
            StringBuilder sb = new StringBuilder( );
            sb.AppendLine( );
            sb.AppendLine( aIndent + aHeader + " AllianceList. CurIdx=" + mCurIdx +
                ", item count=" + mAllList.Count + " (variable):"
                );
            for( int i = 0; i < mAllList.Count; i++)
            {
                string nextStr = mAllList[i].LogitDetailToString( aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.FULL );
                sb.AppendLine( nextStr );
            }
            sb.Append( aIndent + "    End of AllianceList" );
            return sb.ToString();
        }
        public Alliance GetCurAlliance( )
        {
            // Together with GetItem's own check, any index outside the list, including -1, gives
            // null.
            if( mCurIdx >= mAllList.Count )
                return null;
            return GetItem( mCurIdx );
        }
        public Player GetCurPlayer( )
        {
            Alliance curAl = GetCurAlliance( );
            if( curAl == null )
                return null;
            return curAl.GetCurPlayer( );
        }
        /// <summary>
        /// Rejects a duplicate allnum by logging an error and returning null. Otherwise it appends
        /// a new alliance with an empty player list.
        /// </summary>
        public Alliance Add( string name, int allnum )
        {
            if( FindAlNum( allnum ) != -1 )
            {
                logger.Error( "Alliance:add: allnum " + allnum + " is already in use!" );
                return null;
            }
            PlayerList emptyPlList = new PlayerList();
            Alliance newAl = new Alliance( name, allnum, 0, 0, emptyPlList, false );
            if( newAl == null )
                return null;
            mAllList.Add( newAl );
            return newAl;
        }
        /// <summary>
        /// These lookups return the first alliance, in list order, that has a player on the given
        /// side.
        /// </summary>
        public Alliance GetAllianceFromSide( Player.SideColor aSide )
        {
            for( int i = 0; i < mAllList.Count; i++ )
            {
                Alliance nextAl = mAllList[i];
                Player nextPl = nextAl.GetSide( aSide );
                if( nextPl != null )
                    return nextAl;
            }
            return null;
        }
        public int GetAllianceNumFromSide( Player.SideColor aSide )
        {
            for( int i = 0; i < mAllList.Count; i++ )
            {
                Alliance nextAl = mAllList[i];
                Player nextPl = nextAl.GetSide( aSide );
                if( nextPl != null )
                    return nextAl.AllNum;
            }
            return -1;
        }

        public Player GetPlayerFromSide( Player.SideColor aSide )
        {
            for( int i = 0; i < mAllList.Count; i++ )
            {
                Alliance nextAl = mAllList[i];
                Player nextPl = nextAl.GetSide( aSide );
                if( nextPl != null )
                    return nextPl;
            }
            return null;
        }

        /// <summary>
        /// Returns the first human side found in list order, or INVALID when no alliance has one.
        /// </summary>
        public Player.SideColor GetHumanSide( )
        {
            for( int i = 0; i < mAllList.Count; i++ )
            {
                Alliance nextAl = mAllList[i];
                Player.SideColor hSide = nextAl.FindHumanSide( );
                if( hSide != Player.SideColor.INVALID )
                    return hSide;
            }
            return Player.SideColor.INVALID;
        }

        /** Go to the next player.
         * \return  False if just next player in alliance, true if wrapped to first alliance.
         */
        public bool NextPlayer()
        {
            // Put this out here, so when it is a human player, the controls will get updated.
            Alliance curAl = Utility.mAllList.GetCurAlliance();
            PlayerList curPlList = curAl.PlList;
            curPlList.CurIdx++;
            if( curPlList.CurIdx < curPlList.GetCount( ) )
                return false;
            // The player index is reset before moving on, so an alliance always starts from its
            // first player when its turn comes round again.
            curPlList.CurIdx = 0;
            Utility.mAllList.CurIdx++;
            if( Utility.mAllList.CurIdx < Utility.mAllList.GetCount( ) )
                return false;
            Utility.mAllList.CurIdx = 0;
            return true;
        }
        /** Test out the AllianceList class.
         */
        public static bool Tester( )
        {
            logger.Info( "" );
            #region Create stuff
            Player p1 = new Player( Player.SideColor.BLUE, "Core Force", "h", Player.AiType.NORMAL );
            logger.Info( CLASS_NAME + ".Tester: Created p1='" + p1.ToString( ) + "'" );
            Player p2 = new Player( p1 );
            p2.Name = "Copy Force";
            p2.Logit( LogLevel.Info, "", CLASS_NAME + ".Tester: Copy force:", IdLibrary.LogDocDepth.MODERATE );
            p2.Set( Player.SideColor.BLUE, "Support Force", "c", Player.AiType.NORMAL );
            Player p3 = new Player( Player.SideColor.RED, "Defense Force", "c", Player.AiType.DORMANT );
            p3.Logit( LogLevel.Info, "", CLASS_NAME + ".Tester: p3:", IdLibrary.LogDocDepth.MODERATE );
            PlayerList pl = new PlayerList( );
            pl.AddItem( p1 );
            pl.AddItem( p2 );
            pl.AddItem( p3 );
            PlayerList pl2 = new PlayerList( );
            pl2.AddItem( new Player( Player.SideColor.RED, "Extra", "h", Player.AiType.NORMAL ) );

            Alliance al1 = new Alliance( "alliance1", 1, 5, 5, pl, true );
            logger.Info( CLASS_NAME + ".Tester: a1='" + al1.ToString( ) + "'" );
            Alliance al1copy = new Alliance( al1 );
            al1copy.Name = "alliance2";
            al1copy.AllNum = 2;
            al1copy.Logit( LogLevel.Info, "", CLASS_NAME + ".Tester:a2:", IdLibrary.LogDocDepth.MODERATE );
            Alliance al3 = new Alliance( "alliance3", 3, 5, 5, pl2, false );
            #endregion

            AllianceList al2 = new AllianceList( );
            al2.AddItem( al1 );
            logger.Info( CLASS_NAME + ".Tester:4: 1 item list='" + al2.ToString( ) + "'" );
            // A deep copy, so removing entries from al2copy below leaves al2 unchanged until
            // ReadFile replaces its contents.
            AllianceList al2copy = new AllianceList( al2 );
            al2copy.AddItem( al1copy );
            al2copy.AddItem( al3 );
            al2copy.Logit( LogLevel.Info, "", CLASS_NAME + ".Tester:5:", IdLibrary.LogDocDepth.MODERATE );
            int fidx = al2copy.FindAlNum( 1 ); // allnum
            if( fidx < 0 )
            {
                logger.Error( CLASS_NAME + ".Tester: FindAlNum(1) failed, returning false" );
                return( false );
            }
            int badFidx = al2copy.FindAlNum( 11 ); // allnum
            if( badFidx >= 0 )
            {
                logger.Error( CLASS_NAME + ".Tester: FindAlNum(11) succeeded, returning false" );
                return( false );
            }
            bool rslt = al2copy.RemoveAt( fidx );
            if( rslt == false )
            {
                logger.Error( CLASS_NAME + ".Tester: al2.RemoveAt(" + fidx + ") failed, returning false" );
                return( false );
            }
            al2copy.Logit( LogLevel.Info, "", CLASS_NAME + ".Tester:5: After remove, al2:", IdLibrary.LogDocDepth.MODERATE );
            // Writes test.xml relative to the working directory, then reads it back into al2,
            // which replaces al2's single alliance with the two saved ones.
            rslt = al2copy.WriteFile( "test.xml" );
            if( rslt == false )
            {
                logger.Error( CLASS_NAME + ".Tester: al2copy WriteFile failed, returning false" );
                return( false );
            }
            rslt = al2.ReadFile( "test.xml" );
            if( rslt == false )
            {
                logger.Error( CLASS_NAME + ".Tester: Read test.xml failed, returning false" );
                return( false );
            }
            al2.Logit( LogLevel.Info, "", CLASS_NAME + ".Tester: Read test.xml:", IdLibrary.LogDocDepth.MODERATE );
            return( true );
        }
    }
}
