/*
 * Drives the New Scenario screen through the shared fixture. The File menu opens the screen, and
 * clicks go to its "choose" list, its "desc" list and its buttons. Building the screen refills
 * Utility.mScenarioList from the Scenarios folder, so tests that need the current files rebuild it
 * first and compare the lists against that scenario list. Tests that move, add or break .sce files
 * restore the folder and rebuild the screen in finally, so later tests in the collection see the
 * normal set.
 */
using System;
using System.IO;
using System.Linq;
using Fed2;
using MidaRo.BribeVan;
using Xunit;

namespace Fed2.Tests
{
    // File > New Scenario: the list of Scenarios/*.sce, choosing one, Cancel and Start Game.
    [Collection("game")]
    public class NewScenarioTests
    {
        private readonly GameFixture mFx;
        public NewScenarioTests(GameFixture aFx) { mFx = aFx; mFx.ToIntro(); }

        /// <summary>
        /// The lookup reads Utility.mNewScenarioScreen on every call, so it follows the screen
        /// after a test rebuilds it.
        /// </summary>
        private static SelectBox Box(string aName)
        {
            return (SelectBox)GameFixture.Surface(Utility.mNewScenarioScreen, aName);
        }

        [Fact]
        public void ListShowsEveryScenarioWithTheFirstCheckedAndDescribed()
        {
            // The screen is rebuilt first so the list reflects the files on disk now, not whatever
            // an earlier test left.
            Utility.mNewScenarioScreen = new NewScenarioScreen();
            mFx.Menu("File", "New Scenario");
            string[] files = Directory.GetFiles("Scenarios", "*.sce");
            // At least two files are needed, because other tests here move the check from item 0
            // to item 1.
            Assert.True(files.Length >= 2);
            Assert.Equal(files.Length, Box("choose").TheList.Count);
            for (int i = 0; i < files.Length; i++)
            {
                ParmItem parms = Utility.mScenarioList.GetItem(i).ScenParmValue;
                // Each row reads Title (DiffValue), in the same order as the scenario list.
                Assert.Equal(parms.Title + " (" + parms.DiffValue + ")", Box("choose").GetItem(i).Desc);
            }
            Assert.True(Box("choose").GetItem(0).CheckBox.IsHighlighted);
            ParmItem first = Utility.mScenarioList.GetItem(0).ScenParmValue;
            // The first row of the description box repeats the chosen row's text, and the rows
            // from index 2 on equal the scenario's DescList.
            Assert.Equal(Box("choose").GetItem(0).Desc, Box("desc").GetItem(0).Desc);
            Assert.Equal(first.DescList, Box("desc").TheList.Skip(2).Select(i => i.Desc));
        }

        [Fact]
        public void CheckingAnotherScenarioShowsItsDescription()
        {
            mFx.Menu("File", "New Scenario");
            // Checking row 1 moves the check, sets CurIdxValue to 1 and puts row 1's text at the
            // head of the description box.
            mFx.Click(Box("choose").GetItem(1).CheckBox);
            Assert.True(Box("choose").GetItem(1).CheckBox.IsHighlighted);
            Assert.False(Box("choose").GetItem(0).CheckBox.IsHighlighted);
            Assert.Equal(1, Utility.mScenarioList.CurIdxValue);
            Assert.Equal(Box("choose").GetItem(1).Desc, Box("desc").GetItem(0).Desc);

            // A click beside the check boxes changes nothing.
            mFx.Click(Box("choose").ScreenAreaValue.Center);
            Assert.Equal(1, Utility.mScenarioList.CurIdxValue);
        }

        [Fact]
        public void CancelReturnsToTheIntro()
        {
            mFx.Menu("File", "New Scenario");
            // Cancel returns to the intro and leaves New Scenario active on the File menu.
            mFx.Click(GameFixture.Surface(Utility.mNewScenarioScreen, "cancelbutton"));
            Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
            Assert.True(GameFixture.MenuItem("File", "New Scenario").IsActive);
        }

        [Fact]
        public void StartGameOpensTheMainScreenForTurnOne()
        {
            // After ToOrders the status line must read "Enter orders and click End Turn", and
            // Messages becomes active.
            mFx.StartScenario("Halkan Alliance");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            Assert.Equal("Halkan Alliance", Utility.mScenarioList.GetCurScenario().ScenParmValue.Title);
            Assert.Equal(1, Utility.mWorkingValues.CurrentTurn);
            mFx.ToOrders();

            // Turn one opens on planet 0. Every planet and every Federation unit bound for it must
            // have a screen area, and the End Turn button must be on screen with X > 0.
            PlanetItem here = Utility.mPlanets.GetCurrentItem();
            Assert.Equal(0, Utility.mPlanets.CurIdxValue);
            foreach (PlanetItem pl in Utility.mPlanets)
                Assert.False(pl.ScreenAreaValue.IsEmpty);
            var fedHere = Enumerable.Range(0, Utility.mUnits.GetCount()).Select(Utility.mUnits.GetItem)
                .Where(u => u.ToIdValue == here.IdValue && u.OwnerValue == Player.SideColor.WHITE).ToList();
            Assert.NotEmpty(fedHere);
            Assert.All(fedHere, u => Assert.False(u.ScreenAreaValue.IsEmpty));
            Assert.True(GameFixture.Surface(Utility.mMainScreen, "endturnbutton").ScreenAreaValue.X > 0);
            Assert.Equal("Enter orders and click End Turn", GameFixture.Field(Utility.mMainScreen, "mDisplayStatus"));
            Assert.True(GameFixture.MenuItem("Command", "Messages").IsActive);
        }

        [Fact]
        public void StartGameTakesTheScenarioAlliancesWhole()
        {
            mFx.Menu("File", "New Scenario");
            // These edits to the current scenario's first alliance, made before Start Game, must
            // all show up in the first alliance of mAllList afterwards.
            Alliance fed = Utility.mScenarioList.GetCurScenario().AllianceListValue.GetItem(0);
            fed.DisplayName = "United Federation";
            fed.SysOwned = 3;
            fed.CurShips = 5;
            fed.ComingShips = 2;
            mFx.Click(GameFixture.Surface(Utility.mNewScenarioScreen, "startbutton"));
            Alliance loaded = Utility.mAllList.GetItem(0);
            Assert.Equal(new object[] { "United Federation", 3, 5, 2 },
                new object[] { loaded.DisplayName, loaded.SysOwned, loaded.CurShips, loaded.ComingShips });
        }

        [Fact]
        public void NoScenariosGiveAnEmptyListAndNothingToStart()
        {
            // Every .sce file is moved into "away" so the screen finds none. The overwrite flag
            // replaces any file already at the target.
            string[] files = Directory.GetFiles("Scenarios", "*.sce");
            Directory.CreateDirectory("away");
            foreach (string f in files)
                File.Move(f, Path.Combine("away", Path.GetFileName(f)), true);
            try
            {
                Utility.mNewScenarioScreen = new NewScenarioScreen();
                mFx.Menu("File", "New Scenario");
                Assert.Empty(Box("choose").TheList);
                Assert.Empty(Box("desc").TheList);
                // With an empty list, Start Game does nothing and the screen stays at NEWGAME.
                mFx.Click(GameFixture.Surface(Utility.mNewScenarioScreen, "startbutton"));
                Assert.Equal(Utility.GameScreen.NEWGAME, Utility.mCurrentScreen);
            }
            finally
            {
                // The files go back and the screen is rebuilt even when an assert fails, so other
                // tests see the full set again.
                foreach (string f in files)
                    File.Move(Path.Combine("away", Path.GetFileName(f)), f, true);
                Utility.mNewScenarioScreen = new NewScenarioScreen();
            }
        }

        [Fact]
        public void UnreadableScenarioIsLoggedAndLeftOut()
        {
            int count = Directory.GetFiles("Scenarios", "*.sce").Length;
            // The file is truncated XML that cannot be parsed. The count taken before writing it
            // is what the list must still hold afterwards.
            File.WriteAllText("Scenarios/broken.sce", "<ScenarioItem><ScenParmValue>");
            // An NLog memory target collects Error and Fatal messages with only the message text.
            // The message for the failed load must name the file's path.
            var log = new NLog.Targets.MemoryTarget { Layout = "${message}" };
            NLog.LogManager.Configuration.AddRule(NLog.LogLevel.Error, NLog.LogLevel.Fatal, log);
            NLog.LogManager.ReconfigExistingLoggers();
            try
            {
                Utility.mNewScenarioScreen = new NewScenarioScreen();
                Assert.Equal(count, Utility.mScenarioList.GetCount());
                Assert.Equal(count, Box("choose").TheList.Count);
                Assert.Contains(log.Logs, l => l.Contains("Can't load scenario './Scenarios/broken.sce'"));
            }
            finally
            {
                // Removing the file and rebuilding the screen restores the normal scenario list
                // for later tests.
                File.Delete("Scenarios/broken.sce");
                Utility.mNewScenarioScreen = new NewScenarioScreen();
            }
        }
    }
}
