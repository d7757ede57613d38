using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using NLog;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Fed2
{
    /*
     * This class represents an Alliance, which it the summary of a player
     * and all its player plantes with ships.
     */

    [Serializable]
  public class Alliance
  {
    public const int FED_ID = 1;
    public const int KLG_ID = 2;

    public static string CLASS_NAME = typeof(Alliance).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    #region New Alliance classvars

    # region Member Variables (m_nn)
      private string mName;         // "Fed" or "Klg"
      private string mDisplayName;  // Same as Name but possibly in a nicer format

      private int mAllNum;	// Which number this alliance is: Fed=FED_ID, Klg=KLG_ID
      private int mKills;	//  how many of the SHIPS here got destroyed
      private int mScore;	// score that this player has = 2 * number of planets + ships

      private int mSysOwned;    // How many solar systems do we own
      private int mCurShips;    // How many ships we have
      private int mComingShips; // How many ships are on the way

      private PlayerList mPlList; // The summary of what all the players have
      private bool mHumanMember; // Is there any human within this alliance?
      # endregion


      public string Name         { get { return mName;         } set { mName = value;         } }
      public string DisplayName  { get { return mDisplayName;  } set { mDisplayName = value;  } }
      public int AllNum          { get { return mAllNum;       } set { mAllNum = value;       } }
      public int Kills           { get { return mKills;        } set { mKills = value;        } }
      public int Score           { get { return mScore;        } set { mScore = value;        } }
      public PlayerList PlList   { get { return mPlList;       } set { mPlList = value;       } }
      public bool HumanMember    { get { return mHumanMember;  } set { mHumanMember = value;  } }
      public int SysOwned        { get { return mSysOwned;     } set { mSysOwned = value;     } }
      public int CurShips        { get { return mCurShips;     } set { mCurShips = value;     } }
      public int ComingShips     { get { return mComingShips;  } set { mComingShips = value;  } }

    # endregion

    public Alliance()
    {
      Reset();
    }

    /// <summary>
    /// aPlList is deep-copied. A null list leaves PlList null.
    /// </summary>
    public Alliance(string aName, int aAllNum, int aKills, int aScore, PlayerList aPlList, bool aHumanMember)
    {
      Set(aName, aAllNum, aKills, aScore, aPlList, aHumanMember);
    }
    public Alliance(Alliance aItem)
    {
      Set(aItem);
    }

    public void Reset()
    {
      mName = "";
      mAllNum = -1;
      mKills = 0;
      mScore = 0;
      mPlList = new PlayerList();
      mHumanMember = false;
    }

    public void Set(string aName, int aAllNum, int aKills, int aScore, PlayerList aPlList, bool aHumanMember)
    {
      mName = aName;
      mAllNum = aAllNum;
      mKills = aKills;
      mScore = aScore;
      // The copy keeps later changes to aPlList out of this alliance. With a null PlList,
      // FindHumanSide, GetSide, AddPlayer, the GetCurPlayer calls and Draw throw.
      if(aPlList != null) {
        mPlList = new PlayerList(aPlList);
      }else {
        mPlList = null;
      }
      mHumanMember = aHumanMember;
    }

    /// <summary>
    /// from must not be null. The player list is deep-copied, as in the other Set.
    /// </summary>
    public void Set(Alliance from)
    {
      mName = from.mName;
      mDisplayName = from.mDisplayName;
      mAllNum = from.mAllNum;
      mKills = from.mKills;
      mScore = from.mScore;
      if(from.mPlList != null) {
        mPlList = new PlayerList(from.mPlList);
      }else {
        mPlList = null;
      }
      mHumanMember = from.mHumanMember;
      mSysOwned = from.mSysOwned;
      mCurShips = from.mCurShips;
      mComingShips = from.mComingShips;
    }


    /// <summary>
    /// Returns the side of the first human player in PlList, or INVALID if none is human.
    /// </summary>
    public Player.SideColor FindHumanSide()
    {
      int idx = mPlList.FindHumanSide();
      if(idx < 0) return Player.SideColor.INVALID;
      return mPlList.GetItem(idx).Side;
    }





    public override string ToString()
    {
      string pl="null";
      // Shows only the player count. LogitDetailToString lists the players.
      if(mPlList != null) pl = "(Cnt=" + mPlList.GetCount() + ")";
      return "Name=[" + mName + "], AllNum=" + mAllNum + ", Kills=" + mKills + ", Score=" + mScore + ", HumanMember=" + mHumanMember + ", PlList=" + pl;
    }





    //:-----------------------------------------------------------------------------
    /// <summary>
    ///   Writes the detail string of this object to the logger at the given log level.
    /// </summary>
    /// <param name="aLevel">The Log level as wanted by NLog; when we call Logger.Info(), it will be "LogLevel.Info", for example</param>
    /// <param name="aIndent">A String that will get placed (prepended) before your actual string, so that multiple indentations are easier to log</param>
    /// <param name="aHeader">String describing something about the log string</param>
    /// <param name="aDepth">Controls how much you want to see in the log</param>
    //:-----------------------------------------------------------------------------
    public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
      string outs = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, outs);
    }




    //:-----------------------------------------------------------------------------
    /// <summary>
    ///   Returns the log string of this alliance and, depending on aDepth, of its player list.
    ///   Returns an empty string if the logger does not log at aLevel.
    /// </summary>
    //:-----------------------------------------------------------------------------
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
      if(!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";

      StringBuilder sb = new StringBuilder();
      // MINIMUM gives the one-line ToString form and no players.
      if(aDepth == IdLibrary.LogDocDepth.MINIMUM) {
        sb.Append(aIndent + aHeader + " " + ToString());
        return sb.ToString();
      }

      sb.AppendLine(aIndent + aHeader + " Alliance (" + aDepth + "):");
      sb.AppendLine(aIndent + "    Name=[" + mName + "], AllNum=" + mAllNum + ", Kills=" + mKills + ", Score=" + mScore);
      sb.AppendLine(aIndent + "     HumanMember=" + mHumanMember);
      // The list gets the same depth and logs its players one step lower.
      if(mPlList != null) sb.AppendLine(mPlList.LogitDetailToString(aLevel, aIndent + "    ", "PlList:", aDepth));
      else                sb.AppendLine("    PlList: null");
      sb.AppendLine(aIndent + "    End of Alliance");

      return sb.ToString();
  }





    /// <summary>
    /// StringWriter is UTF-16, so the XML declaration names utf-16. ReadFile parses from a string,
    /// so the declared encoding is not used there.
    /// </summary>
    public string ToXML()
    {
      try {
        XmlSerializer ser = new XmlSerializer(typeof(Alliance));

        StringWriter writer = new StringWriter();
        ser.Serialize(writer, this);

        return writer.ToString();
      }catch(Exception ex) {
        logger.Error("Alliance.ToXML: Exception '" + ex + "'");
        throw new Exception("Alliance_ToXML", ex);
      }
    }


    /// <summary>
    /// Returns a new alliance and leaves this one unchanged. ReadFile copies the result in with
    /// Set. A null or empty string gives null.
    /// </summary>
    public Alliance FromXML(string xml)
    {
      Alliance obj = null;

      if(xml == null || xml.Length <= 0) return null;

      try {
        XmlSerializer deserializer = new XmlSerializer(typeof(Alliance));
        XmlReaderSettings settings = new XmlReaderSettings();
        // A document with a DTD is rejected with an exception, and no external resources are
        // resolved.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        obj = (Alliance)deserializer.Deserialize(XmlReader.Create(new StringReader(xml), settings));
      }catch(Exception ex) {
        logger.Error("Alliance.FromXML: Got exception '" + ex + "'");
        throw new Exception("Alliance_FromXML", ex);
      }
      return obj;
    }





    //:-----------------------------------------------------------------------------
    /// <summary>
    /// Writes this alliance as XML to file fileName.
    /// Return: true = OK, false = could not write the file
    /// </summary>
    //:-----------------------------------------------------------------------------
    public bool WriteFile(string fileName)
    {
      try {
        // Creates the file or overwrites it. A failure to open the file or to build the XML is
        // logged and returns false.
        using StreamWriter sw = new StreamWriter(fileName);
        sw.Write(ToXML());
        sw.Close();
      }catch(Exception ex) {
        logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    //:-----------------------------------------------------------------------------
    /// <summary>
    /// Reads this alliance from the XML in file fileName.
    /// Return: true = OK, false = file not found or could not parse file
    /// </summary>
    //:-----------------------------------------------------------------------------
    public bool ReadFile(string fileName, bool translateClear)
    {
      try {
        using StreamReader sr = new StreamReader(fileName);
        string xml = sr.ReadToEnd();
        sr.Close();
        // An empty file makes FromXML return null, so Set throws and the catch returns false. Set
        // copies into this object, so references to this alliance stay valid.
        Set(FromXML(xml));
      }catch(Exception ex) {
        logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + ex + "'");
        return false;
      }

      return true;
    }

    //:-----------------------------------------------------------------------------
    /// <summary>
    /// Returns the Player object of the PlayerList of this alliance for the specified Side.
    /// If this Alliance does not have a player with the requested side, this function returns null!
    /// </summary>
    //:-----------------------------------------------------------------------------
    public Player GetSide(Player.SideColor aSide)
    {
      return mPlList.GetSide(aSide);
    }

    // Adds player to the list with the given side; or doesn't add if this one already has that side.
    // Returns the newly created object or null if we did not create one.
    public Player AddPlayer(Player.SideColor aSide, string name, string owner, Player.AiType aAi)
    {
      return mPlList.AddPlayer(aSide, name, owner, aAi);
    }

    /// <summary>
    /// Needs PlList's CurIdx to be a valid index, or the call throws.
    /// </summary>
    public Player.SideColor GetCurPlayerSide()
    {
      return mPlList.GetCurPlayerSide();
    }
    public Player GetCurPlayer()
    {
      return mPlList.GetCurPlayer();
    }



    # region User Input Draw() calls
    /// <summary>
    /// Draws the display name as a title and below it one line per player, each line in that
    /// player's side colour.
    /// </summary>
    public void Draw(SpriteBatch aSpriteBatch, SpriteFont aTitleFont, SpriteFont aItemFont, Vector2 aColumnPos)
    {
      int x;
      // Yellow is used only when there are no players. Otherwise the title takes the colour of the
      // first player's side.
      Color cl = Color.Yellow;
      if(mPlList.GetCount() > 0) {
        Player ap = mPlList.GetItem(0);
        cl = Player.SideToColor(ap.Side, true);
      }
      aSpriteBatch.DrawString(aTitleFont, mDisplayName, aColumnPos, cl);
      int xPix = (int)aColumnPos.X;
      // The first player line starts 5 pixels below the measured height of the title font.
      // Positions are cut to whole pixels.
      float yF = aColumnPos.Y + aTitleFont.MeasureString(mDisplayName).Y + 5;
      int yPix = (int)yF;

      for(x = 0; x < mPlList.GetCount(); x++) {
        Player ap = mPlList.GetItem(x);

        string outs = ap.DisplayName;
        Vector2 pos = new Vector2(xPix, yPix);
        aSpriteBatch.DrawString(aItemFont, outs, pos, Player.SideToColor(ap.Side, true));

        // Each line moves down by the measured height of the text just drawn, so lines never
        // overlap.
        yPix += (int)aItemFont.MeasureString(outs).Y;
      }
    }

    #endregion
  }
}
