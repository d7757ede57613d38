/*
 * Plays scenarios on the main screen through the shared fixture by steering the turn state held in
 * Utility.mWorkingValues. Tests set CurrentTurn and TurnPhaseValue directly to jump to a turn
 * start, then let mFx.Step or StepUntil advance the game while they click buttons, units and
 * planets. The helpers scan Utility.mUnits and Utility.mPlanets by owner, destination or name on
 * every call, so they see units added or removed during a test. Utility.random is reseeded for
 * each test so the game's random draws repeat from run to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fed2;
using MidaRo.BribeVan;
using Xunit;

namespace Fed2.Tests
{
    // A game played on the main screen: turn start, messages, orders, battles, the end.
    [Collection("game")]
    public class PlayTests
    {
        private readonly GameFixture mFx;
        public PlayTests(GameFixture aFx)
        {
            mFx = aFx;
            mFx.ToIntro();
            // The reseed runs after ToIntro and for every test, so each test sees the same
            // sequence whichever tests ran before it.
            Utility.random = new Random(7);
        }

        /// <summary>
        /// Each call builds a fresh list, so callers can remove units from mUnits while looping
        /// over the result.
        /// </summary>
        private static List<UnitItem> Units(Func<UnitItem, bool> aWhere)
        {
            return Enumerable.Range(0, Utility.mUnits.GetCount()).Select(Utility.mUnits.GetItem).Where(aWhere).ToList();
        }

        /// <summary>
        /// Selects mobile Federation (WHITE) units whose destination is the given planet.
        /// </summary>
        private static List<UnitItem> FedShipsAt(PlanetItem aPlanet)
        {
            return Units(u => u.ToIdValue == aPlanet.IdValue && u.OwnerValue == Player.SideColor.WHITE
                && u.IsOfMobilityType(UnitItem.Mobility.MOBILE));
        }

        /// <summary>
        /// First throws if no planet has the given name.
        /// </summary>
        private static PlanetItem Planet(string aName)
        {
            return Enumerable.Range(0, Utility.mPlanets.GetCount()).Select(Utility.mPlanets.GetItem)
                .First(p => p.HumanNameValue == aName);
        }

        private static SurfaceItem Button(string aName) { return GameFixture.Surface(Utility.mMainScreen, aName); }

        private static WorkingValues.TurnPhase Phase { get { return Utility.mWorkingValues.TurnPhaseValue; } }

        // Runs the turn start with the given turn number, answering the messages.
        private void StartTurn(int aTurn)
        {
            Utility.mWorkingValues.CurrentTurn = aTurn;
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;
            mFx.ToOrders();
        }

        // Presses the End Turn button, then Start Battle, Start Round and End Battle whenever
        // the button shows, until the next turn starts.
        private void PlayBattles()
        {
            // CurrentTurn is recorded so the loop ends once it rises. Between steps, in
            // START_ROUND or END_BATTLE, the lambda clicks the End Turn button when it is on
            // screen (X > 0), which pushes the battle along.
            int turn = Utility.mWorkingValues.CurrentTurn;
            mFx.Click(Button("endturnbutton"));
            Assert.True(mFx.StepUntil(() =>
            {
                SurfaceItem button = Button("endturnbutton");
                if ((Phase == WorkingValues.TurnPhase.START_ROUND || Phase == WorkingValues.TurnPhase.END_BATTLE)
                    && button != null && button.ScreenAreaValue.X > 0)
                    mFx.Click(button);
                return Utility.mWorkingValues.CurrentTurn > turn;
            }, 20000));
        }

        [Fact]
        public void TurnStartShowsMessagesThenOrders()
        {
            mFx.StartScenario("Border Patrol");
            // Turn one shows the message screen first. Its list opens with the Events heading,
            // then "  none", a blank line and the Production/Repair heading.
            Assert.True(mFx.StepUntil(() => Utility.mCurrentScreen == Utility.GameScreen.MESSAGE));
            SelectBox box = (SelectBox)GameFixture.Surface(Utility.mMessageScreen, "mesg");
            List<string> lines = box.TheList.Select(i => i.Desc).ToList();
            Assert.Equal(new[] { "Events:", "  none", "", "Production/Repair:" }, lines.Take(4));
            Assert.Contains(lines, l => l.EndsWith("satellites launched"));
            mFx.Click(GameFixture.Surface(Utility.mMessageScreen, "okbutton"));
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            // The phase reaches ORDERS only after OK is clicked and the game steps on.
            Assert.True(mFx.StepUntil(() => Phase == WorkingValues.TurnPhase.ORDERS));

            // Opening the messages from the menu and closing them again must not change the phase.
            mFx.Menu("Command", "Messages");
            Assert.Equal(Utility.GameScreen.MESSAGE, Utility.mCurrentScreen);
            mFx.Click(GameFixture.Surface(Utility.mMessageScreen, "okbutton"));
            Assert.Equal(WorkingValues.TurnPhase.ORDERS, Phase);
        }

        [Fact]
        public void TurnStartBringsEventsRepairsAndMoves()
        {
            mFx.StartScenario("Halkan Alliance");
            mFx.ToOrders();
            // The Klingon count and each Klingon task force's destination are recorded before turn
            // 2. That turn start must add two Klingon ships, lift the flagged Federation ship
            // above 1 HP, end the Halkan task forces sent to Deneva at Argelius, and move at least
            // one Klingon task force.
            int klingons = Units(u => u.OwnerValue == Player.SideColor.RED).Count;
            UnitItem hurt = FedShipsAt(Utility.mPlanets.GetCurrentItem())[0];
            hurt.CurHpValue = 1;
            hurt.RepairValue = true;
            foreach (UnitItem hal in Units(u => u.OwnerValue == Player.SideColor.YELLOW && u.TfNumValue > 0))
                hal.ToIdValue = Planet("Deneva").IdValue;
            Dictionary<int, int> klgAt = Units(u => u.OwnerValue == Player.SideColor.RED && u.TfNumValue > 0)
                .ToDictionary(u => u.IdValue, u => u.ToIdValue);

            StartTurn(2);
            Assert.Equal(klingons + 2, Units(u => u.OwnerValue == Player.SideColor.RED).Count);
            Assert.Contains(Utility.mAllList.GetCurPlayer().MessageL, l => l.StartsWith("  New Klingon ships: "));
            Assert.True(hurt.CurHpValue > 1);
            Assert.All(Units(u => u.OwnerValue == Player.SideColor.YELLOW && u.TfNumValue > 0),
                u => Assert.Equal(Planet("Argelius").IdValue, u.ToIdValue));
            Assert.Contains(klgAt, kv => Utility.mUnits.GetId(kv.Key).ToIdValue != kv.Value);

            // The Halkan side's Owner reads "c" on turn 2 and "h" after turn 3 starts.
            Assert.Equal("c", Utility.mAllList.GetPlayerFromSide(Player.SideColor.YELLOW).Owner);
            StartTurn(3);
            Assert.Equal("h", Utility.mAllList.GetPlayerFromSide(Player.SideColor.YELLOW).Owner);
            StartTurn(4);
            // By turn 4 FedRechargeValue reads 75. It is then set to 100 because the scenario list
            // is shared with later tests.
            Assert.Equal(75, Utility.mScenarioList.GetCurScenario().ScenParmValue.FedRechargeValue);
            Utility.mScenarioList.GetCurScenario().ScenParmValue.FedRechargeValue = 100;
        }

        [Fact]
        public void SpottingRollsForKlingonTaskForcesAndHidesOnlyThem()
        {
            mFx.StartScenario("Border Patrol");
            mFx.ToOrders();
            UnitItem klg = Units(u => u.OwnerValue == Player.SideColor.RED && u.TfNumValue == 1)[0];
            UnitItem fed = FedShipsAt(Utility.mPlanets.GetCurrentItem())[0];
            // The Federation unit comes before the Klingon one in mUnits and is given the same
            // task force number, 1. With SpotValue 0, the Klingon force must end unspotted while
            // the Federation unit reads true. The finally block restores SpotValue for later
            // tests.
            Assert.True(Utility.mUnits.FindId(fed.IdValue) < Utility.mUnits.FindId(klg.IdValue));
            fed.TfNumValue = 1;
            ParmItem parms = Utility.mScenarioList.GetCurScenario().ScenParmValue;
            int spot = parms.SpotValue;
            parms.SpotValue = 0;
            try { Utility.mUnits.KlingonSpot(); }
            finally { parms.SpotValue = spot; }
            Assert.False(klg.TfSpotValue);
            Assert.True(fed.TfSpotValue);
        }

        [Fact]
        public void HalkanShipsCountOnceInABattle()
        {
            mFx.StartScenario("Halkan Alliance");
            mFx.ToOrders();
            PlanetItem pl = Utility.mPlanets.GetItem(0);
            foreach (UnitItem hal in Units(u => u.OwnerValue == Player.SideColor.YELLOW))
                hal.ToIdValue = pl.IdValue;
            // Reflection reaches the private GetShipCounts. MethodInfo.Invoke copies by-ref
            // results back into counts, so slots 1 and 3 can be read afterwards. Both must equal
            // the WHITE plus YELLOW units at the planet, so each Halkan ship is counted once.
            object[] counts = new object[] { pl, 0, 0, 0, 0 };
            typeof(MainScreen).GetMethod("GetShipCounts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Utility.mMainScreen, counts);
            int white = Units(u => u.ToIdValue == pl.IdValue && u.OwnerValue == Player.SideColor.WHITE).Count;
            int yellow = Units(u => u.ToIdValue == pl.IdValue && u.OwnerValue == Player.SideColor.YELLOW).Count;
            Assert.True(yellow > 0);
            Assert.Equal(white + yellow, counts[3]);
            Assert.Equal(counts[3], counts[1]);
        }

        [Fact]
        public void OrdersHoverSelectWarpAndRepair()
        {
            mFx.StartScenario("Border Patrol");
            mFx.ToOrders();
            PlanetItem vega = Utility.mPlanets.GetCurrentItem(), rigel = Planet("Rigel");
            // Hovering over Rigel fills the help lines with its name, a line starting "Federation"
            // and a line starting "Klg: ".
            mFx.MoveTo(rigel.ScreenAreaValue.Center.X, rigel.ScreenAreaValue.Center.Y);
            Assert.Equal("Rigel", GameFixture.Field(Utility.mMainScreen, "mHelpLine1"));
            Assert.StartsWith("Federation", (string)GameFixture.Field(Utility.mMainScreen, "mHelpLine2"));
            Assert.StartsWith("Klg: ", (string)GameFixture.Field(Utility.mMainScreen, "mHelpLine3"));

            UnitItem ship = FedShipsAt(vega)[0];
            // Clicking a ship selects it. Repair sets the flag and drops the selection, so the
            // ship is clicked again before the second Repair clears the flag, and once more to
            // select it for the move.
            mFx.Click(ship);
            Assert.True(ship.IsSelectedValue);
            Assert.Equal(ship.HumanNameValue, GameFixture.Field(Utility.mMainScreen, "mHelpLine1"));
            mFx.Click(Button("repairbutton"));
            Assert.True(ship.RepairValue);
            Assert.False(ship.IsSelectedValue);
            mFx.Click(ship);
            mFx.Click(Button("repairbutton"));
            Assert.False(ship.RepairValue);
            mFx.Click(ship);

            // A full planet takes no more ships.
            List<UnitItem> added = new List<UnitItem>();
            // Copies of the ship bound for Rigel fill its free slots. Each copy gets a new id and
            // is left unselected, so only the original is ordered. Each copy is then looked up by
            // id so it can be removed later.
            while (rigel.GetSlotsAvailable() > 0)
            {
                UnitItem filler = new UnitItem(ship) { IdValue = Utility.GetNextId(), ToIdValue = rigel.IdValue, IsSelectedValue = false };
                Utility.mUnits.AddItem(filler);
                added.Add(Utility.mUnits.GetId(filler.IdValue));
            }
            // With Rigel full, the order is refused with "Dest planet at max" and the ship stays
            // bound for Vega.
            mFx.Click(rigel);
            Assert.Equal("Dest planet at max", GameFixture.Field(Utility.mMainScreen, "mPriorityLine"));
            Assert.Equal(vega.IdValue, ship.ToIdValue);
            foreach (UnitItem filler in added)
                Utility.mUnits.RemoveAt(Utility.mUnits.FindId(filler.IdValue));

            // Once the fillers are gone, the same click sends the ship to Rigel while the view
            // stays on planet 0.
            mFx.Click(rigel);
            Assert.True(mFx.StepUntil(() => ship.ToIdValue == rigel.IdValue));
            Assert.Equal(0, Utility.mPlanets.CurIdxValue);

            // With nothing selected a click on a planet changes the view.
            Utility.mUnits.ResetSelection();
            mFx.Click(rigel);
            Assert.Same(rigel, Utility.mPlanets.GetCurrentItem());
        }

        [Fact]
        public void EndTurnFightsEachBattleThenStartsTheNextTurn()
        {
            mFx.StartScenario("Border Patrol");
            mFx.ToOrders();
            PlanetItem vega = Utility.mPlanets.GetCurrentItem(), morska = Planet("Morska");
            // Removing every Klingon unit and sending Vega's ships to Morska leaves a single
            // battle at Morska, with one ship there selected.
            foreach (UnitItem klg in Units(u => u.OwnerValue == Player.SideColor.RED))
                Utility.mUnits.RemoveAt(Utility.mUnits.FindId(klg.IdValue));
            foreach (UnitItem fed in FedShipsAt(vega))
                fed.ToIdValue = morska.IdValue;
            mFx.Click(FedShipsAt(morska)[0]);

            // End Turn clears every selection, and the game stops at START_ROUND with Morska as
            // the current planet. A second click runs the round to END_BATTLE, which sets
            // mResultTitle, and Morska then passes to the Federation.
            mFx.Click(Button("endturnbutton"));
            Assert.Empty(Units(u => u.IsSelectedValue));
            Assert.True(mFx.StepUntil(() => Phase == WorkingValues.TurnPhase.START_ROUND));
            Assert.Same(morska, Utility.mPlanets.GetCurrentItem());
            mFx.Click(Button("endturnbutton"));
            Assert.True(mFx.StepUntil(() => Phase == WorkingValues.TurnPhase.END_BATTLE));
            Assert.NotNull(GameFixture.Field(Utility.mMainScreen, "mResultTitle"));
            Assert.True(mFx.StepUntil(() => morska.OwnerValue == Player.SideColor.WHITE));

            // Once the button is back on screen, a last click ends the turn and turn 2 begins.
            Assert.True(mFx.StepUntil(() => Button("endturnbutton").ScreenAreaValue.X > 0));
            mFx.Click(Button("endturnbutton"));
            Assert.True(mFx.StepUntil(() => Utility.mWorkingValues.CurrentTurn == 2));
        }

        [Fact]
        public void RetreatAndMessagesDuringABattle()
        {
            mFx.StartScenario("Border Patrol");
            mFx.ToOrders();
            PlanetItem vega = Utility.mPlanets.GetCurrentItem();
            // Sending the Klingon task forces to Vega makes Vega the battle where the game first
            // stops.
            foreach (UnitItem klg in Units(u => u.OwnerValue == Player.SideColor.RED && u.TfNumValue > 0))
                klg.ToIdValue = vega.IdValue;
            mFx.Click(Button("endturnbutton"));
            Assert.True(mFx.StepUntil(() => Phase == WorkingValues.TurnPhase.START_ROUND));
            Assert.Same(vega, Utility.mPlanets.GetCurrentItem());

            // The messages can be opened and closed during a battle without leaving START_ROUND.
            mFx.Menu("Command", "Messages");
            mFx.Click(GameFixture.Surface(Utility.mMessageScreen, "okbutton"));
            Assert.Equal(WorkingValues.TurnPhase.START_ROUND, Phase);

            UnitItem ship = FedShipsAt(vega)[0];
            mFx.Click(ship);
            mFx.Step();
            mFx.Click(Button("retreatbutton"));
            // Retreat must send the selected ship to some planet other than Vega.
            Assert.True(mFx.StepUntil(() => ship.ToIdValue != vega.IdValue));
        }

        /// <summary>
        /// Each row gives the expected ending, the turn set before the turn start, whether every
        /// mobile Klingon ship is removed, and whether Morska is made Federation. For example, turn
        /// 11 with Klingons left gives KLGWIN, turn 1 with neither left gives BRILLFEDWIN, and
        /// keeping Morska Klingon gives FEDWIN.
        /// </summary>
        public static IEnumerable<object[]> Endings()
        {
            yield return new object[] { VictoryScreen.VictoryType.BRILLFEDWIN, 1, true, true };
            yield return new object[] { VictoryScreen.VictoryType.FEDWIN, 1, true, false };
            yield return new object[] { VictoryScreen.VictoryType.STALEMATE, 10, true, true };
            yield return new object[] { VictoryScreen.VictoryType.KLGWIN, 11, false, false };
        }

        [Theory]
        [MemberData(nameof(Endings))]
        public void TurnStartEndsTheScenario(VictoryScreen.VictoryType aType, int aTurn, bool aNoKlingonShips, bool aNoKlingonPlanets)
        {
            mFx.StartScenario("Border Patrol");
            mFx.ToOrders();
            if (aNoKlingonShips)
                foreach (UnitItem klg in Units(u => u.OwnerValue == Player.SideColor.RED && u.IsOfMobilityType(UnitItem.Mobility.MOBILE)))
                    Utility.mUnits.RemoveAt(Utility.mUnits.FindId(klg.IdValue));
            if (aNoKlingonPlanets)
                Planet("Morska").OwnerValue = Player.SideColor.WHITE;
            Utility.mWorkingValues.CurrentTurn = aTurn;
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;
            // A single Step from START reaches the victory screen.
            mFx.Step();

            Assert.Equal(Utility.GameScreen.VICTORY, Utility.mCurrentScreen);
            Assert.Equal(aType, Utility.mVictoryScreen.mVictoryType);
            ParmItem parms = Utility.mScenarioList.GetCurScenario().ScenParmValue;
            // The screen must hold the scenario's own result list for that ending, so Assert.Same
            // compares references, not just the text.
            List<string> expected = aType == VictoryScreen.VictoryType.BRILLFEDWIN ? parms.BrilliantVictoryResultList
                : aType == VictoryScreen.VictoryType.FEDWIN ? parms.VictoryResultList
                : aType == VictoryScreen.VictoryType.STALEMATE ? parms.StalemateResultList : parms.DefeatResultList;
            Assert.Same(expected, GameFixture.Field(Utility.mVictoryScreen, "mMessageList"));

            // OK returns to the intro, and a fresh start of the same scenario is back at turn 1.
            mFx.Click(GameFixture.Surface(Utility.mVictoryScreen, "okbutton"));
            Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
            mFx.StartScenario("Border Patrol");
            mFx.ToOrders();
            Assert.Equal(1, Utility.mWorkingValues.CurrentTurn);
        }
    }
}
