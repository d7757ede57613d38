/*
 * Exercises the shared UI library inside the live game held by GameFixture. Each test drives a
 * widget either through the fixture's mouse helpers or by calling its NewMouseLoc, ClearExisting,
 * GetMouseArea and MouseClick methods directly, then checks the widget's state or the pixels it
 * renders. Rendered checks read back a frame from mFx.Render, indexed as 1280 pixels per row, and
 * look for green highlight text or for any non-black pixel. Widgets borrowed from real screens,
 * such as the menu bar and the message screen's OK button, are left as found, because every test
 * in the "game" collection shares the fixture and its screens.
 */
using System;
using System.Linq;
using Fed2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;
using MidaRo.ScLib;
using Xunit;

namespace Fed2.Tests
{
    // The library's parts as every screen uses them: the game's menu bar, text buttons, select
    // boxes, image buttons and titles.
    [Collection("game")]
    public class LibraryTests
    {
        private readonly GameFixture mFx;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from the intro screen.
        /// Tests in the "game" collection share this one fixture and run one at a time.
        /// </summary>
        public LibraryTests(GameFixture aFx) { mFx = aFx; mFx.ToIntro(); }

        [Fact]
        public void MenuHoverDropsTheListAndLeavingCollapsesIt()
        {
            DropMenuList file = GameFixture.MenuList("File");
            // Hovering over the centre of the header expands the list and paints the header green.
            mFx.MoveTo(file.Header.Rect.Center.X, file.Header.Rect.Center.Y);
            Assert.True(file.IsExpanded);
            Assert.Equal(Color.Green, file.Header.TextColor);

            DropMenuItem exit = file.GetDropMenuDesc("Exit");
            // Moving onto an item keeps the list open and moves the green highlight from the
            // header to the item.
            mFx.MoveTo(exit.Rect.Center.X, exit.Rect.Center.Y);
            Assert.True(file.IsExpanded);
            Assert.Equal(Color.Green, exit.TextColor);
            Assert.NotEqual(Color.Green, file.Header.TextColor);

            // The point (600, 500) lies outside both the bar and the open list, so moving there
            // collapses the list and clears the item's highlight.
            mFx.MoveTo(600, 500);
            Assert.False(file.IsExpanded);
            Assert.NotEqual(Color.Green, exit.TextColor);

            // A screen handed the bar highlights and clears it as the bar does.
            Utility.mIntroScreen.NewMouseLoc(Utility.mMenuBar, 0, -2);
            Assert.True(file.IsExpanded);
            Utility.mIntroScreen.ClearExisting(Utility.mMenuBar, 0, -2);
            Assert.False(file.IsExpanded);
        }

        [Fact]
        public void MenuClickGivesOnlyActiveCommands()
        {
            // Messages is inactive while the intro is showing, so choosing it leaves the intro
            // current, but the click still closes the Command list.
            DropMenuItem messages = GameFixture.MenuItem("Command", "Messages");
            Assert.False(messages.IsActive);
            mFx.Menu("Command", "Messages");
            Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
            Assert.False(GameFixture.MenuList("Command").IsExpanded);

            DropMenuList command = GameFixture.MenuList("Command");
            mFx.MoveTo(command.Header.Rect.Center.X, command.Header.Rect.Center.Y);
            // x is the header index that GetMouseArea reports for the hovered Command list. The
            // asserts pin what GetCommand returns for the second argument 0 (null), 1
            // ("debugview") and -2 (empty), and for the pair (-1, -1) (null).
            int x, y;
            Utility.mMenuBar.GetMouseArea(Utility.mouseStateCurrent, out x, out y);
            Assert.Null(Utility.mMenuBar.GetCommand(x, 0));
            Assert.Equal("debugview", Utility.mMenuBar.GetCommand(x, 1));
            Assert.Equal("", Utility.mMenuBar.GetCommand(x, -2));
            Assert.Null(Utility.mMenuBar.GetCommand(-1, -1));
        }

        [Fact]
        public void ButtonHighlightsMovesAndResizesToItsText()
        {
            // The button belongs to the shared message screen, so the test ends by restoring its
            // "OK" text and its original position.
            MyButton ok = (MyButton)GameFixture.Surface(Utility.mMessageScreen, "okbutton");
            Rectangle before = ok.ScreenAreaValue;
            // MoveTo changes only X and Y; width and height stay as they were.
            ok.MoveTo(100, 200);
            Assert.Equal(new Rectangle(100, 200, before.Width, before.Height), ok.ScreenAreaValue);
            // SetText re-measures the width for the longer label but keeps the left edge at 100.
            ok.SetText("A much longer label");
            Assert.True(ok.ScreenAreaValue.Width > before.Width);
            Assert.Equal(100, ok.ScreenAreaValue.X);

            // ClearExisting runs first so the normal render starts unhighlighted whatever state
            // was left before. NewMouseLoc(0) then highlights the button, which draws its text
            // green.
            ok.ClearExisting(0, 0);
            Color[] normal = mFx.Render(b => ok.Draw(null, b));
            ok.NewMouseLoc(0);
            Color[] hover = mFx.Render(b => ok.Draw(null, b));
            Assert.Contains(hover, c => c == Color.Green);
            Assert.DoesNotContain(normal, c => c == Color.Green);
            ok.ClearExisting(0, 0);
            ok.SetText("OK");
            ok.MoveTo(before.X, before.Y);
        }

        [Fact]
        public void SelectBoxChecksOneItemAndScrolls()
        {
            // The arrows and the check box are built from texture strips plus their strip XML, and
            // the box is built standalone in a 400x200 area at (50, 100), so no screen is touched.
            MyImageButton up = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("uparrow"), "uparrowstrip.xml");
            MyImageButton down = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("downarrow"), "downarrowstrip.xml");
            MyImageButton check = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");
            SelectBox box = new SelectBox("box", up, down, 3, check, Utility.GetArialBoldFont(3),
                Color.Yellow, Color.Gray, new Rectangle(50, 100, 400, 200));
            // Twenty items are added with only item 0 checked. PlacePieces is called after the
            // adds so the rectangles used below are set.
            for (int i = 0; i < 20; i++)
                box.AddNewItem("Item " + i, i == 0, true);
            box.PlacePieces();

            int code;
            // At feeds the check box centre to GetMouseArea, which yields code 2. MouseClick
            // returns that row and moves the check from item 0 to item 2.
            box.GetMouseArea(At(box.GetItem(2).CheckBox.ScreenAreaValue.Center), out code);
            Assert.Equal(2, box.MouseClick(code));
            Assert.True(box.GetItem(2).CheckBox.IsHighlighted);
            Assert.False(box.GetItem(0).CheckBox.IsHighlighted);

            // The item below the last row shown can't be hit until the list scrolls.
            int shown = box.TheList.Count(i => box.ScreenAreaValue.Contains(i.Rect));
            Assert.InRange(shown, 1, 19);
            // A point 10 pixels in from the bottom-right corner is taken as the down arrow.
            // MouseClick returns a negative code for it rather than a row index.
            Point downArrow = new Point(box.ScreenAreaValue.Right - 10, box.ScreenAreaValue.Bottom - 10);
            box.GetMouseArea(At(downArrow), out code);
            Assert.True(box.MouseClick(code) < 0);
            // After one click down, the previously hidden row can be hit and item 1 sits at the
            // box top, so one click scrolls exactly one row.
            box.GetMouseArea(At(box.GetItem(shown).CheckBox.ScreenAreaValue.Center), out code);
            Assert.Equal(shown, code);
            Assert.Equal(box.GetItem(1).Rect.Y, box.ScreenAreaValue.Y);

            // Two clicks up after one step down still leave item 0 at the top, so scrolling stops
            // at the first row.
            Point upArrow = new Point(box.ScreenAreaValue.Right - 10, box.ScreenAreaValue.Y + 10);
            box.GetMouseArea(At(upArrow), out code);
            box.MouseClick(code);
            box.MouseClick(code);
            Assert.Equal(box.GetItem(0).Rect.Y, box.ScreenAreaValue.Y);
        }

        [Fact]
        public void SelectItemKeepsItsLookWhenRetextedOrCopiedAndItemsWriteXml()
        {
            MyImageButton check = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");
            // AlignTo places the item in a 500x40 strip at (300, 400). Set then replaces the text
            // and passes the item's own check box back in.
            SelectItem item = new SelectItem("Border Patrol", check, Rectangle.Empty, Utility.GetArialBoldFont(3), Color.Yellow);
            item.AlignTo(300, 400, 500, 40);
            item.Set("Halkan Alliance", item.CheckBox);
            SelectItem copy = new SelectItem(item);
            // The copy is drawn instead of the item, so the copy constructor must keep both
            // position and text. Pixel i lies at column i % 1280 and row i / 1280. Some text must
            // appear right of the check box plus a 10-pixel gap, and nothing may fall outside rows
            // 400 to 439.
            Color[] pixels = mFx.Render(b => copy.Draw(null, b));
            int[] lit = Enumerable.Range(0, 1280 * 800).Where(i => pixels[i] != Color.Black).ToArray();
            Assert.Contains(lit, i => i % 1280 > 300 + check.Width + 10);
            Assert.All(lit, i => Assert.InRange(i / 1280, 400, 439));

            // The XML round trips must keep the item's description and the menu item's command.
            Assert.Equal("Halkan Alliance", new SelectItem().FromXML(copy.ToXML()).Desc);
            DropMenuItem exit = GameFixture.MenuItem("File", "Exit");
            Assert.Equal("exit", new DropMenuItem().FromXML(exit.ToXML()).Command);
        }

        [Fact]
        public void ImageButtonDrawsFrameOneWhileHighlighted()
        {
            // The strip holds frames side by side, each button.Width wide. Sampling the middle of
            // the top row in frame 0 and in frame 1 must give different colours, or the later
            // checks could not tell the frames apart.
            Texture2D strip = Utility.mTextureList.GetTexture2D("CheckBox");
            MyImageButton button = new MyImageButton(new Vector2(300, 300), strip, "checkboxstrip.xml");
            Color[] frames = new Color[strip.Width * strip.Height];
            strip.GetData(frames);
            Color frame0 = frames[button.Width / 2], frame1 = frames[button.Width + button.Width / 2];
            Assert.NotEqual(frame0, frame1);

            // Drawn at (300, 300), the centre pixel shows frame 0 normally, frame 1 after
            // NewMouseLoc(0), and frame 0 again after ClearExisting.
            Point centre = button.ScreenAreaValue.Center;
            Assert.Equal(frame0, mFx.Render(b => button.Draw(null, b))[centre.Y * 1280 + centre.X]);
            button.NewMouseLoc(0);
            Assert.Equal(frame1, mFx.Render(b => button.Draw(null, b))[centre.Y * 1280 + centre.X]);
            button.ClearExisting(0, 0);
            Assert.Equal(frame0, mFx.Render(b => button.Draw(null, b))[centre.Y * 1280 + centre.X]);
        }

        [Fact]
        public void TitleIsCentredAcrossItsWidthWithItsTopAtY()
        {
            // With 800 and 120 passed in, the lit pixels' horizontal midpoint must lie within 5 of
            // 400. The top lit row is the smallest index divided by 1280, and it must fall within
            // 20 rows below 120. A default Title draws nothing at all.
            Title title = new Title(Utility.GetArialBoldFont(5), 800, 120, "Federation", Color.White);
            Color[] pixels = mFx.Render(b => title.Draw(null, b));
            int[] cols = Enumerable.Range(0, 1280 * 800).Where(i => pixels[i] != Color.Black).ToArray();
            int left = cols.Min(i => i % 1280), right = cols.Max(i => i % 1280), top = cols.Min() / 1280;
            Assert.InRange((left + right) / 2, 395, 405);
            Assert.InRange(top, 120, 140);
            Assert.Equal(0, mFx.Render(b => new Title().Draw(null, b)).Count(c => c != Color.Black));
        }

        /// <summary>
        /// Builds a mouse state at a point with the wheel at 0 and every button released, so a
        /// position can go straight to GetMouseArea.
        /// </summary>
        private static MouseState At(Point aPoint)
        {
            return new MouseState(aPoint.X, aPoint.Y, 0, ButtonState.Released, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }
    }
}
