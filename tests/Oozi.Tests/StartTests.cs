using IndieEngine;
using Microsoft.Xna.Framework.Input;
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
            // On PC the keyboard is the main controller from the start, so no "press start" is asked.
            Assert.Equal(new[] { "SplashScreenState", "WaitForMenuReadyState", "LoadingSaveState", "MainMenuState" }, fixture.StartStates);
        }

        [Fact]
        public void ANewGameOverASaveLoadsTheFirstStoryLevel()
        {
            fixture.Run(() =>
            {
                MainMenu();
                NewGame();
                // The new game asks before it overwrites the save (Left wraps to yes).
                Press(Keys.Down, Keys.Down, Keys.Enter);
                At("ConfirmOverwriteState");
                Press(Keys.Left, Keys.Enter);
                At("ChooseDifficultyState");
                Press(Keys.Down, Keys.Down, Keys.Enter);
                // The intro movie plays and the first level loads.
                LoadingScreen("Level_0101");
                Assert.False(fixture.Game.IsArcade);
            });
        }

        [Fact]
        public void AnOptionsChangeIsStoredInTheSaveFileAndReadBackAtTheNextStart()
        {
            fixture.Run(() =>
            {
                MainMenu();
                bool bloom = Configuration.BloomEnabled;
                Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                At("OptionsState");
                // Sound volume: ten steps left empty the bar, three right set 0.3; then bloom (fourth) toggles.
                Press(Keys.Down);
                for (int i = 0; i < 10; i++)
                {
                    Press(Keys.Left);
                }
                Press(Keys.Right, Keys.Right, Keys.Right, Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Escape);
                At("MainMenuState");

                // The next start, as TheGame's constructor reads the save.
                SoundModule.Get.UserSoundVolume = 1;
                Configuration.BloomEnabled = bloom;
                fixture.LoadSave();
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(fixture.SaveFolder, "OoziEarthAdventure", "save.txt")));
                Assert.Equal(0.3f, SoundModule.Get.UserSoundVolume, 3);
                Assert.Equal(!bloom, Configuration.BloomEnabled);
            });
        }

        [Fact]
        public void TheStoryLevelChoiceStartsTheChosenLevel()
        {
            fixture.Run(() =>
            {
                MainMenu();
                fixture.Game.GameState.StoryModeLevel = 3;
                NewGame();
                Press(Keys.Down, Keys.Enter);
                // The choice opens on the furthest level reached (the fourth); one to the left is the third.
                At("NewStoryChoiceState");
                Press(Keys.Left, Keys.Enter);
                LoadingScreen("Level_0103");
                Assert.False(fixture.Game.IsArcade);
            });
        }

        [Fact]
        public void TheChallengeChoiceStartsTheChosenChallenge()
        {
            fixture.Run(() =>
            {
                MainMenu();
                fixture.Game.GameState.ArcadeLevelsUnlocked = 1;
                fixture.Game.GameState.ChallengesUnlocked[1] = true;
                Press(Keys.Down, Keys.Enter);
                At("ChooseModeState");
                Press(Keys.Down, Keys.Down, Keys.Enter);
                // The list opens on the first challenge; the second is Ch_Level_03.
                At("LevelChoiceState");
                Press(Keys.Down, Keys.Enter);
                LoadingScreen("Ch_Level_03");
            });
        }

        [Fact]
        public void TheArcadeChoiceStartsTheChosenLevel()
        {
            fixture.Run(() =>
            {
                MainMenu();
                fixture.Game.GameState.ArcadeLevelsUnlocked = 7;
                Press(Keys.Down, Keys.Enter);
                At("ChooseModeState");
                Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                // Arcade levels leave out each world's sixth story level: the seventh is Level_0202.
                At("ArcadeChoiceState");
                Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                LoadingScreen("Level_0202");
                Assert.True(fixture.Game.IsArcade);
            });
        }

        /// <summary>
        /// Back to the main menu by the game's own path, ready for keys. The pointer rests in a
        /// corner, away from the items it would hover (a level in play keeps it pinned).
        /// </summary>
        void MainMenu()
        {
            UIMenu old = UIMenu.Get;
            fixture.Game.ReturnToMainMenu();
            InputModule.Get.MouseControl.PinMouse = false;
            Mouse.SetPosition(0, 0);
            fixture.FramesUntil(() => UIMenu.Get != old);
            At("MainMenuState");
        }

        /// <summary>
        /// From the main menu, over a save already started, to the choice of continuing or a new game.
        /// </summary>
        void NewGame()
        {
            fixture.Game.GameState.GameEverStarted = true;
            Press(Keys.Down, Keys.Enter);
            At("ChooseModeState");
            Press(Keys.Down, Keys.Enter);
            At("NewGameState");
        }

        /// <summary>
        /// Waits for the menu state and a second in it, by which its elements are shown and take keys.
        /// </summary>
        void At(string state)
        {
            fixture.FramesUntil(() => UIMenu.Get.StateMachine.CurrentState.GetType().Name == state && UIMenu.Get.StateMachine.TimeInActiveState > 1, 10);
        }

        void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                fixture.Tap(key);
            }
        }

        /// <summary>
        /// The requested level's load reaches its loading screen. The test ends the load there (a
        /// level without a map would leave the game loading) and goes back to the main menu.
        /// </summary>
        void LoadingScreen(string level)
        {
            TheGame game = fixture.Game;
            fixture.FramesUntil(() => game.gameScreenLoading.Visible, 10);
            Assert.True(game.IsLoading);
            Assert.Equal(game.FindLevelIndex(level), game.LevelIndex);
            game.gameScreenLoading.Enabled = game.gameScreenLoading.Visible = false;
            game.IsLoading = false;
            game.ReturnToMainMenu();
            fixture.Frame();
        }
    }
}
