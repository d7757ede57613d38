using System;
using System.IO;
using System.Reflection;
using Fed2;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;
using Xunit;

// One Game1 for the whole run, started the way Program starts it but stepped frame by frame;
// the tests run under xvfb-run with ALSOFT_DRIVERS=null. The mouse is fed through Utility's
// mouse states and Game1's own move and click handlers.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fed2.Tests
{
    public class GameFixture : IDisposable
    {
        public Game1 Game { get; }

        public GameFixture()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Game = new Game1();
            Game.RunOneFrame();
        }

        public void Dispose() { Game.Dispose(); }

        // Moves the mouse to (x,y) as Game1.GetInput does after a new mouse state.
        public void MoveTo(int aX, int aY)
        {
            Utility.mouseStatePrevious = Utility.mouseStateCurrent;
            Utility.mouseStateCurrent = new MouseState(aX, aY, 0, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            SurfaceItem area;
            int x, y;
            Game.GetMouseArea(out area, out x, out y);
            if (Utility.mCurrentArea != area || Utility.mCurrentX != x || Utility.mCurrentY != y)
                Game.HandleMouseMove(area, x, y);
        }

        // Moves to (x,y) and clicks there.
        public void Click(int aX, int aY)
        {
            MoveTo(aX, aY);
            typeof(Game1).GetMethod("HandleMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Game, null);
        }

        // Opens the menu list with the given header and clicks its item.
        public void MenuCommand(string aHeader, string aItem)
        {
            Game.HandleMenuBarClick(Utility.mMenuBar); // closes any open list
            ClickMenu(aHeader, aItem);
        }

        public void ClickMenu(string aHeader, string aItem)
        {
            var pos = MenuItemCentre(aHeader, aItem);
            MoveTo(pos.X, pos.Y);
            Click(pos.X, pos.Y);
        }

        public static Microsoft.Xna.Framework.Point MenuItemCentre(string aHeader, string aItem)
        {
            var lists = (System.Collections.Generic.List<DropMenuList>)typeof(DropMenuBar)
                .GetField("mTheList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Utility.mMenuBar);
            foreach (DropMenuList list in lists)
            {
                if (list.Header.Desc != aHeader) continue;
                if (aItem == null) return list.Header.Rect.Center;
                return list.GetDropMenuDesc(aItem).Rect.Center;
            }
            throw new ArgumentException(aHeader);
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
