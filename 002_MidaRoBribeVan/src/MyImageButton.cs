/*
 * Defines a clickable image button that a screen keeps in its surface list. It draws frame 1 of
 * its multi-sprite when highlighted and frame 0 otherwise. Every Set overload builds or copies a
 * GmMultiSprite from a texture plus a sheet name or sheet list, then hands the sprite's screen
 * area to the base Set so that hit tests match the drawn image. BaseScreen first checks
 * GetDerivedType, then calls NewMouseLoc and ClearExisting to toggle the highlight flag that Draw
 * reads. ToXML and FromXML serialize the public properties, except the sprite, and WriteFile and
 * ReadFile apply them to a file.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.ScLib;
using NLog;
using System.Xml.Serialization;
using System.IO;

// <summary> Class MyImageButton
///    This is a SurfaceItem class from ScLib/GameLib.  It allows you to put into 
///       SelectLists, which are what the BaseScreen handles.
///    It is Multi-Sprite which allows the object to have a default image, and a 
///       highlighted image.
///    Create an object from this class using a name, a location, a texture and a
///       sprite sheet name or list.  Frame 0 is the default image, and frame 1 is
///       the highlighted image.
///    
///    This class has serialization to XML strings, and WriteFile/ReadFile
///    
/// </summary>

namespace MidaRo.BribeVan
{
    /// <summary>
    /// Marked serializable so the XmlSerializer in ToXML and FromXML can round-trip the public
    /// read-write properties.
    /// </summary>
    [Serializable]
    public class MyImageButton : SurfaceItem
    {
        //===============
        // Public section
        //===============
        //--------------
        // Public Const
        //--------------
        public static string CLASS_NAME = typeof(MyImageButton).Name;

        //-----------------
        // Public Functions
        //-----------------
        public int Width { get { return mImSprite.Width; } }
        public int Height { get { return mImSprite.Height; } }
        /// <summary>
        /// The sprite is left out of the XML, so a button built by FromXML has no sprite until one
        /// is set.
        /// </summary>
        [XmlIgnore]
        public GmMultiSprite ImSprite { get { return mImSprite; } set { mImSprite = value; } }
        public Vector2 Loc { get { return mLoc; } set { mLoc = value; } }
        public Boolean IsHighlighted { get { return mIsHighlighted; } set { mIsHighlighted = value; } }
        public String SheetName { get { return mSheetName; } set { mSheetName = value; } }

        //------------
        // Constructor
        //------------
        public MyImageButton() 
            : base() 
        { Reset(); }
        /// <summary>
        /// Overloads without a name give the button the name "deftName".
        /// </summary>
        public MyImageButton(Vector2 aLoc, Texture2D aImage, String aSheetName)
            : base()
        {
            Set("deftName", aLoc, aImage, aSheetName);
        }
        public MyImageButton(String aName, Vector2 aLoc, Texture2D aImage, String aSheetName)
            : base()
        {
            Set(aName, aLoc, aImage, aSheetName);
        }
        public MyImageButton(Vector2 aLoc, Texture2D aImage, SpriteSheetList aList)
            : base()
        { Set("deftName", aLoc, aImage, aList); }
        public MyImageButton(String aName, Vector2 aLoc, Texture2D aImage, SpriteSheetList aList)
            : base()
        { Set(aName, aLoc, aImage, aList); }
        public MyImageButton(MyImageButton aButton)
            : base()
        { Set(aButton); }

        /// <summary>
        /// Calls the base Set with an empty name and a zero rectangle, so a reset button covers no
        /// screen area for hit tests.
        /// </summary>
        public void Reset()
        {
            Set("", new Rectangle());
            mSheetName = "";
            mImSprite = null;
            mIsHighlighted = false;
            mLoc = new Vector2(10.0f, 10.0f);
        }
        public void Set(String aName, Vector2 aLoc, Texture2D aImage, String aSheetName)
        {
            // Reset runs first so that nothing from an earlier configuration, such as the
            // highlight flag, carries into the new one.
            Reset();
            mLoc = aLoc;
            mSheetName = aSheetName;
            // The sheet name is looked up under "XML/", relative to the working directory. For
            // example, "Btn.xml" becomes "XML/Btn.xml". Only the bare name is kept in SheetName.
            mImSprite = new GmMultiSprite(mLoc, false, aImage, "XML/" + aSheetName);
            // The base screen area comes from the sprite's ScreenArea, which keeps
            // CoordinatesWithinArea aligned with what Draw shows.
            Set(aName, mImSprite.ScreenArea);
        }
        public void Set(String aName, Vector2 aLoc, Texture2D aImage, SpriteSheetList aList)
        {
            Reset();
            mLoc = aLoc;
            // With a sheet list, SheetName takes the list's FileName instead of a caller-supplied
            // name.
            mSheetName = aList.FileName;
            mImSprite = new GmMultiSprite(mLoc, false, aImage, aList);
            Set(aName, mImSprite.ScreenArea);
        }
        /// <summary>
        /// Unlike the other overloads this one does not Reset, and it dereferences from at once, so
        /// a null argument throws NullReferenceException.
        /// </summary>
        public void Set(MyImageButton from)
        {
            mSheetName = from.mSheetName;
            mLoc = from.mLoc;
            // Builds a new GmMultiSprite from the source sprite instead of storing the same
            // reference.
            mImSprite = new GmMultiSprite(from.mImSprite);
            Set(from.mName, mImSprite.ScreenArea);
            mIsHighlighted = from.mIsHighlighted;
        }
        //----------
        // ToString
        //----------
        public override String ToString()
        {
            // Reports only whether the texture and sheet are present, plus the sheet's count, not
            // their contents.
            String myImStr = "(null)";
            String tx = "Tx null";
            String sheet = "Sheet null";
            if (mImSprite != null)
            {
                if (mImSprite.Tx != null)
                { tx = "Tx set"; }
                if (mImSprite.Sheet != null)
                { sheet = "Sheet cnt=" + mImSprite.Sheet.GetCount(); }
                myImStr = mImSprite.ScreenArea.ToString() + "," + tx + "," + sheet;
            }
            String retStr = "MyImageButton: ImSprite=[" + myImStr
                + "], IsHighlighted=" + mIsHighlighted 
                + ", Name='" + mName + "'";
            return retStr;
        }
        //---------
        // Logit
        //---------
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            String myImStr = "(null)";
            if (mImSprite != null)
            {
                myImStr = mImSprite.ToString();
            }
            logger.Log(lvl, indent + hdr + " MyImageButton: Loc=" + mLoc + ", Name='" + mName
                + "', IsHigh=" + mIsHighlighted + ", SheetName='" + mSheetName + "'");
            logger.Log(lvl, indent + "  ImSprite=[" + myImStr + "]");

            logger.Log(lvl, indent + "End of MyImageButton");
        }
        //----------
        // LogitL
        //----------
        public void LogitL(String indent, String hdr, LogLevel lvl)
        {
            String myImStr = "(null)";
            if (mImSprite != null)
            {
                myImStr = mImSprite.ToString();
            }
            logger.Log(lvl, indent + hdr + " MyImageButton: Loc=" + mLoc + ", ImSprite=" + myImStr
                + ", Name='" + mName + "'");
        }
        //-----------
        // ToXML
        //-----------
        public String ToXML()
        {
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(MyImageButton));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));
                // Indented output with two spaces per level makes the files written by WriteFile
                // readable by hand.
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xmlTextWriter.Indentation = 2;
                xs.Serialize(xmlTextWriter, this);
                // The writer emits no byte-order mark, so the string starts with the declaration.
                return UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                logger.Error("MyImageButton.ToXML: Exception '" + e + "'");
                throw new Exception("MyImageButton_ToXML", e); // Just preserves stack trace.


            }
        }
        //------
        // UTF8ByteArrayToString
        //------
        private static String UTF8ByteArrayToString(Byte[] characters)
        {
            return new UTF8Encoding().GetString(characters);
        }
        //------------
        // FromXML - Method to create a button out of a serialized string
        //------------
        public MyImageButton FromXML(String xml)
        {
            MyImageButton button = null;
            // A null or empty string returns null without attempting to deserialize.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(MyImageButton));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // With DTDs prohibited and no resolver, input that contains a DOCTYPE throws,
                    // and no external resource is fetched while reading.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    button = (MyImageButton)xs.Deserialize(XmlReader.Create(new StringReader(xml), settings));
                }
                catch (Exception e)
                {
                    logger.Error("MyImageButton.FromXML: Got exception '" + e + "'");
                    throw new Exception("MyImageButton_FromXML", e); // Just preserves stack trace.
                }
            }
            return button;
        }
        //-------------
        // WriteFile
        //-------------
        public Boolean WriteFile(String fileName)
        {
            try
            {
                // If ToXML throws, the writer is disposed. The file may be left created but empty,
                // and the method returns false.
                using StreamWriter writer = new StreamWriter(fileName);
                String xml = ToXML();
                writer.Write(xml);
                writer.Close();
                return true;
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + e + "'");
                return false;
            }

        }
        //-------------
        // ReadFile
        //-------------
        public Boolean ReadFile(String fileName)
        {
            try
            {
                using StreamReader reader = new StreamReader(fileName);
                String xml = reader.ReadToEnd();
                reader.Close();
                // Chains FromXML into Set(from). For example, an empty file yields an empty
                // string, FromXML returns null, Set(null) throws, and the catch returns false.
                Set(FromXML(xml));



                return true;
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + e + "'");
                return false;
            }

        }

        //-----------
        // LocInButton
        //-----------
        public Boolean LocInButton(int aX, int aY)
        {
            // Delegates to the base hit test over the area last stored by Set or MoveTo.
            return (CoordinatesWithinArea(aX, aY));
        }
        //-----------------
        // ClearExisting
        //-----------------
        public void ClearExisting(int aCurrentX, int aCurrentY)
        {
            // The coordinates are ignored, so any call turns the highlight off.
            mIsHighlighted = false;
        }
        //----------------
        // NewMouseLoc
        //----------------
        public void NewMouseLoc(int aCurrentX)
        {
            // The x value is ignored; any call means the mouse is over this button, so it becomes
            // highlighted.
            mIsHighlighted = true;
        }
        //---------
        // Draw
        //---------
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            // Frame 1 is the highlighted image and frame 0 the default. The sprite must be
            // non-null here.
            if (mIsHighlighted)
            { mImSprite.Draw(aSpriteBatch, 1); }
            else
            { mImSprite.Draw(aSpriteBatch, 0); }
        }
        //------------
        // GetRect
        //------------
        public Rectangle GetRect()
        {
            // With no sprite the button reports Rectangle.Empty even if the base area holds
            // something.
            if (mImSprite == null)
            { return Rectangle.Empty; }
            else
            { return mScreenArea; }
        }
        //-------------
        // MoveTo
        //-------------
        public void MoveTo(int aX, int aY)
        {
            // Loc and the sprite's corner are kept equal, matching how the Set overloads build the
            // sprite at mLoc.
            mLoc = new Vector2(aX, aY);
            mImSprite.UpLeftPoint = new Vector2(aX, aY);
            // Refreshing the base area from the moved sprite keeps hit tests in step with the new
            // position. Without this line, clicks would still register at the old spot.
            mScreenArea = mImSprite.ScreenArea;
        }

        //-----------------
        // GetDerivedType
        //-----------------
        public override String GetDerivedType()
        { return (CLASS_NAME); }


        //================
        // Private section
        //================
        private GmMultiSprite mImSprite;
        /// <summary>
        /// Holds the upper-left point used to build the sprite, which defaults to (10,10) after
        /// Reset.
        /// </summary>
        private Vector2 mLoc;
        /// <summary>
        /// Holds the bare sheet name without the "XML/" prefix, or the sheet list's FileName.
        /// </summary>
        private String mSheetName;
        private Boolean mIsHighlighted;
    } // end of Class MyImageButton

} // end of Namespace BribeVan
