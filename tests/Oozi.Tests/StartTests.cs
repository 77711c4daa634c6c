using IndieEngine;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Oozi.Tests
{
    [Collection("game")]
    public class StartTests : GameTest
    {
        public StartTests(GameFixture fixture)
            : base(fixture)
        {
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
        public void ANewGameOnEasyOverASavePlaysTheFirstStoryLevelsEasyMap()
        {
            fixture.Run(() =>
            {
                TheGame game = fixture.Game;
                fixture.MainMenu();
                NewGame();
                // The new game asks before it overwrites the save (Left wraps to yes).
                fixture.Press(Keys.Down, Keys.Down, Keys.Enter);
                fixture.At("ConfirmOverwriteState");
                fixture.Press(Keys.Left, Keys.Enter);
                fixture.At("ChooseDifficultyState");
                // The popup opens on normal; easy is the first choice.
                fixture.Press(Keys.Up, Keys.Enter);
                // The intro movie plays and the first level loads from its easy-mode map.
                fixture.Play();
                Assert.Equal("Casual/Level_0101_Cas", game.level.levelName);
                Assert.Equal("Level_0101", game.level.originalLevelName);
                Assert.True(game.GameState.IsEasy);
                Assert.False(game.IsArcade);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => game.level.activedCheckPoint.id == 11, 15, Step);
                fixture.Hold();
                game.GameState.IsEasy = false;
            });
        }

        [Fact]
        public void AnOptionsChangeIsStoredInTheSaveFileAndReadBackAtTheNextStart()
        {
            fixture.Run(() =>
            {
                fixture.MainMenu();
                bool bloom = Configuration.BloomEnabled;
                fixture.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                fixture.At("OptionsState");
                // Sound volume: ten steps left empty the bar, three right set 0.3; then bloom (fourth) toggles.
                fixture.Press(Keys.Down);
                for (int i = 0; i < 10; i++)
                {
                    fixture.Press(Keys.Left);
                }
                fixture.Press(Keys.Right, Keys.Right, Keys.Right, Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Escape);
                fixture.At("MainMenuState");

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
        public void TheFifthLevelOfEachWorldChosenInTheStoryChoiceIsPlayedToItsEndAndUnlocksItsChallengesAndArcadeLevel()
        {
            fixture.Run(() =>
            {
                TheGame game = fixture.Game;
                for (int world = 1; world <= 4; world++)
                {
                    string name = "Level_0" + world + "05";
                    int index = game.FindLevelIndex(name), group = 11 * (world - 1);
                    fixture.MainMenu();
                    game.GameState.StoryModeLevel = index;
                    game.GameState.ArcadeLevelsUnlocked = 0;
                    game.GameState.ChallengesUnlocked[4 + group] = game.GameState.ChallengesUnlocked[10 + group] = false;
                    NewGame();
                    fixture.Press(Keys.Down, Keys.Enter);
                    // The choice opens on the furthest level reached.
                    fixture.At("NewStoryChoiceState");
                    fixture.Press(Keys.Enter);
                    fixture.Play();
                    Assert.Equal(name, game.level.levelName);
                    Assert.Equal(world, game.level.WorldNumber);
                    fixture.RunToTheEnd();
                    Assert.Equal(5, game.level.secretStarsCollected);

                    // The next key goes on to the world's sixth level, the boss level, saving
                    // first: the fifth level's challenge, the one its five secret stars unlock and
                    // the arcade levels up to it (one story level a world is left out) are in the
                    // save.
                    fixture.Tap(Keys.Enter);
                    fixture.FramesUntil(() => game.IsLoading, 10);
                    fixture.Play();
                    Assert.Equal("Level_0" + world + "06", game.level.levelName);
                    GameState saved = fixture.LoadSave();
                    Assert.True(saved.ChallengesUnlocked[4 + group]);
                    Assert.True(saved.ChallengesUnlocked[10 + group]);
                    Assert.Equal(index + 1 - (world - 1), saved.ArcadeLevelsUnlocked);
                    Assert.Equal(5, saved.StoryStarsObtained[index]);
                    Assert.Equal(index + 1, saved.StoryModeLevel);
                }
            });
        }

        [Fact]
        public void TheChallengeChoiceStartsTheChosenChallenge()
        {
            fixture.Run(() =>
            {
                fixture.MainMenu();
                fixture.Game.GameState.ArcadeLevelsUnlocked = 1;
                fixture.Game.GameState.ChallengesUnlocked[1] = true;
                fixture.Press(Keys.Down, Keys.Enter);
                fixture.At("ChooseModeState");
                fixture.Press(Keys.Down, Keys.Down, Keys.Enter);
                // The list opens on the first challenge; the second is Ch_Level_03.
                fixture.At("LevelChoiceState");
                fixture.Press(Keys.Down, Keys.Enter);
                fixture.Play();
                Assert.Equal(fixture.Game.FindLevelIndex("Ch_Level_03"), fixture.Game.LevelIndex);
                Assert.Equal("Ch_Level_03", fixture.Game.level.levelName);
            });
        }

        [Fact]
        public void AnArcadeLevelRestartsFromItsPauseMenuAndItsEndReturnsToTheArcadeChoice()
        {
            fixture.Run(() =>
            {
                TheGame game = fixture.Game;
                fixture.MainMenu();
                game.GameState.ArcadeLevelsUnlocked = 7;
                game.GameState.ArcadesCompleted[4] = false;
                fixture.Press(Keys.Down, Keys.Enter);
                fixture.At("ChooseModeState");
                fixture.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                // The list opens on the first; the fifth is Level_0105.
                fixture.At("ArcadeChoiceState");
                fixture.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                fixture.Play();
                Assert.True(game.IsArcade);
                Assert.Equal("Level_0105", game.level.levelName);
                Assert.NotNull(game.level.uiTimer);

                // The pause menu's first choice, restart, asks first (Left wraps to yes) and starts
                // the level over.
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => game.level.player.world.X > 1000, 5, Step);
                fixture.Hold();
                fixture.Press(Keys.Escape);
                fixture.At("MainMenuState");
                fixture.Press(Keys.Down, Keys.Enter);
                fixture.At("ConfirmRestartState");
                fixture.Press(Keys.Left, Keys.Enter);
                fixture.FramesUntil(() => !game.IsPaused && game.level.player.isIdling() && game.level.player.isOnGround(), 10, Step);
                Assert.Equal(new Microsoft.Xna.Framework.Vector3(200, 1500, 0), game.level.player.world);

                // Its end stores the arcade result and the next key goes back to the arcade choice.
                fixture.RunToTheEnd();
                fixture.Tap(Keys.Enter);
                fixture.FramesUntil(() => !game.IsLoading && UIMenu.Get.StateMachine.CurrentState.GetType().Name == "ArcadeChoiceState", 10);
                Assert.True(fixture.LoadSave().ArcadesCompleted[4]);
                game.IsArcade = false;
            });
        }

        /// <summary>
        /// From the main menu, over a save already started, to the choice of continuing or a new game.
        /// </summary>
        void NewGame()
        {
            fixture.Game.GameState.GameEverStarted = true;
            fixture.Press(Keys.Down, Keys.Enter);
            fixture.At("ChooseModeState");
            fixture.Press(Keys.Down, Keys.Enter);
            fixture.At("NewGameState");
        }
    }
}
