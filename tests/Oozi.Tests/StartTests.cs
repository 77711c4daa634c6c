using Xunit;

namespace Oozi.Tests
{
    [Collection("game")]
    public class StartTests
    {
        readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void WithoutTheLaunchersNumberTheGameAsksToExitOnItsFirstFrame()
        {
            Assert.True(fixture.ExitRequested);
            Assert.NotNull(UIMenu.Get);
        }

        [Fact]
        public void TheMenuReachesTheMainMenuFromTheSplashScreen()
        {
            fixture.Run(() =>
            {
                fixture.FramesUntil(() => UIMenu.Get.StateMachine.CurrentState.GetType().Name == "MainMenuState", 20);
            });
        }
    }
}
