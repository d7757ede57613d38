using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MidaRo.BribeVan;
using MidaRo.ScLib;
using System.Diagnostics;
using System.Xml.Linq;


namespace Fed2
{
  /// <summary>
  /// Main strategy screen. The turn is a state machine held in
  /// Utility.mWorkingValues.TurnPhaseValue: PerformUpdates advances it once per update and
  /// HandleEndTurnButton advances it on clicks.
  /// </summary>
  public class MainScreen : BaseScreen
  {
    public static string CLASS_NAME = typeof(MainScreen).Name;
    private SpriteFont mTitleFont;              //title at start of screen
    private String mHelpLine1;                //for help line 1
    private Vector2 mHelpLine1Loc;            //where help line 1 is shown
    private SpriteFont mHelpLine1Font;        //font used to show help line 1
    private String mHelpLine2;                //for help line 2
    private Vector2 mHelpLine2Loc;            //where help line 2 is shown
    private SpriteFont mHelpLine2Font;        //font used to show help line 2
    private String mHelpLine3;                //for help line 3
    private Vector2 mHelpLine3Loc;            //where help line 3 is shown
    private SpriteFont mHelpLine3Font;        //font used to show help line 3

    private Title mResultTitle;               //battle complete screen
    private Title mResultTitle2;              //battle complete screen

    private String mStatusLine;               //regular status line
    private String mPriorityLine;             //priority line
    private String mDisplayStatus;            //line to display: mStatusLine or mPriorityLine
    private Vector2 mStatusLoc;               //screen location for mDisplayStatus
    private SpriteFont mStatusFont;           //font for writing mStatusLine
    private Color mStatusColor;               //color for writing mDisplayStatus

    private AnimList mAnimList;               //animation objects
    private Player mCurPlayer;                //current player

    private MyButton mEndTurnButton;          //press to end turn
    private MyButton mRepairButton;           //press to repair ships at planet
    private MyButton mRetreatButton;          //press to retreat ships at planet

    /// <summary>
    /// mBattleIdx is both the search start and the result: CheckBattle scans from it upward, and
    /// HandleEndTurnButton adds one after a battle ends so the next search starts at the following
    /// planet.
    /// </summary>
    private int mBattleIdx;                   //index of planet with active battle, -1 if no battle
    private int mLargestBattleIdx;            //index of planet with largest battle
    private RoundList mRounds;                //info for each ship, for each round
    private int mFedStartCount;               //number of Fed ships at start of round
    private int mKlgStartCount;               //number of Klg ships at start of round



    //constructor/////////////////////////////////
    public MainScreen()
    {
      mStatusFont = Utility.GetConsolasBoldFont(1);
      SpriteFont consoleFont2 = Utility.GetConsolasBoldFont(2);
      mTitleFont = Utility.GetArialBoldFont(5);
      SpriteFont helpFont = Utility.GetArialBoldFont(4);

      mResultTitle = null;          //no result title set for screen yet
      mResultTitle2 = null;         //no result title set for screen yet
      mAnimList = new AnimList();   //holds info for ship animations

      //line 1
      mHelpLine1 = "";
      mHelpLine1Font = helpFont;               //use this font
      // "Statuy" has both a capital and a descender, so its measured height covers a full text
      // line; the three help lines are stacked one such height apart, 25 pixels above the bottom
      // of the client area.
      Vector2 helpSize = mHelpLine1Font.MeasureString("Statuy");        //get the height of a line.
      mHelpLine1Loc = new Vector2(ScreenDimensions.mClientArea.X + 20,  //leave a gap from left side of window
                    (ScreenDimensions.mClientArea.Y + ScreenDimensions.mClientArea.Height - (3f * helpSize.Y) - 25));

      //line 2
      mHelpLine2 = "";
      mHelpLine2Font = helpFont;               //use this font
      mHelpLine2Loc = new Vector2(ScreenDimensions.mClientArea.X + 20,  //leave a gap from left side of window
                    (ScreenDimensions.mClientArea.Y + ScreenDimensions.mClientArea.Height - (2f * helpSize.Y) - 25));

      //line 3
      mHelpLine3 = "";
      mHelpLine3Font = helpFont;               //use this font
      mHelpLine3Loc = new Vector2(ScreenDimensions.mClientArea.X + 20,  //leave a gap from left side of window
                    (ScreenDimensions.mClientArea.Y + ScreenDimensions.mClientArea.Height - (1f * helpSize.Y) - 25));

      Title staticTitle = new Title(mTitleFont, ScreenDimensions.mClientWidth,50, "Title", Color.SkyBlue);
      this.LoadUnder(staticTitle, Utility.mTextureList.GetTexture2D("background"));

      mStatusLine = "";
      mPriorityLine = "";
      mDisplayStatus = "";
      mStatusColor = Color.Black;
      // Draw calls mRounds.Draw during START_IMPULSE, so mRounds must never be null, even before
      // any battle has been set up.
      mRounds = new RoundList();            //so Draw can work in case we end up there

      //values for mStatusLine
      mStatusLoc = new Vector2(Utility.mViewArea.X, 50);

      //end turn button
      mEndTurnButton = new MyButton("endturnbutton", new Vector2(20,20), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, consoleFont2, Color.Black, Color.Green, "End Turn");
      // Bottom-right corner, 20 pixels in from each edge. The same formula is repeated everywhere
      // the button comes back from being hidden.
      mEndTurnButton.MoveTo(ScreenDimensions.mClientWidth - mEndTurnButton.ScreenAreaValue.Width - 20, ScreenDimensions.mClientHeight - mEndTurnButton.ScreenAreaValue.Height - 20);

      //repair button
      mRepairButton = new MyButton("repairbutton", new Vector2(20,20), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, consoleFont2, Color.Black, Color.Green, "Repair");

      //retreat button
      mRetreatButton = new MyButton("retreatbutton", new Vector2(20, 20), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, consoleFont2, Color.Black, Color.Green, "Retreat");


    }//end constructor


    //called when need to reevaluate mSurfaces
    private void PlacePieces()
    {
      PlacePlanets();
      // CurIdxValue is -1 when no planet is current; ships are only placed for a valid current
      // planet.
      if (Utility.mPlanets.CurIdxValue >= 0)
      {
        PlanetItem pi = Utility.mPlanets[Utility.mPlanets.CurIdxValue];
        PlaceShips(pi);
      }
      PlaceButtons();
    }//end PlacePieces

    //buttons are end turn, repair and retreat
    private void PlaceButtons()
    {
      // Off-screen buttons are parked at (-500,-500) instead of being removed from mSurfaces, so
      // they stay in the list but are out of reach of the mouse.
      Int32 humanCount;                        //number of player ships at planet
      Int32 enemyCount;                        //number of enemy ships at planet
      Int32 allianceNum;                       //alliance owning the planet

      //what planet are we at?
      PlanetItem pl = Utility.mPlanets.GetCurrentItem();

      // Only one of repair or retreat is ever on screen, and both use the same slot to the left of
      // the end-turn button.
      if (Utility.mWorkingValues.IsBattlePhase() == true)
      {
        humanCount = Utility.mUnits.CountHumanShips(pl.IdValue, false, UnitItem.Mobility.BOTH);
        enemyCount = Utility.mUnits.CountShips(Alliance.KLG_ID, pl.IdValue, false, UnitItem.Mobility.BOTH);   //enemy alliance
        // Retreat is offered only while both sides have ships here, no ship animation is running,
        // and the battle has not already been decided.
        if (humanCount > 0 && enemyCount > 0 && mAnimList.GetCount() < 1 &&
            Utility.mWorkingValues.TurnPhaseValue != WorkingValues.TurnPhase.END_BATTLE)
        {
          mRetreatButton.MoveTo(ScreenDimensions.mClientWidth - mRepairButton.ScreenAreaValue.Width - (2 * mEndTurnButton.ScreenAreaValue.Width) - 20,
             ScreenDimensions.mClientHeight - mEndTurnButton.ScreenAreaValue.Height - 20);
        }//end if should show retreat button
        else
        {
          mRetreatButton.MoveTo(-500, -500);
        }
        mRepairButton.MoveTo(-500, -500);
      }//end if battle mode
      else
      {
        mRetreatButton.MoveTo(-500, -500);
        humanCount = Utility.mUnits.CountHumanShips(pl.IdValue, false, UnitItem.Mobility.MOBILE);
        allianceNum = Utility.mAllList.GetAllianceNumFromSide(pl.OwnerValue);
        // Repair is offered only outside battle, at a planet whose owner is in alliance 1, with at
        // least one mobile human ship present.
        if (humanCount > 0 && allianceNum == Alliance.FED_ID)
        {
          mRepairButton.MoveTo(ScreenDimensions.mClientWidth - mRepairButton.ScreenAreaValue.Width - (2 * mEndTurnButton.ScreenAreaValue.Width) - 20,
             ScreenDimensions.mClientHeight - mEndTurnButton.ScreenAreaValue.Height - 20);
        }//end if cur planet has human ship
        else
        {
          mRepairButton.MoveTo(-500, -500);
        }
      }//end else not battle mode

      //log possible change
      Int32 oldX = mEndTurnButton.ScreenAreaValue.X;
      Int32 oldY = mEndTurnButton.ScreenAreaValue.Y;


      // While any animation is running the end-turn button is hidden, so the phase cannot advance
      // in the middle of a move or a retreat.
      if (mAnimList.GetCount() > 0)
      {
        mEndTurnButton.MoveTo(-500, -500);
      }//end if need to hide end-turn button
      else
      {
        mEndTurnButton.MoveTo(ScreenDimensions.mClientWidth - mEndTurnButton.ScreenAreaValue.Width - 20, ScreenDimensions.mClientHeight - mEndTurnButton.ScreenAreaValue.Height - 20);
      }//end else no animation in progress

      // Logs only when the position actually changed, because this runs every update during orders
      // and battle.
      if (oldX != mEndTurnButton.ScreenAreaValue.X || oldY != mEndTurnButton.ScreenAreaValue.Y)
      {
        logger.Info("end button moved to " + mEndTurnButton.ScreenAreaValue.X + "," + mEndTurnButton.ScreenAreaValue.Y);
      }

    }//end PlaceButtons


    //determines where planets need to go based upon Utility.mPlanets.CurIdxValue value
    //sets .ScreenAreaValue property and .NameValue property
    private void PlacePlanets()
    {
      for (Int32 i = 0; i < Utility.mPlanets.GetCount(); i++)
      {
        PlanetItem pi = Utility.mPlanets[i];
        pi.NameValue = "pl" + pi.HumanNameValue;
        // Each planet's screen rectangle depends on the planet count, the current index and the
        // planet's own index, so changing the current planet moves every planet.
        pi.ScreenAreaValue = pi.PlanetAreaByIndex(Utility.mPlanets.GetCount(), Utility.mPlanets.CurIdxValue, i);
      }//end for each planet
    }//end PlacePlanets

    //determines where ships need to be displayed at the given planet
    public static void PlaceShips(PlanetItem aPi)
    {
      Int32 i;                //counter
      Int32 fedSlot = 0;      //count of federation ships at current planet
      Int32 klgSlot = 0;      //count of klingon ships at current planet
      UnitItem ui;
      Int32 pid = -1;

      //check for valid currentPlanet
      if (Utility.mPlanets.CurIdxValue < 0)
      {
        return;
      }

      pid = aPi.IdValue;

      //assign rectangles
      for (i = 0; i < Utility.mUnits.GetCount(); i++)
      {
        ui = Utility.mUnits[i];
        // Only spotted ships at this planet get a slot. fedSlot and klgSlot give each alliance its
        // own 0,1,2... slot sequence; for example, two Federation ships and one Klingon ship take
        // Fed slots 0 and 1 and Klingon slot 0.
        if (ui.ToIdValue == pid && ui.TfSpotValue == true)
        {
          ui.NameValue = "sh" + ui.HumanNameValue;
          if (ui.GetOwningAllianceNum() == Alliance.FED_ID)
          {
            ui.ScreenAreaValue = ui.FedShipAreaByIndex(fedSlot);
            fedSlot++;
          }//end if federation ship
          else
          {
            ui.ScreenAreaValue = ui.KlgShipAreaByIndex(klgSlot);
            klgSlot++;
          }//end else klingon ship
        }//end if in planet, spotted ship, visible

      }//end looking at all ships
    }//end PlaceShips

    //reset values for this screen
    public override void EnterScreen()
    {
      // The enum name is the fallback title text for phases that are neither orders nor battle.
      String phaseString = Utility.mWorkingValues.TurnPhaseValue.ToString();

      logger.Info("EnterScreen: start");
      PlanetItem pi = Utility.mPlanets.GetCurrentItem();

      Utility.mPlanets.SetAlliancePower();

      //show phase screen
      if (Utility.mWorkingValues.IsOrdersPhase())
      {
        phaseString = "Deployment";
      }
      else if (Utility.mWorkingValues.IsBattlePhase())
      {
          phaseString = "Battle";
      }

      mTitle = new Title(mTitleFont, ScreenDimensions.mClientWidth/2, 40, 
        "Turn " + Utility.mWorkingValues.CurrentTurn + "     " + phaseString + " at " + pi.HumanNameValue, 
        Color.SkyBlue);

      //get rid of existing mSurfaces
      mSurfaces.Clear();

      //place planets, ships and buttons
      PlacePieces();

      //add surfaces
      mSurfaces.Add(mEndTurnButton);
      mSurfaces.Add(mRepairButton);
      mSurfaces.Add(mRetreatButton);

      //clear old mouse value
      Utility.mCurrentArea = null;
      Utility.mCurrentX = -1;
      Utility.mCurrentY = -1;

      //only use active commands
      List<String> activeL = new List<string>();
      activeL.Add("messages");
      activeL.Add("newscen");
      activeL.Add("load");
      activeL.Add("exit");
      Utility.OnlyActiveCommands(activeL, Utility.mAllowDebugView);

    }//end EnterScreen

    //auto updates status line
    public void TurnPhaseStatus()
    {
      // The status text is the same for every player.
      //update status line that shows whose turn it is
      SetDisplayStatus("Enter orders and click End Turn", "clear"); 

    }//end TurnPhaseStatus

    //set values for mDisplayStatus (line at top) and mStatusColor
    //set up to 2 different lines - use ""/null to leave a value the same as previous or
    //use "clear" to reset them all
    public void SetDisplayStatus(String aNormal, String aPriority)
    {
      //save for later, if any
      if (aNormal != null)
      {
        if (aNormal == "clear")
        {
          mStatusLine = "";
        }//end if
        else if (aNormal.Length > 0)
        {
          mStatusLine = aNormal;
        }//end else
      }//end if

      if (aPriority != null)
      {
        if (aPriority == "clear")
        {
          mPriorityLine = "";
        }//end if
        else if (aPriority.Length > 0)
        {
          mPriorityLine = aPriority;
        }//end else
      }//end if

      //see what to show
      if (mPriorityLine != null && mPriorityLine.Length > 0)
      {
        mDisplayStatus = mPriorityLine;
        mStatusColor = Color.Red;
      }//end if
      else if (mStatusLine != null && mStatusLine.Length > 0)
      {
        mDisplayStatus = mStatusLine;
        mStatusColor = Color.White;
      }//end else
      else
      {
        // mStatusColor keeps its previous value here, which does not matter because the string
        // drawn is empty.
        mDisplayStatus = "";
      }//end else

      //always in middle of screen
      mStatusLoc.X = ScreenDimensions.mClientWidth/2;
    }//end SetDisplayStatus

    public void SetHelpLine1(String aValue)
    {
      mHelpLine1 = aValue;
    }

    public void SetHelpLine2(String aValue)
    {
      mHelpLine2 = aValue;
    }

    //checks for battle and sets mBattleIdx
    //if no battle found - sets mBattleIdx to -1
    //sets up first round of battle if a battle was found
    //changes mTurnPhase if no battle
    private void CheckBattle(GameTime gameTime)
    {
      PlanetItem pl;
      Int32 i;                              //planet index
      Int32 friendlyCount = 0;              //number of current player ships at planet
      Int32 enemyCount = 0;                 //number of opposing ships at planet
      Int32 fedCount = 0;                   //count of federation ships at planet
      Int32 klgCount = 0;                   //count of klingon ships at planet

      //we can have multiple battles at a time, so we have to determine which one we are looking at (mBattleIdx)
      //initial battle is at mBattleIdx

      logger.Info("CheckBattle:1: mBattleIdx =" + mBattleIdx);

      //start with current planet, save in case more than one
      for (i = mBattleIdx; i < Utility.mPlanets.GetCount(); i++)
      {
        pl = Utility.mPlanets.GetItem(i);

        GetShipCounts(pl, out friendlyCount, out enemyCount, out fedCount, out klgCount);

        //we only want a battle there if at least one of us controls it
        if ((pl.OwnerValue == mCurPlayer.Side && enemyCount >= 1) || //we control and they are there or
            (pl.OwnerValue != mCurPlayer.Side && friendlyCount >= 1))      //they control and we are there
        {
          break;
        }//end if there is a battle

      }//end looking at all planets

      //save index
      mBattleIdx = i;

      //any battle?
      if (i >= Utility.mPlanets.GetCount())
      {
        //no battle was found, advance to next screen
        logger.Info(CLASS_NAME + ".CheckBattle: finished all planets");
        // Leaves mBattleIdx equal to the planet count; BATTLE_PHASE_S resets it to 0 on the next
        // turn.
        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.FINISH;
      }//end if over
      else
      {
        //position at correct planet for battle
        Utility.mPlanets.CurIdxValue = mBattleIdx;
        Utility.mWorkingValues.CurrentRound = 1;

        //initialize battle
        mRounds = new RoundList();
        mFedStartCount = fedCount;
        mKlgStartCount = klgCount;
        StartBattleSound(fedCount, klgCount);
        // The round list is sized from the friendly count, so it must be rebuilt whenever ship
        // counts can change.
        mRounds.StartRound(friendlyCount);
        mEndTurnButton.SetText("Start Battle");
        mEndTurnButton.MoveTo(ScreenDimensions.mClientWidth - mEndTurnButton.ScreenAreaValue.Width - 20, ScreenDimensions.mClientHeight - mEndTurnButton.ScreenAreaValue.Height - 20);

        //move to next phase of turn
        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START_ROUND;
        // Rebuilds surfaces and the title so the retreat button and the battle phase text reflect
        // the battle planet just selected.
        EnterScreen();         //so battle buttons can work
      }//end else found battle

    }//end CheckBattle

    private void GetShipCounts(PlanetItem pl, out Int32 friendlyCount, out Int32 enemyCount, out Int32 fedCount, out Int32 klgCount)
    {
      Int32 halCount = Utility.mUnits.CountShips(Player.SideColor.YELLOW, pl.IdValue, false, UnitItem.Mobility.BOTH);
      // Yellow ships are added into fedCount, which counts them on both branches below.
      fedCount = Utility.mUnits.CountShips(Player.SideColor.WHITE, pl.IdValue, false, UnitItem.Mobility.BOTH) + halCount;
      klgCount = Utility.mUnits.CountShips(Player.SideColor.RED, pl.IdValue, false, UnitItem.Mobility.BOTH);

      if (mCurPlayer.Side == Player.SideColor.WHITE)
      {
        friendlyCount = fedCount;
        enemyCount = klgCount;
      }//end if player
      else
      {
        friendlyCount = klgCount;
        enemyCount = fedCount;
      }//end else computer
    }//end GetShipCounts

    //checks for endof battle, else sets up for round of battle
    private void CheckRound()
    {
      //move to next round
      Utility.mWorkingValues.CurrentRound += 1;

      mRounds = new RoundList();
      Int32 friendlyCount;
      Int32 enemyCount;
      Int32 fedCount;
      Int32 klgCount;
      PlanetItem pl = Utility.mPlanets.GetCurrentItem();
      GetShipCounts(pl, out friendlyCount, out enemyCount, out fedCount, out klgCount);
      mRounds.StartRound(friendlyCount);
      mEndTurnButton.SetText("Start Round");
      mEndTurnButton.MoveTo(ScreenDimensions.mClientWidth - mEndTurnButton.ScreenAreaValue.Width - 20, ScreenDimensions.mClientHeight - mEndTurnButton.ScreenAreaValue.Height - 20);
      // From here CheckImpulse drives the round on each update until every impulse has run.
      Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START_IMPULSE;

    }//end CheckRound

    //moves to impulse loop
    private void CheckImpulse()
    {
      //not too quickly
      if ((DateTime.Now - mRounds.LastImpulseStartValue).TotalMilliseconds < 100)
      {
        return;
      }
      mRounds.LastImpulseStartValue = DateTime.Now;

      //see if screen needs to be updated
      if (mRounds.CurImpulseValue > mRounds.MaxImpulseValue)
      {
        logger.Info("CheckImpulse: finished all impulses for round " + Utility.mWorkingValues.CurrentRound);
        //clear destroyed ships
        while (this.mRounds.RemoveDeadShip())
        {
          //continue removing
        }//end look for dead ships

        //in case ships were removed, reevaluate status
        mRounds = new RoundList();
        Int32 friendlyCount;
        Int32 enemyCount;
        Int32 fedCount;
        Int32 klgCount;
        PlanetItem pl = Utility.mPlanets.GetCurrentItem();
        GetShipCounts(pl, out friendlyCount, out enemyCount, out fedCount, out klgCount);
        mRounds.StartRound(friendlyCount);

        RoundList.BattleResult endOfBattle = mRounds.EndOfBattleReached();
        // A retreat request is passed to RetreatSide, whose result replaces endOfBattle. Its
        // return value is then checked again, so it can still be STILL_GOING.
        if (endOfBattle == RoundList.BattleResult.KLG_RETREAT)      //KLINGON retreats
        {
          // The 2 is the alliance number (Klingon), not a side colour.
          endOfBattle = mRounds.RetreatSide(Alliance.KLG_ID, mAnimList);           //klingon alliance
        }//end if need to retreat

        if (endOfBattle == RoundList.BattleResult.FED_RETREAT)      //FEDERATION retreats
        {
          endOfBattle = mRounds.RetreatSide(Alliance.FED_ID, mAnimList);           //federation alliance
        }//end if need to retreat

        if (endOfBattle != RoundList.BattleResult.STILL_GOING)      //battle over, ref 676k
        {
          // PlaceButtons runs before EndBattle changes the phase; retreat animations may have been
          // added to mAnimList, which keeps the retreat and end-turn buttons hidden.
          this.PlaceButtons();        //because retreats may need to be removed
          EndBattle(endOfBattle);
        }//end if battle over
        else
        {
          Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START_ROUND;
        }//end else
      }//end if already did last impulse
      else
      {
        //continue
        mRounds.CurImpulseValue += 1;
        //look at each round item in loaded round list
        foreach (RoundItem ri in mRounds)
        {
          //explode if needed
          if (ri.NeedExplode(mRounds.CurImpulseValue) == true)
          {
            ri.RoundExplode(mRounds, mRounds.CurImpulseValue);
          }//end if explosion

          //fire if needed
          if (ri.NeedFire(mRounds.CurImpulseValue))
          {
            //select target and start
            ri.RoundFire(mRounds, mRounds.CurImpulseValue);
          }//end if need to fire
          else
          {
            // Clearing the target makes a ship that is not firing draw no fire line left over from
            // the previous impulse.
            ri.TargetValue = null;
          }//end else
        }//end doing each round item

        //start any fire
        mRounds.StartImpulse();

      }//end else do next impulse

    }//end CheckImpulse

    //turn off battle stuff and set turn phase back to battle
    private void EndBattle(RoundList.BattleResult bResult)
    {
      String line1 = "";
      String line2 = "";
      Color titleColor = Color.White;

      PlanetItem dPl = Utility.mPlanets.GetCurrentItem();

      // Both fed and klg are filled from GetPower(KLG_ID), the alliance-2 power; only the message
      // text differs.
      Int32 fed = 0;              //klingon power shown when klingons retreat
      Int32 klg = 0;              //klingon power shown when federation retreats

      switch (bResult)
      {
        case RoundList.BattleResult.FED_VIC:
          // Triumph plays only when Klingons were present at the start of the battle; otherwise
          // the smaller victory sound plays.
          if (mKlgStartCount > 0)
          {
            Utility.mTriumph.Play();
          }//end if Klingons came
          else
          {
            Utility.mFedTacVicSound.Play();
          }//end else no Klingons came
          line1 = "Federation Victory";
          titleColor = Color.White;
          logger.Info("EndBattle: fed vic " + line1);
          // A planet flash is created only when control changes hands.
          if (dPl.GetOwningAllianceNum() != Alliance.FED_ID)
          {
            //change planet to white flame
            mAnimList.CreatePlanetFlash(dPl, Player.SideColor.WHITE);
          }//end if change control
          break;

        case RoundList.BattleResult.KLG_RETREAT:
          Utility.mFedTacVicSound.Play();         //we won, they retreat
          fed = mRounds.GetPower(Alliance.KLG_ID);
          line1 = "Klingons retreat (" + UnitList.ShipToAlliancePower(fed) + ")";
          line2 = "Federation Victory";
          logger.Info("EndBattle: ret " + line1 + "," + line2);
          titleColor = Color.White;
          if (dPl.GetOwningAllianceNum() != Alliance.FED_ID)
          {
            //change planet to white flame
            mAnimList.CreatePlanetFlash(dPl, Player.SideColor.WHITE);
          }//end if change control
          break;

        case RoundList.BattleResult.FED_RETREAT:
          Utility.mSadSound.Play();               //we retreat, they won
          klg = mRounds.GetPower(Alliance.KLG_ID);
          line1 = "Federation retreats (" + UnitList.ShipToAlliancePower(klg) + ")";
          line2 = "Klingon Victory";
          logger.Info("EndBattle: ret " + line1 + "," + line2);
          titleColor = Color.Red;
          if (dPl.GetOwningAllianceNum() != Alliance.KLG_ID)
          {
            //change planet to red flame
            mAnimList.CreatePlanetFlash(dPl, Player.SideColor.RED);
          }//end if change control
          break;

        case RoundList.BattleResult.KLG_VIC:            //Klingons won
          Utility.mSadSound.Play();
          line1 = "Klingon Victory";
          titleColor = Color.Red;
          if (dPl.GetOwningAllianceNum() != Alliance.KLG_ID)
          {
            //change planet to red flame
            mAnimList.CreatePlanetFlash(dPl, Player.SideColor.RED);
          }//end if change control
          break;

        case RoundList.BattleResult.NO_VICTOR:
          line1 = "No Victor";
          titleColor = Color.LightGray;
          break;

        default:
          line1 = "Battle Inconclusive";
          titleColor = Color.LightGray;
          break;


      }//end switch

      if (line2.Length > 0)
      {
        //fit both lines on screen at once
        mResultTitle = new Title(Utility.GetArialBoldFont(6), ScreenDimensions.mClientWidth,
          (Int32)((double)ScreenDimensions.mClientHeight / 2.2), line1, titleColor);
        mResultTitle2 = new Title(Utility.GetArialBoldFont(6), ScreenDimensions.mClientWidth,
          (Int32)((double)ScreenDimensions.mClientHeight / 1.8), line2, titleColor);
      }//end if need second line
      else
      {
        //only one line - center
        mResultTitle = new Title(Utility.GetArialBoldFont(6), ScreenDimensions.mClientWidth,
          ScreenDimensions.mClientHeight / 2, line1, titleColor);
        mResultTitle2 = null;
      }//end else

      mEndTurnButton.SetText("End Battle");
      mEndTurnButton.MoveTo(ScreenDimensions.mClientWidth - mEndTurnButton.ScreenAreaValue.Width - 20, ScreenDimensions.mClientHeight - mEndTurnButton.ScreenAreaValue.Height - 20);
      // END_BATTLE keeps the result titles on screen until End Battle is clicked, which moves on
      // to the next planet.
      Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.END_BATTLE;
    }//end EndBattle

    //performs determined change based upon turn phase
    public void PerformUpdates(GameTime gameTime)
    {
      logger.Trace(CLASS_NAME + ".PerformUpdates: start, TurnPhaseValue=" + Utility.mWorkingValues.TurnPhaseValue);

      //check for updates (planet movements etc) for this screen
      switch (Utility.mWorkingValues.TurnPhaseValue)
      {
        // Start of the battle phase. Largest-battle detection happens once here, before any battle
        // changes fleet sizes, and the search is reset to the first planet.
        case WorkingValues.TurnPhase.BATTLE_PHASE_S:
          {
              logger.Info(CLASS_NAME + ".PerformUpdates: Doing BATTLE_S");
 
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START_BATTLE;

            //determine who's turn it is
            mCurPlayer.MessageL.Clear();
            TurnPhaseStatus();
            SetHelpLine1("");
            SetHelpLine2("");

            //setup look for battle
            DetermineLargestBattle();
            mBattleIdx = 0;

            break;
          }//end BATTLE_S

        case WorkingValues.TurnPhase.START_BATTLE:
          {
              // Spotting every unit first makes all ships at a battle visible, and countable, for
              // the fight.
              Utility.mUnits.SpotAll();
            CheckBattle(gameTime);
            break;
          }//end START_BATTLE

        case WorkingValues.TurnPhase.START_ROUND:
        case WorkingValues.TurnPhase.END_BATTLE:
          {
            PlanetItem curPlanet;
            // Indexes by CurIdxValue directly, so a -1 index here would throw.
            curPlanet = Utility.mPlanets[Utility.mPlanets.CurIdxValue];
            Utility.mUnits.AdjustOpaquenessAtPlanet(curPlanet);
            curPlanet.AdjustOpaqueness();
            mAnimList.DoEvents();
            this.PlaceButtons();
            break;
          }//end START_ROUND, END_BATTLE

        case WorkingValues.TurnPhase.START_IMPULSE:
          {
            CheckImpulse();
            break;
          }//end START_IMPULSE

        case WorkingValues.TurnPhase.FINISH:
          {
            DoFinishTurn();
            break;
          }//end FINISH

        // Computer order phases do no work here; they only step from Klingon to Halkan to the
        // start of orders. Enemy moves are made in DoStartTurn.
        case WorkingValues.TurnPhase.KLG_ORDERS:
        case WorkingValues.TurnPhase.HAL_ORDERS:
          {
            if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.KLG_ORDERS)     //command Klingon
            {
              Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.HAL_ORDERS;
            }//end if Klingon

            else if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.HAL_ORDERS)     //command Halkan
            {
              Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS_S;
            }//end if Halkan
            break;
          }//end KLG_ORDERS, HAL_ORDERS

        case WorkingValues.TurnPhase.ORDERS_S:
          {
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS;

            mCurPlayer = Utility.mAllList.GetCurPlayer();
            Utility.mBridgeSound.Play();
            TurnPhaseStatus();
            SetHelpLine1("");
            SetHelpLine2("");

            // Only a player whose Owner is "h" enters orders; anyone else skips straight to the
            // battle phase.
            if (mCurPlayer.Owner != "h")
            {
              Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.BATTLE_PHASE_S;
            }//end if not human

            break;
          }//end ORDERS_S

        case WorkingValues.TurnPhase.ORDERS:
          {
            PlanetItem curPlanet;

            curPlanet = Utility.mPlanets[Utility.mPlanets.CurIdxValue];
            Utility.mUnits.AdjustOpaquenessAtPlanet(curPlanet);
            mAnimList.DoEvents();
            this.PlaceButtons();
            break;
          }//end ORDERS

        case WorkingValues.TurnPhase.START:           //ref 699u o
          {
            DoStartTurn();
            break;
          }//end of START

        case WorkingValues.TurnPhase.IDLE:
          {
            //nothing to do here
            break;
          }//end IDLE

        default:
          {
            // The message names EnterScreen although it is written by PerformUpdates.
            logger.Error(CLASS_NAME + ".EnterScreen: Unknown case '" + Utility.mWorkingValues.TurnPhaseValue + "'");
            break;
          }//end default


      }//end switch

    }//end PerformUpdates

    //sets up values for mAnimItem to play upon battle entry
    private void StartBattleSound(Int32 fedCount, Int32 klgCount)
    {
      //do something different if this is the biggest of the battles
      if (mBattleIdx == mLargestBattleIdx)
      {
        //cinematic sounding
        Utility.mKlgApproach.Play();
      }//end if biggest
      else
      {
        //regular battle
        if (fedCount > 0 && klgCount > 0)
        {
          Utility.mShortAlert.Play();
        }//end if battle
      }//end else regular
    }//end StartBattleSound

    //updates mLargestBattleIdx
    private void DetermineLargestBattle()
    {
      List<Tuple<Int32, Int32>> powerList = new List<Tuple<Int32, Int32>>();          //first is power, second is index of planet

      for (Int32 i = 0; i < Utility.mPlanets.GetCount(); i++)
      {
        Int32 klgPower = Utility.mUnits.GetPower(Utility.mPlanets.GetItem(i), Alliance.KLG_ID, false);
        Int32 fedPower = Utility.mUnits.GetPower(Utility.mPlanets.GetItem(i), Alliance.FED_ID, false); ;

        Int32 power = klgPower + fedPower;

        //see if this was a true battle (both sides similar)
        if (klgPower < (fedPower * 2) && fedPower < (klgPower * 2))
        {
          power *= 10;
        }//end if a battle was detected

        Tuple<Int32, Int32> t1 = new Tuple<Int32, Int32>(power, i);          //first is power, second is index of planet
        powerList.Add(t1);
      }//end looking at each planet

      //find the most powerful battle
      powerList.Sort(MainScreen.ComparePSortDown);
      // Assumes at least one planet; an empty planet list makes powerList[0] throw. On a tie the
      // chosen planet depends on the sort, because List.Sort is not stable.
      mLargestBattleIdx = powerList[0].Item2;

    }//end DetermineLargestBattle

    //helper sort routine
    private static Int32 ComparePSortDown(Tuple<Int32, Int32> x, Tuple<Int32, Int32> y)
    {
      //sorts largest power first
      return y.Item1.CompareTo(x.Item1);
    }

    public void DoStartTurn()
    {
      //get round
      Int32 curTurn = Utility.mWorkingValues.CurrentTurn;

      //get alliance/player for this round
      Alliance curA = Utility.mAllList.GetCurAlliance();
      ScenarioItem scen = Utility.mScenarioList.GetCurScenario();
      mCurPlayer = curA.GetCurPlayer();

      //unselect, unspot all ships and reset planet backs
      Utility.mUnits.ResetSelection();
      Utility.mUnits.ResetSpot();
      // Ships are reset and each new turn starts viewing planet 0.
      Utility.mPlanets.CurIdxValue = 0;        //always look at first planet first
      logger.Info(CLASS_NAME + ".DoStartTurn:1: curTurn=" + curTurn);

      //debug
      Utility.mAllList.Logit(NLog.LogLevel.Debug, "", String.Format("DoStartTurn: allList after count:"), IdLibrary.LogDocDepth.FULL);

      //all ships start unretreated
      Utility.mUnits.Unretreat();

      //check for end game condition
      if (this.VictoryAchieved(scen))       //ref 681j
      {
        logger.Info(CLASS_NAME + ".DoStartTurn: end game condition has occured");

        //assume player wants out right now - no need to do a save
        Game1.LeaveCurrentScreen();
        Utility.mCurrentScreen = Utility.GameScreen.VICTORY;
        Utility.mCurrentArea = null;
        Utility.mCurrentX = -1;
        Utility.mCurrentY = -1;
        Utility.mVictoryScreen.EnterScreen();
      }//end if victory or loss has been achieved
      else
      {
        //throw the stuff that has matured
        DoEvents(curTurn);

        //new military/repairs/recruitment
        DoProduction(mCurPlayer);

        //repair ships, ref 790n
        Utility.mUnits.DoRepairs(mCurPlayer);

        //do enemy ship movements
        //first Klingons
          Player pl = Utility.mAllList.GetPlayerFromSide(Player.SideColor.RED);
        pl.MoveShips();

        //spot any Klingon ships
        Utility.mUnits.KlingonSpot();

        //Halkans second, ref 699 t
        pl = Utility.mAllList.GetPlayerFromSide(Player.SideColor.YELLOW);
        // Halkans move here only when computer controlled ("c"); a missing Halkan player is
        // allowed.
        if (pl != null && pl.Owner == "c")
        {
          pl.MoveShips();                           //halkans
        }//end if computer halkan
          

        //set up for new round
        mEndTurnButton.SetText("End Turn");
        mEndTurnButton.MoveTo(ScreenDimensions.mClientWidth - mEndTurnButton.ScreenAreaValue.Width - 20, ScreenDimensions.mClientHeight - mEndTurnButton.ScreenAreaValue.Height - 20);
        // A human with messages sees the message screen first; IDLE pauses this screen until it
        // returns control at ORDERS_S.
        if (mCurPlayer.MessageL.Count > 0 && mCurPlayer.Owner == "h")
        {
          Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.IDLE;
          Utility.mCurrentScreen = Utility.GameScreen.MESSAGE;
          Utility.mMessageScreen.EnterScreen(mCurPlayer.MessageL, WorkingValues.TurnPhase.ORDERS_S);
        }//end if human with mesages
        else
        {
          Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS_S;
        }//end else no messages

      }//end else did hit end of game condition

    }//end DoStartTurn

    //returns true if victory or loss has been achieved
    //ref 681j
    private Boolean VictoryAchieved(ScenarioItem scen)
    {
      Boolean retValue = false;

      //Number of Federation, Klingon controlled planets
      Int32 humanPlanets = Utility.mPlanets.OwnedByAlliance(Alliance.FED_ID, true);
      Int32 enemyPlanets = Utility.mPlanets.OwnedByAlliance(Alliance.KLG_ID, false);

      //Number of Ship Counts
      Int32 humanCount = Utility.mUnits.CountAllShips(Alliance.FED_ID, UnitItem.Mobility.MOBILE);
      Int32 enemyCount = Utility.mUnits.CountAllShips(Alliance.KLG_ID, UnitItem.Mobility.MOBILE);

      //Game Cycle
      Int32 curCycle = Utility.mWorkingValues.CurrentTurn;          //ref 681h

      //fewest planets the player may hold
      Int32 minPlanets = 3;
      // Scenarios named starting with "final" let the player survive on a single planet instead of
      // three.
      if (scen.ScenParmValue.ScenNameValue.StartsWith("final"))
      {
        minPlanets = 1;
      }

      //Check to see if conquered by Enemy
      if (enemyCount < 1 && enemyPlanets < 1 && curCycle <= (scen.ScenParmValue.BrillTurnValue + 1))
      {
        //player brilliance victory
        Utility.mVictoryScreen.mVictoryType = VictoryScreen.VictoryType.BRILLFEDWIN;
        retValue = true;
      }
      else if (enemyCount < 1 && curCycle <= (scen.ScenParmValue.VicTurnValue + 1))
      {
        //player win
        Utility.mVictoryScreen.mVictoryType = VictoryScreen.VictoryType.FEDWIN;
        retValue = true;
      }
      else if (enemyCount < 1 && enemyPlanets < 1 && curCycle <= (scen.ScenParmValue.StlTurnValue + 1))
      {
        //player stalemate victory
        Utility.mVictoryScreen.mVictoryType = VictoryScreen.VictoryType.STALEMATE;
        retValue = true;
      }
      else if (humanPlanets < minPlanets || humanCount < 2)
      {
        //enemy win
        Utility.mVictoryScreen.mVictoryType = VictoryScreen.VictoryType.KLGWIN;
        retValue = true;
      }
      else if (curCycle > scen.ScenParmValue.StlTurnValue)
      {
        //out of turns - enemy win
        Utility.mVictoryScreen.mVictoryType = VictoryScreen.VictoryType.KLGWIN;
        retValue = true;
      }

      return retValue;
    }//end VictoryAchieved

    //moves events in mReinforcements into mUnits and mPlanets
    //things are handled differently based upon the specialist
    private void DoEvents(Int32 curTurn)
    {
      Player.SideColor humanSide = Utility.mAllList.GetHumanSide();
      Player humanPl = Utility.mAllList.GetPlayerFromSide(humanSide);

      // The "Events:" header is always added; "none" follows it when no event matured this turn.
      Boolean noneFound = true;
      humanPl.MessageL.Add("Events:");
      foreach (ReinItem ri in Utility.mReinforcements)
      {
        if (ri.TurnValue == curTurn)
        {

          ri.Logit(NLog.LogLevel.Info, "", "DoEvents: curTurn=" + curTurn + ": ", IdLibrary.LogDocDepth.FULL);

          List<Tuple<UnitItem.ShipSize, Int32>> fedAdd = new List<Tuple<UnitItem.ShipSize, Int32>>();          //count of each ship ref 833l
          List<Tuple<UnitItem.ShipSize, Int32>> klgAdd = new List<Tuple<UnitItem.ShipSize, Int32>>();          //ref 833l
          List<Tuple<UnitItem.ShipSize, Int32>> halAdd = new List<Tuple<UnitItem.ShipSize, Int32>>();          //count of each ship ref 833l

          foreach (UnitItem ui in ri.UnitsValue)
          {
            ui.LoadStripNames();
            // Each unit added from an event gets a new id so it cannot clash with existing units.
            ui.IdValue = Utility.GetNextId();          //ref 699u fix
            Utility.mUnits.AddItem(ui);
            SummaryAdd(fedAdd, klgAdd, halAdd, ui);
          }//end creating each new unit

          // Blank line between event groups but not before the first one.
          if (noneFound == false)
          {
            humanPl.MessageL.Add("");
          }//end if need buffer
          noneFound = false;

          //planet messages
          foreach (String pMessage in ri.EventLinesValue)
          {
            humanPl.MessageL.Add("  " + pMessage);
          }//end looking at all prsoper messages to go into message box ref 812

          //new ships
            if (fedAdd.Count > 0)
            {
                AddShipCountMessage(humanPl, "  New Federation ships:", fedAdd, Player.SideColor.WHITE);
            }//end if new fed
            if (halAdd.Count > 0)
            {
                AddShipCountMessage(humanPl, "  New Halkan ships:", halAdd, Player.SideColor.YELLOW);
            }//end if new hal
            if (klgAdd.Count > 0)
          {
                AddShipCountMessage(humanPl, "  New Klingon ships:", klgAdd, Player.SideColor.RED);
          }//end if new klg


          //new Halkan, ref 699v
          if (ri.EventTypeValue == ReinItem.EventType.CONTROLLER)
          {
            Player halkanPl = Utility.mAllList.GetPlayerFromSide(Player.SideColor.YELLOW);
            if (halkanPl != null)
            {
              halkanPl.Owner = ri.NewValueValue;
            }//end if found player
          }//end if new halkan

          //recharge data, ref 843h
          if (ri.EventTypeValue == ReinItem.EventType.RECHARGE)
          {
            ScenarioItem scen =  Utility.mScenarioList.GetCurScenario();
            Int32 days2Entry;

            // A value that does not parse falls back to 100.
            if (!Int32.TryParse(ri.NewValueValue, out days2Entry))
              {
                days2Entry = 100;                //default
              }//end if error  - use default
              scen.ScenParmValue.FedRechargeValue = days2Entry;
              
          }//end if recharge

        }//end that did some items

      }//end looking at each thing coming

      if (noneFound == true)
      {
        humanPl.MessageL.Add("  none");
      }//end if none found
    }//end DoEvents

    //adds to humanPl.MessageL
    private void AddShipCountMessage(Player humanPl, String aHeader, List<Tuple<UnitItem.ShipSize, Int32>> listAdd, Player.SideColor aSide)
    {
      StringBuilder buf = new StringBuilder();            //used to build string of ship names

        foreach (var itm in listAdd)
        {
          if (buf.Length > 0)
          {
            buf.Append(", ");
          }
          buf.Append(itm.Item2 + " " + UnitItem.ShipSizeToString(itm.Item1, aSide));
        }//end for each ship type in list

        // Produces, for example, "  New Federation ships: 2 <size>, 1 <size>" in first-seen order,
        // or "<header> none" for an empty list.
        String message = aHeader + " none";
        if (buf.Length > 0)
        {
          message = aHeader + " " + buf.ToString();
        }//end if added something
        humanPl.MessageL.Add(message);
    }//end AddShipCountMessage

    //create summary fo ships created
    private void SummaryAdd(List<Tuple<UnitItem.ShipSize, Int32>> fedAdd, List<Tuple<UnitItem.ShipSize, Int32>> klgAdd, List<Tuple<UnitItem.ShipSize, Int32>> halAdd, UnitItem ui)
    {
        // Any owner other than red or yellow is counted as Federation.
        List<Tuple<UnitItem.ShipSize, Int32>> listAdd = null;                //what ship type gets adjusted
      if (ui.OwnerValue == Player.SideColor.RED)
        {
          listAdd = klgAdd;
        }//end if klingon
        else if (ui.OwnerValue == Player.SideColor.YELLOW)
        {
          listAdd = halAdd;
        }//end if halkan
        else
        {
          listAdd = fedAdd;
        }//end else

        for (Int32 i = 0; i < listAdd.Count; i++ )
        {
          if (listAdd[i].Item1 == ui.SzValue)
          {
            // Tuples are immutable, so the count is raised by replacing the entry. The method
            // returns at once because each size appears only once in a list.
            Tuple<UnitItem.ShipSize, Int32> tAdd = new Tuple<UnitItem.ShipSize, Int32>(listAdd[i].Item1, listAdd[i].Item2 + 1);
            listAdd[i] = tAdd;
            return;
          }//end if found matching type
        }//end looking for matching type

        //new type
        Tuple<UnitItem.ShipSize, Int32> t1 = new Tuple<UnitItem.ShipSize, Int32>(ui.SzValue, 1);
        listAdd.Add(t1);
    }//end SummaryAdd

    //builds new ships where the planet has the right specialist
    private void DoProduction(Player aCurPlayer)        //ref 676x
    {
      Int32 humanCount = 0;

      if (aCurPlayer.MessageL.Count > 0)
      {
        aCurPlayer.MessageL.Add("");
      }//end if need buffer space
      aCurPlayer.MessageL.Add("Production/Repair:");

      //planet repair moved to new function here ref 763q

      //each planet also gets a small chance for a satellite space station
      foreach (PlanetItem pl in Utility.mPlanets)
      {
        // Every planet rolls, whatever its owner, but only satellites for alliance 1 are counted
        // in the message.
        if (pl.ProduceSatellite() > 0)                //returns size, 0 means couldnt
        {
          if (Utility.mAllList.GetAllianceNumFromSide((pl.OwnerValue)) == Alliance.FED_ID)
          {
            humanCount++;
          }//end
          pl.AddSatellite(Utility.mUnits);            //random selection of satellite woks ref 795j
        }//end if rolled dice right
      }//end for each planet

      aCurPlayer.MessageL.Add("  " + humanCount + " satellites launched");

    }//end DoProduction

    //all preparations done - have ai move ships, etc
    public void EndTurn()
    {
      Int32 curTurn = Utility.mWorkingValues.CurrentTurn;


      logger.Info("");
      logger.Info(CLASS_NAME + ".EndTurn:1: curTurn=" + curTurn + ", curPlayer=" + mCurPlayer.Name);

      //unselect things
      Utility.mUnits.ResetSelection();

      //start first phase (fed battle with whole fleet) of turn
        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.BATTLE_PHASE_S;
    }//end EndTurn

    //do screen/etc cleanups to set for next turn
    private void DoFinishTurn()
    {
      Utility.mWorkingValues.CurrentTurn += 1;          //new round commence
      Utility.mPlanets.CurIdxValue = 0;                 //show home planet

      //start of new turn will continue
      Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;
    }//end DoFinishTurn

    //tests are done in ClearMouse, Mouse Over, Click order depending upon
    //what can be on this screen
    public override SurfaceItem GetMouseArea(MouseState aMouseState, out Int32 newX, out Int32 newY)
    {
      SurfaceItem newArea = base.GetMouseArea(aMouseState, out newX, out newY);

      if (newArea != null)
      {
        return newArea;
      }//end if base class found it

      //now see if we are in a planet
      newX = -1;
      newY = -1;

      PlanetItem curPlanet = Utility.mPlanets.GetCurrentItem();

      //ships in current planet have priority
      if (curPlanet != null)
      {
        // Ships at the current planet are checked before planets, so a ship drawn over a planet
        // takes the click.
        foreach( UnitItem ui in Utility.mUnits)
        {
          //see if in focus
          if (ui.IsAtPlanet(curPlanet) == true && ui.CoordinatesWithinArea(aMouseState.X, aMouseState.Y))
          {
            return ui;
          }//end if coors match
        }//end looking at all current ships
      }//end if valid currentplanet

      foreach (SurfaceItem pl in Utility.mPlanets)
      {
        //see if in focus
        if (pl.CoordinatesWithinArea(aMouseState.X, aMouseState.Y))
        {
          return pl;
        }//end if coors match
      }//end for each planet
      return null;
    }//end GetMouseArea

    public override void ClearExisting(SurfaceItem aCurrentArea, Int32 aCurrentX, Int32 aCurrentY)
    {
      if (aCurrentArea == null)
      {
        return;
      }//end if invalid

      base.ClearExisting(aCurrentArea, aCurrentX, aCurrentY);

      //wipe out help string in case over a ship or planet
      if (aCurrentArea.GetDerivedType() == "PlanetItem" || aCurrentArea.GetDerivedType() == "UnitItem" )
      {
        mHelpLine1 = "";
        mHelpLine2 = "";
        mHelpLine3 = "";
      }//end if planet or ship

    }//end ClearExisting

    public override void NewMouseLoc(SurfaceItem aCurrentArea, Int32 aCurrentX, Int32 aCurrentY)
    {
      if (aCurrentArea == null)
      {
        return;
      }//end if invalid

      base.NewMouseLoc(aCurrentArea, aCurrentX, aCurrentY);
      if (aCurrentArea.GetDerivedType() == "PlanetItem")
      {
        PlanetItem pi = (PlanetItem)aCurrentArea;
        mHelpLine1 = pi.HumanNameValue;
        String affil = "Uninhabited";
        // Yellow (Halkan) planets are reported as Federation. A side other than white, yellow or
        // red stays "Uninhabited".
        if (pi.OwnerValue == Player.SideColor.WHITE || pi.OwnerValue == Player.SideColor.YELLOW)
        {
          affil = "Federation";
        }
        if (pi.OwnerValue == Player.SideColor.RED)
        {
          affil = "Klingon";
        }
        String sizeS = pi.GetColonySizeString();

        if (affil == "Uninhabited")
        {
          mHelpLine2 = affil;
        }
        else
        {
          mHelpLine2 = affil + " " + sizeS;
        }

        mHelpLine3 = "Klg: " + pi.KlgPowerValue + " Fed: " + pi.FedPowerValue;
      }//end if mouse over a planet
      else if (aCurrentArea.GetDerivedType() == "UnitItem")
      {
        UnitItem ui = (UnitItem)aCurrentArea;
        // Unspotted ships leave the help lines untouched instead of showing anything about them.
        if (ui.TfSpotValue == false)        //do not mention unspotted ships
        {
          return;
        }//end if method not to be used
        mHelpLine1 = ui.HumanNameValue;
        String affil = "Unkown";
        if (ui.OwnerValue == Player.SideColor.WHITE)
        {
          affil = "Federation";
        }//end if white
        else if (ui.OwnerValue == Player.SideColor.YELLOW)
        {
          affil = "Halkan";
        }//end else if
        else if (ui.OwnerValue == Player.SideColor.RED)
        {
          affil = "Klingon";
        }//end if
        String sizeS = UnitItem.ShipSizeToString(ui.SzValue, ui.OwnerValue);
        mHelpLine2 = affil + " " + sizeS;

        //hide ship details if have to
        String fireS = "";
        String hpS = "";
        String shS = "";

        //if this is an enemy - we only know what we see
        if (ui.GetOwningAllianceNum() != Alliance.FED_ID)
        {
          SetRelativeHelpValues(ui, out fireS, out hpS, out shS);
        }//end if not us
        else
        {
          fireS = ui.GetCurFp() + "/" + ui.MaxFpValue;
          hpS = ui.CurHpValue + "/" + ui.MaxHpValue;
          shS = ui.CurShValue + "/" + ui.MaxShValue;
        }//end else us

        //format help line
        mHelpLine3 = "Fire: " + fireS + "   Hull: " + hpS + "   Shields: " + shS;

      }

    }//end NewMouseLoc

    //puts generalized text from enemy ship readings into our 3 strings
    private void SetRelativeHelpValues(UnitItem ui, out String fireS, out String hpS, out String shS)
    {
      Int32 curFp = ui.GetCurFp();
      // Bands: above 8 is V.Strong, 6 to 8 Strong, 3 to 5 Medium, 2 or less Weak.
      if (curFp > 8)
      {
        fireS = "V.Strong";
      }//end v strong
      else if (curFp > 5)
      {
        fireS = "Strong";
      }//end strong
      else if (curFp > 2)
      {
        fireS = "Medium";
      }//end medium
      else
      {
        fireS = "Weak";
      }//end thats it

      UnitItem.GeneralState curHpState = UnitItem.GetGeneralState(ui.CurHpValue, ui.MaxHpValue);
      hpS = UnitItem.StateToString(curHpState);

      UnitItem.GeneralState curShState = UnitItem.GetGeneralState(ui.CurShValue, ui.MaxShValue);
      shS = UnitItem.StateToString(curShState);

    }//end SetRelativeHelpValues

    //reacts to a mouse click at the given surface
    public void HandleMouseClick(SurfaceItem aCurrentArea, Int32 aCurrentX, Int32 aCurrentY, 
      Utility.MousePressState aMousePressState)
    {
      // Any click clears both status lines, so an error message lasts only until the next click.
      SetDisplayStatus("clear", "clear");
      if (aCurrentArea == null)
      {
        return;
      }//end if invalid

      if (aCurrentArea.GetDerivedType() == "PlanetItem")
      {
        PlanetClick((PlanetItem)aCurrentArea);
      }//end if planet
      else if (aCurrentArea.GetDerivedType() == "UnitItem")
      {
        UnitItem ui = (UnitItem)aCurrentArea;
        // Changing the selection recomputes the planet's power, which the planet help line shows.
        if (ui.IsSelectable() == true)                   //our click will select it
        {
          Utility.mUnits.FlipSelect(ui);
          PlanetItem dPl = Utility.mPlanets.GetCurrentItem();
          dPl.SetAlliancePower();
        }//end if was our ship
      }//end if unit
      else if (aCurrentArea.NameValue == "endturnbutton")
      {
        HandleEndTurnButton();
      }//end if end button is clicked
      else if (aCurrentArea.NameValue == "repairbutton")        //as of ref 886l
      {
        Utility.mUnits.ToggleRepair();
        PlanetItem dPl = Utility.mPlanets.GetCurrentItem();
        dPl.SetAlliancePower();
      }//end if repair
      else if (aCurrentArea.NameValue == "retreatbutton")        //as of ref 676n
      {
        Utility.mUnits.RetreatPlayer(mAnimList);
      }//end if retreat
      else
      {
        base.HandleMouseClick(aCurrentArea, aCurrentX, aCurrentY); // ref 676i
      }//end else not button

    }//end HandleMouseClick

    //done with this
    private void HandleEndTurnButton()
    {

      // The one button has a meaning per phase: end orders, start battle, start a round, or move
      // to the next battle. In other phases the click is ignored.
      if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS)          //done commanding fleet
      {
        EndTurn();

      }//end if done issuing orders
      else if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.START_BATTLE)
      {
        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START_ROUND;
        EnterScreen();
      }//end else if start battle
      else if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.START_ROUND)
      {
        CheckRound();
      }//end else if doing this round
      else if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.END_BATTLE)
      {
        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START_BATTLE;
        // The search moves past the battle planet just finished; START_BATTLE then searches onward
        // from the following index.
        mBattleIdx++;
      }//end if end battle pressed
              
    }//end HandleEndTurnButton

    //handles click over a planet, making it referenced
    private void PlanetClick(PlanetItem aDestPlanet)
    {
        PlanetItem curPlanet;

        //ignore if this is the one we are already at
       curPlanet = Utility.mPlanets.GetCurrentItem();

      // Clicking the current planet does nothing.
      if (curPlanet.IdValue == aDestPlanet.IdValue)
      {
        //should not be here as click shuold not be allowed
        return;
      }

      Int32 ix = Utility.mPlanets.FindId(aDestPlanet.IdValue);
      if (ix < 0)
      {
        return;
      }

      //only move if we have a ship selected
        Int32 friendlyCount = Utility.mUnits.CountShips(Player.SideColor.WHITE, curPlanet.IdValue, true, UnitItem.Mobility.MOBILE);
        Int32 halkanCount = Utility.mUnits.CountShips(Player.SideColor.YELLOW, curPlanet.IdValue, true, UnitItem.Mobility.MOBILE);

        //only move along if a fed/hal ship is selected
      if (friendlyCount+halkanCount > 0)
      {
        Int32 avail = aDestPlanet.GetSlotsAvailable();
        if (avail < 1)
        {
          ErrorBeep("Dest planet at max");
        }
        else
        {
          //animated ship movement
          Utility.mWarpSound.Play();
            SetUpMoveAnimations(curPlanet, aDestPlanet, avail);
          // Returns without EnterScreen; the move animation runs first and the view stays on the
          // current planet.
          return;
        }
      }//end if some are selected - move
      else
      {
        //just change planet view
        Utility.mPlanets.CurIdxValue = ix;
      }//end else none are selected - change planet

        EnterScreen();

    }//end PlanetClick

    //setup mAnimList to have a move item for each ship selected at curPlanet, up to avail
        private void SetUpMoveAnimations(PlanetItem curPlanet, PlanetItem aDestPlanet, Int32 avail)
    {
      Int32 current = 0;              //ships finished

      mAnimList.Reset();         //prep for movements
      // Selected ships are moved in list order until the destination's free slots run out; the
      // rest stay behind still selected.
      foreach (UnitItem ui in Utility.mUnits)
      {
        if (ui.IsSelectedValue)               //only look at selected
        {
          if (current >= avail)
          {
            //no more room
            break;                    //out of loop
          }//end if too many
          
          //setup animation
          mAnimList.CreateShipMove(ui, aDestPlanet);
          current++;
        }//end if
      }//end for each unit
    }//end SetUpMoveAnimations(

    //beep and error message when we cannot do somethiing
    public void ErrorBeep(String aMessage)
    {
      Utility.mErrorSound.Play();
      SetDisplayStatus("", aMessage);
    }//end ErrorBeep

    //draws stuff
    public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
    {
      DrawUnder(gameTime, aSpriteBatch, aClientArea);      //draw starfield

      //if showing battle - do nothing else
      if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.START_IMPULSE)
      {
        mRounds.Draw(gameTime, aSpriteBatch, aClientArea);
      }//end if start impulse
      else
      {
        //draw network for each planet
          for (Int32 i = 0; i < Utility.mPlanets.GetCount(); i++)
        {
            Utility.mPlanets[i].Draw(gameTime, aSpriteBatch);
        }//end loop drawing planets

        //draw each unit for current planet
          if (Utility.mPlanets.CurIdxValue >= 0)
        {
            PlanetItem curPlanet = Utility.mPlanets[Utility.mPlanets.CurIdxValue];
            for (Int32 i = 0; i < Utility.mUnits.GetCount(); i++)
          {
                UnitItem ui = Utility.mUnits[i];
                if (ui.ToIdValue == curPlanet.IdValue && ui.TfSpotValue == true)
              {
                ui.Draw(gameTime, aSpriteBatch);
              }//end if in planet area
          }//end for each ship
        }//end if showing a planet
      }//end else not show battle


      //title screen
      if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.END_BATTLE && mResultTitle != null)
      {
        mResultTitle.Draw(gameTime, aSpriteBatch);
        if (mResultTitle2 != null)
        {
          mResultTitle2.Draw(gameTime, aSpriteBatch);
        }//end if more lines to show
      }//end if end battle state

      // The status line uses the help-line font, not mStatusFont.
      aSpriteBatch.DrawString(mHelpLine1Font, mDisplayStatus, mStatusLoc, mStatusColor);

      //display status lines
      Color helpColor = Color.LightGray;  
      // Only help line 1 is coloured by affiliation, taken from line 2's prefix; Halkan ships and
      // anything else stay light gray.
      if (mHelpLine2.StartsWith("Klingon"))
      {
        helpColor = Color.Red;
      }
      if (mHelpLine2.StartsWith("Federation"))
      {
        helpColor = Color.White;
      }
      aSpriteBatch.DrawString(mHelpLine1Font, mHelpLine1, mHelpLine1Loc, helpColor);
      aSpriteBatch.DrawString(mHelpLine2Font, mHelpLine2, mHelpLine2Loc, Color.Green);
      aSpriteBatch.DrawString(mHelpLine3Font, mHelpLine3, mHelpLine3Loc, Color.Green);

      // Surfaces are drawn last so buttons sit on top of everything else.
      DrawSurfaces(gameTime, aSpriteBatch);

    }//end Draw

    //called from strategy screen - battle screen does not use these
    //it is debug code for making 3D drawing work
    public void DrawDirectX(GameTime gameTime, GraphicsDeviceManager graphics, BasicEffect effect, 
      Rectangle rectangle)
    {
        // Forwards only during impulses; outside battle it draws nothing.
        if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.START_IMPULSE)
      {
        
          mRounds.DrawDirectX(gameTime, graphics, effect, rectangle);

      }//end if start impulse
   }//end DrawDirectX




  }//end class

}//end namespace
