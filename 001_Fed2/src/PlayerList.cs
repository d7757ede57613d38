using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NLog;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Fed2
{
    /*
     * This class represents a list of Player instances.
     */

    [Serializable]
  public class PlayerList
  {
    /// <summary>
    /// Used as the prefix of this class's log messages.
    /// </summary>
    public static string CLASS_NAME = typeof(PlayerList).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    private List<Player> mTheList;
    /// <summary>
    /// Index into mTheList of the player whose turn it is; -1 means no current player, and the
    /// GetCurPlayer calls then throw.
    /// </summary>
    private int mCurIdx;

    public List<Player> TheList { get { return mTheList; } set { mTheList = value; } }
    public int CurIdx { get { return mCurIdx; } set { mCurIdx = value; } }

    /// <summary>
    /// Starts empty with no current player. XmlSerializer needs this parameterless constructor, and
    /// deserialization then fills the list and CurIdx.
    /// </summary>
    public PlayerList()
    {
        Reset();
    }

    public PlayerList(PlayerList aList)
    {
      Set(aList);
    }

    public void Reset()
    {
      mTheList = new List<Player>();
      mCurIdx = -1;
    }


    /// <summary>
    /// Deep copy: each player is copied through Player's copy constructor, so changes to the copy
    /// never reach from. from must not be null.
    /// </summary>
    public void Set(PlayerList from)
    {
        mTheList = new List<Player>();
        for(int cnt = 0; cnt < from.mTheList.Count; cnt++) mTheList.Add(new Player(from.mTheList[cnt]));

        mCurIdx = from.mCurIdx;
    }

    public void AddItem(Player item)
    {
        mTheList.Add(item);
    }

    public int GetCount()
    {
      return mTheList.Count;
    }
    public Player GetItem(int idx)
    {
      // Only the upper bound is checked, so an index past the end gives null but a negative index
      // throws.
      if(idx >= mTheList.Count) return null;
      return mTheList[idx];
    }

    public bool RemoveAt(int aIdx)
    {
      // Out-of-range indices return false and leave the list unchanged. CurIdx is not changed by a
      // removal.
      if((aIdx < 0) || (aIdx >= mTheList.Count)) return false;
      mTheList.RemoveAt(aIdx);
      return true;
    }

    /// <summary>
    /// Returns the index of the first player with that side, or -1.
    /// </summary>
    public int FindSide(Player.SideColor aSide)
    {
      for(int cnt = 0; cnt < mTheList.Count; cnt++) {
        Player pl = mTheList[cnt];
        if(pl.Side == aSide) return cnt;
      }
      return -1;
    }
    // Returns the array index of the first human player IN THIS LIST, or -1 if there is none.
    public int FindHumanSide()
    {
      for(int cnt = 0; cnt < mTheList.Count; cnt++) {
        Player pl = mTheList[cnt];
        // An Owner of "h" marks a human-controlled player.
        if(pl.Owner == "h") return cnt;
      }
      return -1;
    }






    public override string ToString()
    {
      string outs;

      outs = "PlayerList item: CurIdx=" + mCurIdx + ", count=" + mTheList.Count() + "\r\n";
      for(int cnt = 0; cnt < mTheList.Count(); cnt++) {
        outs = outs + "[" + cnt + "]:" + mTheList[cnt].ToString() + "\r\n";
      }
      outs += "End of PlayerList";
      return outs;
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
    ///   Returns the log string of this list and, depending on aDepth, of the players it contains.
    ///   Returns an empty string if the logger does not log at aLevel.
    /// </summary>
    //:-----------------------------------------------------------------------------
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
      // Returns early so no string is built when aLevel would be dropped anyway.
      if(!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";

      StringBuilder sb = new StringBuilder();
      // MINIMUM gives one line with only the counts and no players.
      if(aDepth == IdLibrary.LogDocDepth.MINIMUM) {
        sb.Append(aIndent + aHeader + " PlayerList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
        return sb.ToString();
      }

      // Starts with a line break so the list begins on its own line after the logger's prefix.
      sb.AppendLine();
      sb.AppendLine(aIndent + aHeader + " PlayerList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
      for(int cnt = 0; cnt < mTheList.Count; cnt++) {
        string ex;
        // Each player is logged one step lower than the list: MAX stays MAX, FULL gives MODERATE,
        // MODERATE gives MINIMUM. Any other depth writes "unknown" for each player.
        switch(aDepth) {
          case IdLibrary.LogDocDepth.MAX:
          ex = mTheList[cnt].LogitDetailToString(aLevel, aIndent + "    ", "[" + cnt + "]:", aDepth);
          break;
          case IdLibrary.LogDocDepth.FULL:
          ex = mTheList[cnt].LogitDetailToString(aLevel, aIndent + "    ", "[" + cnt + "]:", IdLibrary.LogDocDepth.MODERATE);
          break;
          case IdLibrary.LogDocDepth.MODERATE:
          ex = mTheList[cnt].LogitDetailToString(aLevel, aIndent + "    ", "[" + cnt + "]:", IdLibrary.LogDocDepth.MINIMUM);
          break;
          default: ex="unknown"; break;
        }
        sb.AppendLine(ex);
      }
      sb.Append(aIndent + "    End of PlayerList");

      return sb.ToString();
  }





    public string ToXML()
    {
      try {
        MemoryStream ms = new MemoryStream();
        var ser = new XmlSerializer(typeof (PlayerList));

        // The XML goes through a UTF-8 writer with no byte-order mark into ms, and its bytes are
        // decoded back into a string.
        XmlTextWriter writer = new XmlTextWriter(ms, new UTF8Encoding(false));
        writer.Formatting = Formatting.Indented;
        writer.Indentation = 2;
        ser.Serialize(writer, this);

        return UTF8ByteArrayToString(ms.ToArray());

      }catch(Exception ex) {
        logger.Error("PlayerList.ToXML: Exception '" + ex + "'");
        throw new Exception("PlayerList_ToXML", ex);
      }
    }

    private static string UTF8ByteArrayToString(byte[] characters)
    {
      return new UTF8Encoding().GetString(characters);
    }

    /// <summary>
    /// Returns a new list and leaves this one unchanged. A null or empty string gives null rather
    /// than an exception.
    /// </summary>
    public PlayerList FromXML(string xml)
    {
      PlayerList obj = null;

      if(xml == null || xml.Length <= 0) return null;

      try {
        var deserializer = new XmlSerializer(typeof (PlayerList));
        XmlReaderSettings settings = new XmlReaderSettings();
        // A document with a DTD is rejected with an exception, and no external resources are
        // resolved.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        obj = (PlayerList) deserializer.Deserialize(XmlReader.Create(new StringReader(xml), settings));
      }catch(Exception ex) {
        logger.Error("PlayerList.FromXML: Got exception '" + ex + "'");
        throw new Exception("PlayerList_FromXML", ex);
      }

      return obj;
    }

    // Returns object for side aSide or null if not found
    public Player GetSide(Player.SideColor aSide)
    {
      for(int cnt = 0; cnt < mTheList.Count; cnt++) {
        Player pl = mTheList[cnt];
        if(pl.Side == aSide) return pl;
      }

      return null;
    }

    // Adds player to the list with the given side; or doesn't add if this one already has that side.
    // Returns the newly created object or null if we did not create one.
    public Player AddPlayer(Player.SideColor aSide, string name, string owner, Player.AiType aAi)
    {
      // First check if we already have this side
      for(int cnt = 0; cnt < mTheList.Count; cnt++) {
        Player pl = mTheList[cnt];
        if(pl.Side == aSide) {
          logger.Info(CLASS_NAME + ".AddPlayer: side " + aSide + " is already taken!");
          return null;
        }
      }

      Player ap = new Player(aSide, name, owner, aAi);
      mTheList.Add(ap);
      return ap;
    }

    /// <summary>
    /// Needs CurIdx to be a valid index. With -1, as after Reset, the indexer throws.
    /// </summary>
    public Player.SideColor GetCurPlayerSide()
    {
      return mTheList[mCurIdx].Side;
    }
    public Player GetCurPlayer()
    {
      return mTheList[mCurIdx];
    }
  }
}
