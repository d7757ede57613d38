/*
 * Checks the rules that start-up and the screens depend on. They cover content loading that falls
 * back to supplied defaults, texture names taken from paths, and colour swaps when textures are
 * copied. They also cover help, sprite-sheet and alliance files that fail without losing what was
 * already loaded, and battle items that copy, log and draw. Most tests build their own objects
 * from Utility's loaded lists; only the battle-item test moves the shared game into a scenario.
 * Scratch files are written to the working directory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fed2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.BribeVan;
using MidaRo.ScLib;
using Xunit;

namespace Fed2.Tests
{
    // The rules and error paths that start-up and the screens rest on.
    [Collection("game")]
    public class RulesTests
    {
        private readonly GameFixture mFx;
        /// <summary>
        /// Unlike the other classes, the constructor does not call ToIntro; only the battle-item
        /// test moves the game.
        /// </summary>
        public RulesTests(GameFixture aFx) { mFx = aFx; }

        [Fact]
        public void MissingContentFallsBackInsteadOfStopping()
        {
            // A missing texture or font yields the same fallback instance that was passed in,
            // while a name absent from the texture list gives null.
            Texture2D error = Utility.mTextureList.GetTexture2D("error");
            Assert.Same(error, new TextureItem(mFx.Game.Content, "Textures", "nosuch", error).TextureValue);
            SpriteFont font = Utility.mFontList.GetFont("Arial12");
            Assert.Same(font, new SpriteFontItem(mFx.Game.Content, "NoSuchFont", "Arial", 12, false, font).SpriteFontValue);
            Assert.Null(Utility.mTextureList.GetTexture2D("nosuch"));
        }

        [Fact]
        public void TextureNamesComeFromPathsWithEitherSeparator()
        {
            // Both / and \ separate folders, and everything from the first dot of the file name is
            // dropped, so a\b.tar.gz gives "b".
            Assert.Equal("feds", Utility.StripFrontBack("./Content/Textures/feds.xnb"));
            Assert.Equal("b", Utility.StripFrontBack("a\\b.tar.gz"));
        }

        [Fact]
        public void ShieldColoursAreSwappedExactly()
        {
            // The first pixel of each of the three shield variants must be exactly these colours.
            Color[] green = Pixels("fedssg"), yellow = Pixels("fedssy"), red = Pixels("fedssr");
            Assert.Equal(new Color(128, 255, 128), green[0]);
            Assert.Equal(new Color(192, 192, 0), yellow[0]);
            Assert.Equal(new Color(255, 128, 128), red[0]);

            // Colours not in the list are kept.
            Texture2D feds = Utility.mTextureList.GetTexture2D("feds");
            // Pixels compares whole arrays, so any pixel changed by the Magenta-to-Red swap would
            // fail the check.
            Texture2D copy = MyGraphics.CopyTexture2D(feds, feds.Bounds, new List<Color> { Color.Magenta }, new List<Color> { Color.Red });
            Assert.Equal(Pixels("feds"), Pixels(copy));
        }

        [Fact]
        public void HelpFileErrorsKeepThePagesAndReportFalse()
        {
            HelpList help = new HelpList();
            // A missing file and a file naming an unknown font both return false, and the page
            // count from the good read stays unchanged.
            Assert.True(help.ReadFile("XML/help.xml", Utility.mFontList, Utility.mTextureList));
            int pages = help.GetCount();
            Assert.False(help.ReadFile("XML/nosuch.xml", Utility.mFontList, Utility.mTextureList));
            File.WriteAllText("bad_help.xml", "<HelpList><HelpPage Key=\"A\"><PageItem Over=\"1\" Down=\"1\" Font=\"NoSuchFont\" Text=\"x\" /></HelpPage></HelpList>");
            Assert.False(help.ReadFile("bad_help.xml", Utility.mFontList, Utility.mTextureList));
            Assert.Equal(pages, help.GetCount());
            // FindLink returns -1 for an unknown page key.
            Assert.Equal(-1, help.FindLink("NoSuchPage"));
        }

        [Fact]
        public void SpriteSheetsSkipUnreadableFiles()
        {
            // A readable sheet and a truncated one go in a scratch folder. Loading adds only the
            // good sheet, whose "highlighted" frame is index 1.
            Directory.CreateDirectory("sheets");
            File.Copy("XML/checkboxstrip.xml", "sheets/goodstrip.xml", true);
            File.WriteAllText("sheets/badstrip.xml", "<SpriteSheet><Frame Name=");
            List<SpriteSheetList> sheets = new List<SpriteSheetList>();
            SpriteSheetList.LoadFromDirectory("sheets", sheets);
            Assert.Single(sheets);
            Assert.Equal(1, sheets[0].FindName("highlighted"));
            Assert.Equal(-1, sheets[0].FindName("nosuch"));
        }

        [Fact]
        public void AllianceAndPlayerListsKeepTheirPlayersThroughFilesAndXml()
        {
            // The list is built from the first scenario's alliances. Reading an empty file returns
            // false and leaves both alliances in place.
            AllianceList alliances = new AllianceList(Utility.mScenarioList.GetItem(0).AllianceListValue);
            File.WriteAllText("empty.xml", "");
            Assert.False(alliances.ReadFile("empty.xml"));
            Assert.Equal(2, alliances.GetCount());

            PlayerList players = alliances.GetItem(0).PlList;
            // AddPlayer returns the new player, whose ToString shows a message count of 0. The XML
            // round trip keeps both names in order.
            Player added = players.AddPlayer(Player.SideColor.BLUE, "Support Force", "c", Player.AiType.NORMAL);
            Assert.Contains("Msg Cnt=0", added.ToString());
            PlayerList back = players.FromXML(players.ToXML());
            Assert.Equal(new[] { "Federation", "Support Force" }, back.TheList.Select(p => p.Name));
        }

        [Fact]
        public void BattleItemsCopyLogAndPlaceTheirFire()
        {
            mFx.ToIntro();
            mFx.StartScenario("Border Patrol");
            // CreateKlgRetreat on a sample unit sets mIntArg3 to -100, and the copy constructor
            // keeps that value.
            AnimItem retreat = new AnimItem();
            retreat.CreateKlgRetreat(UnitItem.BuildSample(1));
            Assert.Equal(-100, GameFixture.Field(new AnimItem(retreat), "mIntArg3"));

            // Each sample targets the one below it; items that target each other still log.
            RoundItem a = RoundItem.BuildSample(3), b = a.TargetValue;
            Assert.Equal(1, b.TargetValue.ImpulseValue);
            // Pointing b back at a makes a cycle. The detailed log must still finish with the end
            // marker and a newline.
            b.TargetValue = a;
            Assert.EndsWith("End of RoundItem" + System.Environment.NewLine,
                a.LogitDetailToString(NLog.LogLevel.Info, "", "", IdLibrary.LogDocDepth.MAX));

            // Only an item that fires this impulse draws a beam: b (impulse 2) holds a target
            // but waits.
            RoundList rounds = new RoundList();
            rounds.AddItem(b);
            // The added item targets b. At impulse 1, StartImpulse builds two vertices, the two
            // ends of a single beam.
            rounds.AddItem(new RoundItem(1, 1, 1, UnitItem.BuildSample(1), b, -1));
            rounds.CurImpulseValue = 1;
            rounds.StartImpulse();
            Assert.Equal(2, ((VertexPositionColor[])GameFixture.Field(rounds, "mVertices")).Length);
        }

        private static Color[] Pixels(string aName) { return Pixels(Utility.mTextureList.GetTexture2D(aName)); }

        /// <summary>
        /// GetData fills the array row by row, so the pixel at (x, y) sits at index y * Width + x.
        /// </summary>
        private static Color[] Pixels(Texture2D aTx)
        {
            Color[] pixels = new Color[aTx.Width * aTx.Height];
            aTx.GetData(pixels);
            return pixels;
        }
    }
}
