using Fed2;
using Xunit;

namespace Fed2.Tests
{
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture mFx;
        public StartTests(GameFixture aFx) { mFx = aFx; }

        [Fact]
        public void StartLoadsContentAndShowsIntro()
        {
            Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
            Assert.NotNull(Utility.mTextureList.GetTexture2D("title"));
            Assert.NotNull(Utility.mTextureList.GetTexture2D("fedssynear"));
            Assert.True(Utility.mHelpList.GetCount() > 1);
        }
    }
}
