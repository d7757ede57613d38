using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Timers;
using NLog;

namespace Fed2
{
    /// <summary>
    /// Queue of running animations, stepped once per tick by DoEvents. Items that report themselves
    /// finished are dropped from the queue. A CurIdx of -1 means there is no current item.
    /// </summary>
    [Serializable()]
    public class AnimList
    {
        public static string CLASS_NAME = typeof( AnimList ).ToString( );
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Data members
        private List<AnimItem> mTheList;    //!< The list of AnimItems.
        /// <summary>
        /// -1 means no current item. GetCurrentItem returns null for it, and for any index past the
        /// end.
        /// </summary>
        private int mCurIdx = -1;   //!< The current index.
        private int mCurImpulse = 0;    //!< The animation impulse.

        /// <summary>
        /// The XML serializer reads and writes the state only through these public read/write
        /// properties. Renaming them changes the element names in saved files.
        /// </summary>
        public List<AnimItem> TheListValue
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

        /// <summary>
        /// Excluded from XML. Out-of-range reads return null, and out-of-range writes are silently
        /// ignored with no exception.
        /// </summary>
        [XmlIgnore]
        public AnimItem this[int index]
        {
            // This indexer is very simple, and just returns or sets the corresponding element from the internal array.
            get
            {
                if( index<0 || index>=mTheList.Count )
                    return null;
                return mTheList[index];
            }
            set
            {
                if( index<0 || index>=mTheList.Count )
                    return;
                mTheList[index] = value;
            }
        }

        /** Standard constructor, calls Reset to initialize data members.*/
        public AnimList( ) { Reset( ); }
        /** Set-the-members constructor.
         * \param aTheList  The list of AnimItems to fill the list with.
         * \param aCurIdx   the current index into the list.
         * \param aCurImpulse The animation impulse.
         */
        public AnimList( List<AnimItem> aTheList, int aCurIdx, int aCurImpulse ) { Set( aTheList, aCurIdx, aCurImpulse ); }
        /** Copy constructor.
         * \param aItem The object to fill this object with.
         */
        public AnimList( AnimList aItem ) { Set( aItem ); }

        /** Initialize the member variables.
         * All the AnimItems are removed from the list.  The index and impulse are zeroed.
         */
        public void Reset( )
        {
            mTheList = new List<AnimItem>( );
            mCurIdx    = -1;
            mCurImpulse = 0;
        }
        /** Set all the members of this object from a list of AnimItems.
         * \param aTheList      The list of AnimItems to fill the list with.
         * \param aCurIdx       the current index into the list.
         * \param aCurImpulse   The animation impulse.
         */
        public void Set( List<AnimItem> aTheList, int aCurIdx, int aCurImpulse )
        {
            // Each item is copied with the AnimItem copy constructor, so later changes to the
            // caller's list or items do not reach this one. A null aTheList throws here.
            mTheList = new List<AnimItem>( );
            foreach (AnimItem item in aTheList)
            {
                mTheList.Add( new AnimItem( item ) );
            }
            mCurIdx    = aCurIdx;
            mCurImpulse = aCurImpulse;
        }
        /** Set all the members of this object from another list object.
         * \param aFrom The object to take the values from.
         */
        public void Set( AnimList aFrom )
        {
            // Same deep copy as above. A null aFrom throws before anything changes, and ReadFile
            // relies on that to report failure.
            if( aFrom == null ) throw new ArgumentNullException( "aFrom" );
            mTheList = new List<AnimItem>( );
            foreach (AnimItem item in aFrom.mTheList)
            {
                mTheList.Add( new AnimItem( item ) );
            }
            mCurIdx    = aFrom.mCurIdx;
            mCurImpulse = aFrom.mCurImpulse;
        }

        /** Add a item copy at the end of the list.
         * \param item The item to add a copy of, to the list.
         */
        public void AddItem( AnimItem item )
        {
            // A copy is stored, not the caller's object, so changing the item after adding it has
            // no effect on the queue.
            AnimItem newItem = new AnimItem( item );
            mTheList.Add( newItem );
        }
        /** Return item count.
         * \return Return the count of items.
         */
        public int GetCount( )
        {
            return mTheList.Count;
        }
        /** Return an item at given index.
         * \param idx   The zero-based index of the item to be returned.
         * \return      Return the item if the idx is valid, return null if idx is invalid.
         */
        public AnimItem GetItem( int idx )
        {
            if( idx < 0 || idx >= mTheList.Count )
                return null;
            return mTheList[idx];
        }
        /** Remove an item from the list.
         * \param aIdx  The zero-based index of the item to be removed.
         */
        public bool RemoveAt( int aIdx )
        {
            if( aIdx < 0 || aIdx >= mTheList.Count )
                return false;
            mTheList.RemoveAt( aIdx );
            return true;
        }
        /** Returns an enumerator that iterates through the collection.
         * \return An enumerator that iterates through the collection.
         */
        // This is used for when expressions such as "foreach (AnimItem item in mTheList)" are used on this type.
        public System.Collections.IEnumerator GetEnumerator( )
        {
            // Non-generic, so items come back as object and a typed foreach variable casts each
            // one. Changing mTheList while enumerating throws.
            foreach (Object item in mTheList)
                yield return item;
        }
        /** Find the first AnimItem with the given type.
         * \param aValue    The type to search for.
         * \return  If None found, returns -1.  Else returns zero-based index of item with given type.
         */
        public int FindType( AnimItem.AnimType aValue )
        {
            // All the Find and Get methods below return the first match in list order. Later
            // duplicates are never reached.
            for( int i = 0; i < mTheList.Count; i++ )
            {
                AnimItem nextItem = mTheList[i];
                if( nextItem.TypeValue == aValue )
                    return i;
            }
            return -1;
        }
        /** Find the first AnimItem with the given type.
         * \param aValue    The type to search for.
         * \return  If None found, returns null.  Else returns first AnimItem with given type.
         */
        public AnimItem GetType( AnimItem.AnimType aValue )
        {
            foreach( AnimItem nextItem in mTheList )
            {
                if( nextItem.TypeValue == aValue )
                    return nextItem;
            }
            return null;
        }
        /** Find the first AnimItem with the given impulse.
         * \param aValue    The impulse to search for.
         * \return  If None found, returns -1.  Else returns zero-based index of item with given impulse.
         */
        public int FindImpulse( int aValue )
        {
            for( int i = 0; i < mTheList.Count; i++ )
            {
                AnimItem nextItem = mTheList[i];
                if( nextItem.ImpulseValue == aValue )
                    return i;
            }
            return -1;
        }
        /** Find the first AnimItem with the given impulse.
         * \param aValue    The impulse to search for.
         * \return  If None found, returns null.  Else returns first AnimItem with given impulse.
         */
        public AnimItem GetImpulse( int aValue )
        {
            foreach( AnimItem nextItem in mTheList )
            {
                if( nextItem.ImpulseValue == aValue )
                    return nextItem;
            }
            return null;
        }
        /** Find the first AnimItem with the given arg1.
         * \param aValue    The impulse to search for.
         * \return  If None found, returns -1.  Else returns zero-based index of item with given arg1.
         */
        public int FindArg1( int aValue )
        {
            for( int i = 0; i < mTheList.Count; i++ )
            {
                AnimItem nextItem = mTheList[i];
                if( nextItem.IntArg1Value == aValue )
                    return i;
            }
            return -1;
        }
        /** Find the first AnimItem with the given arg1.
         * \param aValue    The impulse to search for.
         * \return  If None found, returns null.  Else returns first AnimItem with given arg1.
         */
        public AnimItem GetArg1( int aValue )
        {
            foreach( AnimItem nextItem in mTheList )
            {
                if( nextItem.IntArg1Value == aValue )
                    return nextItem;
            }
            return null;
        }
        /** Find the first AnimItem with the given arg2.
         * \param aValue    The impulse to search for.
         * \return  If None found, returns -1.  Else returns zero-based index of item with given arg2.
         */
        public int FindArg2( int aValue )
        {
            for( int i = 0; i < mTheList.Count; i++ )
            {
                AnimItem nextItem = mTheList[i];
                if( nextItem.IntArg2Value == aValue )
                    return i;
            }
            return -1;
        }
        /** Find the first AnimItem with the given arg2.
         * \param aValue    The impulse to search for.
         * \return  If None found, returns null.  Else returns first AnimItem with given arg2.
         */
        public AnimItem GetArg2( int aValue )
        {
            foreach( AnimItem nextItem in mTheList )
            {
                if( nextItem.IntArg2Value == aValue )
                    return nextItem;
            }
            return null;
        }
        /** Find the first AnimItem with the given String arg1.
         * \param aValue    The impulse to search for.
         * \return  If None found, returns -1.  Else returns zero-based index of item with given String arg1.
         */
        public int FindArgS1( string aValue )
        {
            for( int i = 0; i < mTheList.Count; i++ )
            {
                AnimItem nextItem = mTheList[i];
                // String == compares by value, so null matches only an item whose ArgS1Value is
                // null.
                if( nextItem.ArgS1Value == aValue )
                    return i;
            }
            return -1;
        }
        /** Find the first AnimItem with the given String arg1.
         * \param aValue    The impulse to search for.
         * \return  If None found, returns null.  Else returns first AnimItem with given String arg1.
         */
        public AnimItem GetArgS1( string aValue )
        {
            foreach( AnimItem nextItem in mTheList )
            {
                if( nextItem.ArgS1Value == aValue )
                    return nextItem;
            }
            return null;
        }
        /** Return the current AnimItem.
         * \return  If idx is invalid, returns null.  Else returns the current AnimItem.
         */
        public AnimItem GetCurrentItem( )
        {
            if( mCurIdx < 0 || mCurIdx >= mTheList.Count )
                return null;
            return mTheList[mCurIdx];
        }
        public static string ToStringP( AnimList aValue )
        {
            return (aValue == null) ? "null" : aValue.ToString();
        }
        /** Presents the current values of the object in display format.
         * \return A string representation of the object.
         */
        public override string ToString( )
        {
            string string1 = "mTheList= " + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")" );
            return string1 + ", mCurIdx=" + mCurIdx +
                   ", mCurImpulse=" + mCurImpulse;
        }
        public void Logit( LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth )
        {
            string s = LogitDetailToString( aLevel, aIndent, aHeader, aDepth );
            logger.Log( aLevel, s );
        }
        public string LogitDetailToString( LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth )
        {
            // Returns "" without building anything when the level is off, so callers pay for no
            // string work.
            if( !IdLibrary.WithinLoggerLevel( logger, aLevel ) )
                return "";
            StringBuilder sb = new StringBuilder( );
            if( aDepth == IdLibrary.LogDocDepth.MINIMUM )
            {
                sb.Append( aIndent + aHeader + " AnimList. CurIdx=" + mCurIdx +
                    ", item count=" + mTheList.Count + ":"
                    );
            }
            else
            {
                sb.AppendLine( );
                sb.AppendLine( aIndent + aHeader + " AnimList. CurIdx=" + mCurIdx +
                    ", item count=" + mTheList.Count + " (" + aDepth + "):"
                    );
                // Each child is logged one depth lower than the list itself: MAX stays MAX, FULL
                // becomes MODERATE, MODERATE becomes MINIMUM. Any other depth prints "unknown" for
                // every item.
                for( int i = 0; i < mTheList.Count; i++)
                {
                    string nextStr;
                    switch (aDepth)
                    {
                    case IdLibrary.LogDocDepth.MAX:
                        nextStr = mTheList[i].LogitDetailToString( aLevel, aIndent + "    ", "[" + i + "]:", aDepth );
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        nextStr = mTheList[i].LogitDetailToString( aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE );
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        nextStr = mTheList[i].LogitDetailToString( aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM );
                        break;
                    default:
                        nextStr = "unknown";
                        break;
                    }
                    sb.AppendLine( nextStr );
                }
                sb.AppendLine( aIndent + "        mCurImpulse=" + mCurImpulse );
                sb.Append( aIndent + "    End of AnimList" );
            }
            return sb.ToString();
        }

        /// <summary>
        /// Failures are logged and rethrown wrapped in an Exception with message "ToXML". WriteFile
        /// turns that into a false return.
        /// </summary>
        public string ToXML( )
        {
            try
            {
                XmlSerializer s = new XmlSerializer( typeof( AnimList ) );
                using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
                {
                    s.Serialize( textWriter, this );
                    return textWriter.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error( "ToXML: Exception '" + e + "'"  );
                throw new Exception( "ToXML", e );
            }
        }

        /// <summary>
        /// A null or empty string returns null without throwing. Malformed XML is logged and
        /// rethrown wrapped. Only the returned object is filled, never this one.
        /// </summary>
        public AnimList FromXML( string xml )
        {
            AnimList aList = null;
            if( xml != null && xml.Length > 0 )
            {
                try
                {
                    XmlSerializer s = new XmlSerializer( typeof( AnimList ) );
                    aList = (AnimList)s.Deserialize( new StringReader( xml ) );
                }
                catch (Exception e)
                {
                    logger.Error( "FromXML: Got exception '" + e + "'"  );
                    throw new Exception( "FromXML", e );
                }
            }
            return aList;
        }

        public bool WriteFile( string fileName )
        {
            try
            {
                // If ToXML or Write throws, the writer is disposed and the catch only returns false.
                using StreamWriter sw = new StreamWriter( fileName );
                sw.Write( ToXML( ) );
                sw.Close( );
            }
            catch (Exception e)
            {
                logger.Info( "WriteFile: Got exception '" + e + "'" );
                return false;
            }
            return true;
        }

        public bool ReadFile( string fileName )
        {
            try
            {
                using StreamReader sr = new StreamReader( fileName );
                string results = sr.ReadToEnd( );
                sr.Close( );
                // An empty file makes FromXML return null, so Set throws and ReadFile returns
                // false. On any failure the current contents are left as they were.
                AnimList aList = FromXML( results );
                Set( aList );
            }
            catch (Exception e)
            {
                logger.Info( "ReadFile: Got exception '" + e + "'"  );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each handler returns true once its animation is finished, and finished items are removed
        /// in the same pass. Example: with items A, B, C where B finishes, B is removed at i=1, C
        /// shifts to index 1, and i-- makes the loop visit it next.
        /// </summary>
        public void DoEvents()
        {
            for( int i = 0; i < mTheList.Count; i++ )
            {
                AnimItem nextItem = mTheList[i];
                // Starts true, so an item of a type not listed below is removed on its first tick.
                bool deleteItem = true;
                switch (nextItem.TypeValue)
                {
                case AnimItem.AnimType.SHIP_MOVE:
                    // Ships are placed at the planet whose id is IntArg2Value only after the move
                    // ends. Placing them earlier would show them arriving before the animation
                    // reached the planet.
                    deleteItem = nextItem.ShipMoveEvent( );
                    if( deleteItem == true )
                    {
                        // Reposition ships now that it is done, because we put off doing it earlier when
                        // the animation was going, so the ships weren't moved too 'early'/'too quickly'.
                        PlanetItem thePlanet = Utility.mPlanets.GetId( nextItem.IntArg2Value );
                        MainScreen.PlaceShips( thePlanet );
                    }
                    break;
                case AnimItem.AnimType.SHIP_RETREAT:
                    deleteItem = nextItem.ShipRetreatEvent( );
                    break;
                case AnimItem.AnimType.PLANET_FLASH:
                    deleteItem = nextItem.PlanetFlashEvent( );
                    break;
                }
                // Decrementing i keeps the loop on the element that slid into this slot. Without
                // it every item after a removed one would be skipped for this tick.
                if( deleteItem == true )
                {
                    // Remove the item from the list.
                    mTheList.RemoveAt( i );
                    i--;   // Next item has shifted back one.
                }
            }
        }
        public void CreatePlanetFlash( PlanetItem aDestPlanet, Player.SideColor aEndingColor )
        {
            AnimItem anItem = new AnimItem( );
            anItem.CreatePlanetFlash( aDestPlanet, aEndingColor );
            mTheList.Add( anItem );
            // The sound plays only when the flash ends on RED and the planet has a colony (size
            // not NONE). Flashes on empty planets stay silent.
            if( aEndingColor == Player.SideColor.RED && aDestPlanet.SzValue != PlanetItem.ColonySize.NONE )
                Utility.mBomb.Play( 0.5f, 0.0f, 0.0f );
        }
        /// <summary>
        /// The Create methods below add the new item directly, not through AddItem, so no extra
        /// copy is made.
        /// </summary>
        public void CreateShipMove( UnitItem aUnit, PlanetItem aDestPlanet )
        {
            AnimItem anItem = new AnimItem( );
            anItem.CreateShipMove( aUnit, aDestPlanet );
            mTheList.Add( anItem );
        }
        public void CreateFedRetreat( UnitItem aUnit )
        {
            AnimItem anItem = new AnimItem( );
            anItem.CreateFedRetreat( aUnit );
            mTheList.Add( anItem );
        }
        public void CreateKlgRetreat( UnitItem aUnit )
        {
            AnimItem anItem = new AnimItem( );
            anItem.CreateKlgRetreat( aUnit );
            mTheList.Add( anItem );
        }
    }
}
