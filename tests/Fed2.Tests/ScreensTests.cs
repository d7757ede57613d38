/*
 * Tests the game's screens against one shared running game. The fixture constructor returns the
 * game to the intro screen before each test. Tests drive the menu bar and mouse through
 * GameFixture helpers, then read the static state in Utility, sometimes reaching private fields by
 * name. The two exit tests instead start a separate copy of the program under a virtual X display
 * and expect it to end by itself.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Fed2;
using Microsoft.Xna.Framework.Media;
using MidaRo.BribeVan;
using Xunit;

namespace Fed2.Tests
{
    // Start, the menu bar on each screen, About, Instructions, and the ways out.
    [Collection("game")]
    public class ScreensTests
    {
        private readonly GameFixture mFx;
        /// <summary>
        /// xUnit builds a new instance for each test, so ToIntro runs before every test; tests in
        /// the "game" collection share the fixture and don't run in parallel.
        /// </summary>
        public ScreensTests(GameFixture aFx) { mFx = aFx; mFx.ToIntro(); }

        [Fact]
        public void StartShowsTheIntroWithMusicAndTheMenuBar()
        {
            Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // Assert.Same requires the intro background to be the very texture object stored under
            // "title".
            Assert.Same(Utility.mTextureList.GetTexture2D("title"), GameFixture.Field(Utility.mIntroScreen, "mBackImage"));
            // Each expected name is looked up and its header's Desc compared in order, so "---"
            // must exist as a header like the others.
            Assert.Equal(new[] { "File", "Command", "Help", "---", "End Turn" },
                new[] { "File", "Command", "Help", "---", "End Turn" }.Select(h => GameFixture.MenuList(h).Header.Desc));
            // Ship and planet pictures are derived at start-up from the loaded ones.
            Assert.NotNull(Utility.mTextureList.GetTexture2D("klgpsrmid"));
            Assert.NotNull(Utility.mTextureList.GetTexture2D("gaiafar"));
        }

        [Fact]
        public void EachScreenActivatesOnlyItsCommands()
        {
            Assert.True(GameFixture.MenuItem("File", "New Scenario").IsActive);
            Assert.False(GameFixture.MenuItem("Command", "Messages").IsActive);
            Assert.False(GameFixture.MenuList("End Turn").Header.IsActive);

            mFx.Menu("File", "New Scenario");
            Assert.Equal(Utility.GameScreen.NEWGAME, Utility.mCurrentScreen);
            Assert.False(GameFixture.MenuItem("File", "New Scenario").IsActive);
            Assert.True(GameFixture.MenuItem("Help", "About").IsActive);

            // New Scenario is inactive on this screen, so choosing it again must leave the screen
            // at NEWGAME.
            mFx.Menu("File", "New Scenario");
            Assert.Equal(Utility.GameScreen.NEWGAME, Utility.mCurrentScreen);
        }

        [Fact]
        public void AboutShowsVersionAndCopyright()
        {
            mFx.Menu("Help", "About");
            Assert.Equal(Utility.GameScreen.ABOUT, Utility.mCurrentScreen);
            Assert.StartsWith("Version ", (string)GameFixture.Field(Utility.mAboutScreen, "mVersionString"));
            Assert.StartsWith("Copyright", AboutScreen.COPYRIGHT);
        }

        [Fact]
        public void InstructionsFollowLinksBetweenPages()
        {
            mFx.Menu("Help", "Instructions");
            Assert.Equal(Utility.GameScreen.INSTRUC, Utility.mCurrentScreen);
            HelpPage page = (HelpPage)GameFixture.Field(Utility.mInstrucScreen, "mCurHelpPage");
            Assert.Equal(Utility.mHelpList.GetItem(0).Key, page.Key);

            // Takes the first item with a non-empty link; First throws if the page has none.
            PageItem link = Enumerable.Range(0, page.GetCount()).Select(page.GetItem).First(i => i.Link.Length > 0);
            mFx.Click(link.ItemRect.Center);
            HelpPage next = (HelpPage)GameFixture.Field(Utility.mInstrucScreen, "mCurHelpPage");
            Assert.Equal(link.Link, next.Key);

            // A link to a page that doesn't exist leaves the page as it is.
            PageItem back = Enumerable.Range(0, next.GetCount()).Select(next.GetItem).First(i => i.Link.Length > 0);
            string target = back.Link;
            // The link is changed only for this click and put back before the assertion, so later
            // tests see the page as it was.
            back.Link = "NoSuchPage";
            mFx.Click(back.ItemRect.Center);
            back.Link = target;
            Assert.Same(next, GameFixture.Field(Utility.mInstrucScreen, "mCurHelpPage"));
        }

        [Fact]
        public void EscapeEndsTheProgram()
        {
            Assert.Equal(0, RunGame("xdotool keydown Escape; sleep 0.3; xdotool keyup Escape"));
        }

        [Fact]
        public void FileExitEndsTheProgram()
        {
            // Hovers the File header at (30,15), then moves down and clicks at (30,70) in the
            // opened list, in window pixels.
            Assert.Equal(0, RunGame("mv 30 15; mv 30 70; click 30 70"));
        }

        // Starts the program on a display of its own, clicks into its window, runs aInput
        // (xdotool, positions in the window) and gives 0 once the program has ended by itself.
        private static int RunGame(string aInput)
        {
            // mv stops one pixel short and then moves one pixel relative, so the program sees
            // motion that ends on the target. The click at (600,500) puts focus in the window
            // after four seconds of start-up. The loop checks with kill -0 every half second, 40
            // times (about 20 s), exits 0 once the process is gone, and otherwise kills it and
            // exits 1.
            string script =
                "mv() { xdotool mousemove --window $W $(($1-1)) $(($2-1)); xdotool mousemove_relative 1 1; sleep 0.5; }; " +
                "click() { mv $1 $2; xdotool mousedown 1; sleep 0.2; xdotool mouseup 1; sleep 0.5; }; " +
                "dotnet Fed2.dll & P=$!; W=$(xdotool search --sync --pid $P | head -1); sleep 4; " +
                "click 600 500; " + aInput + "; " +
                "for i in $(seq 40); do kill -0 $P 2>/dev/null || exit 0; sleep 0.5; done; kill $P; exit 1";
            var info = new ProcessStartInfo("xvfb-run") { WorkingDirectory = AppContext.BaseDirectory };
            // -a takes a free display number and -s gives the X server a 1400x1000 screen at
            // 24-bit colour; ArgumentList passes the script as one argument without extra quoting.
            foreach (string arg in new[] { "-a", "-s", "-screen 0 1400x1000x24", "bash", "-c", script })
                info.ArgumentList.Add(arg);
            using (Process p = Process.Start(info))
            {
                // 90 s leaves room for start-up, the input and the script's own 20 s wait.
                Assert.True(p.WaitForExit(90000));
                return p.ExitCode;
            }
        }
    }
}
