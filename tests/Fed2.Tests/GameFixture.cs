using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Fed2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;
using Xunit;

// One Game1 for the whole run, built and loaded the way Program starts it (RunOneFrame runs
// Initialize and LoadContent); the tests run under xvfb-run with ALSOFT_DRIVERS=null. The mouse
// is fed through Utility's mouse states into Game1's own area, move and click handlers.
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

        // Back on the intro screen with nothing under the mouse.
        public void ToIntro()
        {
            Utility.mMenuBar.ClearAllExisting();
            Utility.mCurrentScreen = Utility.GameScreen.INTRO;
            Utility.mIntroScreen.EnterScreen();
            MoveTo(-10, -10);
        }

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

        public void Click(int aX, int aY)
        {
            MoveTo(aX, aY);
            typeof(Game1).GetMethod("HandleMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Game, null);
        }

        public void Click(Point aPoint) { Click(aPoint.X, aPoint.Y); }

        public void Click(SurfaceItem aItem) { Click(aItem.ScreenAreaValue.Center); }

        // Hovers the menu header, then clicks the item in its dropped list.
        public void Menu(string aHeader, string aItem)
        {
            DropMenuList list = MenuList(aHeader);
            MoveTo(list.Header.Rect.Center.X, list.Header.Rect.Center.Y);
            Click(list.GetDropMenuDesc(aItem).Rect.Center);
        }

        public static DropMenuList MenuList(string aHeader)
        {
            var lists = (List<DropMenuList>)Field(Utility.mMenuBar, "mTheList");
            return lists.Find(l => l.Header.Desc == aHeader);
        }

        public static DropMenuItem MenuItem(string aHeader, string aItem)
        {
            return MenuList(aHeader).GetDropMenuDesc(aItem);
        }

        public static object Field(object aObj, string aName)
        {
            for (Type t = aObj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(aName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null) return f.GetValue(aObj);
            }
            throw new ArgumentException(aName);
        }

        // The screen's surface with the given name.
        public static SurfaceItem Surface(BaseScreen aScreen, string aName)
        {
            return ((List<SurfaceItem>)Field(aScreen, "mSurfaces")).Find(s => s.NameValue == aName);
        }

        // What Game1.Update does each frame once input is handled.
        public void Step(int aCount = 1)
        {
            for (int i = 0; i < aCount; i++)
                Game.PerformUpdates(new GameTime());
        }

        // Steps until aDone holds, waiting out the battle's impulse pacing; false if it never does.
        public bool StepUntil(Func<bool> aDone, int aMaxSteps = 3000)
        {
            for (int i = 0; i < aMaxSteps && !aDone(); i++)
            {
                Step();
                if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.START_IMPULSE)
                    System.Threading.Thread.Sleep(20);
            }
            return aDone();
        }

        // File > New Scenario, check the scenario with that title, Start Game.
        public void StartScenario(string aTitle)
        {
            Menu("File", "New Scenario");
            var box = (SelectBox)Surface(Utility.mNewScenarioScreen, "choose");
            int idx = box.TheList.FindIndex(i => i.Desc.StartsWith(aTitle));
            Click(box.GetItem(idx).CheckBox);
            Click(Surface(Utility.mNewScenarioScreen, "startbutton"));
        }

        // From a started scenario through turn start and its messages to the orders phase.
        public void ToOrders()
        {
            Assert.True(StepUntil(() => Utility.mCurrentScreen == Utility.GameScreen.MESSAGE
                || Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS_S));
            if (Utility.mCurrentScreen == Utility.GameScreen.MESSAGE)
                Click(Surface(Utility.mMessageScreen, "okbutton"));
            Assert.True(StepUntil(() => Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS));
        }

        // Draws with aDraw into a black target of the client's size and returns its pixels.
        public Color[] Render(Action<SpriteBatch> aDraw)
        {
            GraphicsDevice gd = Game.GraphicsDevice;
            using (var target = new RenderTarget2D(gd, 1280, 800))
            using (var batch = new SpriteBatch(gd))
            {
                gd.SetRenderTarget(target);
                gd.Clear(Color.Black);
                batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                aDraw(batch);
                batch.End();
                gd.SetRenderTarget(null);
                Color[] pixels = new Color[1280 * 800];
                target.GetData(pixels);
                return pixels;
            }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
