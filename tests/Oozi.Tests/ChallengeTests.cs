using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// The challenge and bonus levels loaded by TheGame.LoadLevel (or from the challenge choice) and
    /// played with the game's keys: each rule of Level.updateChallenge won and lost, the result
    /// stored, the failed screen and the pause menu over a challenge.
    /// </summary>
    [Collection("game")]
    public class ChallengeTests : GameTest
    {
        public ChallengeTests(GameFixture fixture)
            : base(fixture)
        {
        }

        Level Level
        {
            get { return fixture.Game.level; }
        }

        void Load(string name)
        {
            fixture.Load(name);
            Assert.Equal(name, Level.levelName);
            Assert.True(Level.isChallengeLevel());
        }

        /// <summary>
        /// Plays on until the challenge ends and checks that it was won; the complete screen's key
        /// then goes back to the challenge choice.
        /// </summary>
        void Won(float seconds)
        {
            fixture.FramesUntil(() => Level.isCompleted(), seconds, Step);
            fixture.Hold();
            Assert.True(Level.levelSucceeded, Level.levelName + " failed at " + Level.playingTime + " s");
            fixture.FramesUntil(() => Level.levelCompleteScreen.isPresented(), 5);
            fixture.Tap(Keys.Enter);
            fixture.FramesUntil(() => !Game.IsLoading && UIMenu.Get.StateMachine.CurrentState.GetType().Name == "LevelChoiceState", 10);
        }

        /// <summary>
        /// Plays on until the challenge ends and checks that it failed: the level-failed screen.
        /// </summary>
        void Lost(float seconds)
        {
            fixture.FramesUntil(() => Level.isCompleted(), seconds, Step);
            fixture.Hold();
            Assert.True(Level.levelFailed, Level.levelName + " won at " + Level.playingTime + " s");
            Assert.Equal("ChooseNextState", Level.levelFailedMachine.CurrentState.GetType().Name);
        }

        /// <summary>
        /// Puts the player over each enemy in turn; the fall onto it kills it.
        /// </summary>
        void Stomp(params Enemy[] enemies)
        {
            foreach (Enemy enemy in enemies)
            {
                fixture.FramesUntil(() => Player.isOnGround(), 3, Step);
                Player.world = enemy.world - new Vector3(0, 250, 0);
                fixture.FramesUntil(() => enemy.IsEliminated(), 3, Step);
            }
        }

        [Fact]
        public void ACollectAllChallengeIsWonByTheLastStarAndLostWhenItsTimeRunsOut()
        {
            fixture.Run(() =>
            {
                // Ep01_BONUS_02's time goal is its time limit less 30 s: with the whole limit
                // left for it, all three goals are met.
                Load("Ep01_BONUS_02");
                Assert.Equal(1, Level.WorldNumber);
                Assert.NotNull(Level.uiTimer);
                int challenge = Level.challengeLevel;
                Game.GameState.ChallengeStarsObtained[challenge] = 0;
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Level.isCompleted(), 10, Step);
                Assert.Equal(Level.layerStar.stars.Count, Level.starsCollected);
                Assert.Equal("8/8", Level.additionalUI.text.Text.ToString());
                Won(1);
                Assert.Equal(7, Game.GameState.ChallengeStarsObtained[challenge]);

                Load("Ep04_Ch_01");
                Assert.Equal(4, Level.WorldNumber);
                Lost(42);
                Assert.InRange(Level.playingTime, Level.getLevelDefinition().timeLimit, Level.getLevelDefinition().timeLimit + 1);
                Assert.Equal(0, Level.starsCollected);
            });
        }

        [Fact]
        public void ATimedStarChallengeCountsTheFallingStarsWhenItsTimeRunsOut()
        {
            fixture.Run(() =>
            {
                // The star generator drops a star from the top of the view each second; the player
                // is kept on the floor under the lowest one.
                Load("Ep01_BONUS_03");
                // The map has no stars: the generator's ten big stars are all there is.
                Assert.Equal(10, Level.layerStar.stars.Count);
                Assert.All(Level.layerStar.stars, s => Assert.InRange(s.GameObjectDefinitionID, 1057, 1060));
                fixture.FramesUntil(() =>
                {
                    Star star = Level.layerStar.stars.Where(s => s.isSpawned && !s.dead).OrderByDescending(s => s.world.Y).FirstOrDefault();
                    if (star != null)
                    {
                        Player.world = new Vector3(MathHelper.Clamp(star.world.X, 100, 2800), Player.world.Y, 0);
                    }
                    return Level.isCompleted();
                }, 50, Step);
                Assert.InRange(Level.starsCollected, 30, 50);
                Assert.Equal(Level.starsCollected + "/30", Level.additionalUI.text.Text.ToString());
                Assert.Equal(Level.getLevelDefinition().timeLimit, Level.playingTime, 0);
                Won(1);

                // The map's spawner drops its stars over the start; away from it the time runs
                // out short of 25.
                Load("Ch_Level_02");
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X > 2000, 3, Step);
                Lost(12);
                Assert.InRange(Level.starsCollected, 0, 24);
                Assert.Equal(Level.getLevelDefinition().timeLimit, Level.playingTime, 0);
            });
        }

        [Fact]
        public void AKillChallengeIsWonByStompingItsEnemiesAndLostToThem()
        {
            fixture.Run(() =>
            {
                Load("Ch_Level_04");
                Stomp(Level.enemyLayer.enemies.ToArray());
                Assert.Equal("4/4", Level.additionalUI.text.Text.ToString());
                Won(1);

                Load("Ch_Level_11");
                Assert.Equal(2, Level.WorldNumber);
                Stomp(Level.enemyLayer.enemies.Take(35).ToArray());
                Assert.Equal("35/35", Level.additionalUI.text.Text.ToString());
                Won(1);

                // Ep02_BONUS_04 is won when all its enemies are dead, and its counter counts to 18.
                Load("Ep02_BONUS_04");
                Stomp(Level.enemyLayer.enemies.ToArray());
                Assert.Equal("18/18", Level.additionalUI.text.Text.ToString());
                Won(1);

                // Standing still, the player is hit twice.
                Load("Ch_Level_04");
                Lost(15);
                Assert.True(Player.die);
            });
        }

        [Fact]
        public void ASurvivalChallengeIsWonAtItsTimeLimitAndLostByDying()
        {
            fixture.Run(() =>
            {
                Load("Ch_Level_05");
                RegionSpawnObject spawner = Level.loop.OfType<RegionSpawnObject>().Single();
                Won(12);
                Assert.True(spawner.IsDisabled);

                Load("Ep03_BonusCh_02");
                fixture.Hold(Keys.Left);
                fixture.FramesUntil(() => Player.health < 20, 3, Step);
                fixture.Hold();
                Lost(8);
                Assert.True(Player.die);
            });
        }

        [Fact]
        public void AForbiddenKillCollectOrJumpFailsAChallengeThatIsWonAtItsEnd()
        {
            fixture.Run(() =>
            {
                Load("Ch_Level_09");
                Stomp(Level.enemyLayer.enemies[0]);
                Lost(1);
                Assert.False(Player.die);

                Load("Ch_Level_14");
                fixture.Hold(Keys.Left);
                Lost(3);
                Assert.Equal(1, Level.starsCollected);
                Assert.False(Player.die);

                Load("Ep03_Ch_05");
                fixture.Tap(Keys.Space);
                Lost(1);
                Assert.False(Player.die);

                Load("Ep03_Ch_05");
                fixture.Hold(Keys.Right);
                Won(5);
            });
        }

        [Fact]
        public void RisingWaterDrownsThePlayerWhoStaysAndTheLevelIsWonAboveIt()
        {
            fixture.Run(() =>
            {
                // Each level's water rises from the surface line its code names; the player
                // standing on the map's floor, 250 above that line, drowns once it has risen so far.
                foreach (string name in new[] { "Ch_Level_06", "Ch_Level_13", "Ep02_BONUS_05", "Ep03_TrialCh_01", "Ep03_Ch_01" })
                {
                    Load(name);
                    LevelLayerTile water = Level.layers.OfType<LevelLayerTile>().Single(l => l.IsWaterLayer());
                    Lost(10);
                    Assert.True(Player.deadState.Drown);
                    Assert.InRange(water.TilesOffset.Y, -257, -250);
                }

                Load("Ch_Level_13");
                fixture.Hold(Keys.Right);
                Won(5);
            });
        }

        [Fact]
        public void ElectricityBelowTheFirstMachineAndADoorClosedTooLongFailTheirChallenges()
        {
            fixture.Run(() =>
            {
                // Falling more than 130 below machine 0 is electricity; the neutral layer that
                // follows machine 0 is layers[17].
                Load("Ep03_Ch_04");
                LevelLayerNeutral follower = Assert.IsType<LevelLayerNeutral>(Level.layers[17]);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X > 800, 2, Step);
                fixture.Hold(Keys.Right, Keys.Space);
                fixture.FramesUntil(() => Player.world.X > 1300, 2, Step);
                fixture.Hold(Keys.Right);
                Lost(3);
                Assert.True(Player.deadState.Shocked);
                Assert.True(follower.drawAll);

                // The probe closes the door when the player comes near; passing while it is up
                // keeps the door open, a door closed more than 3 s into its animation fails.
                Load("Ep03_BonusCh_05");
                MachineDoor door = Level.machineLayer.machines.OfType<MachineDoor>().Single();
                Enemy probe = Level.enemyLayer.enemies.Single();
                Assert.True(door.IsOpen());
                fixture.FramesUntil(() => probe.world.Y < 1250, 6, Step);
                fixture.Hold(Keys.Right);
                Won(5);
                Load("Ep03_BonusCh_05");
                door = Level.machineLayer.machines.OfType<MachineDoor>().Single();
                probe = Level.enemyLayer.enemies.Single();
                fixture.FramesUntil(() => probe.world.Y > 1350, 6, Step);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => !door.IsOpen(), 3, Step);
                fixture.Hold(Keys.Left);
                Lost(8);
                Assert.False(door.IsOpen());
                Assert.InRange(door.animationTime, 3, 3.1f);
                Assert.False(Player.die);
            });
        }

        [Fact]
        public void FeedingTheEaterWinsItsChallengeAndOnlyMovingPlatformsMayBeStoodOn()
        {
            fixture.Run(() =>
            {
                // The fruit from the plant, carried (action key) and thrown (jump key with right
                // held) to the eater, feeds it; left alone, the eater goes hungry until the time
                // runs out.
                Load("Ep04_Ch_04");
                MachineEat eater = Level.machineLayer.machines.OfType<MachineEat>().Single();
                MachineFruit fruit = Level.machineLayer.machines.OfType<MachineFruit>().Single();
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X >= 750, 3, Step);
                fixture.Hold();
                fixture.FramesUntil(() => fruit.stage == MachineCarriedItem.Stage.Ground && Player.isIdling(), 3, Step);
                fixture.Tap(Keys.E);
                Assert.Same(fruit, Player.carriedItem);
                // (the pick-up plays out before the carrying poses take input)
                for (float time = 0; time < 0.6f; time += Step)
                {
                    fixture.Frame(Step);
                }
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X >= 900, 3, Step);
                fixture.Hold();
                fixture.FramesUntil(() => Player.isIdling(), 1, Step);
                fixture.Hold(Keys.Right, Keys.Space);
                fixture.FramesUntil(() => Player.currentState == Player.playerThrow, 1, Step);
                fixture.Hold();
                Won(5);
                Assert.True(eater.IsFed());

                Load("Ep04_Ch_04");
                eater = Level.machineLayer.machines.OfType<MachineEat>().Single();
                Lost(16);
                Assert.False(eater.IsFed());

                // The player starts on a bubble platform: the floor under a hidden bubble fails.
                // The failed screen's restart (its first button) puts him back on the bubble, shown
                // again; hopping on from bubble to bubble until the time limit wins.
                Load("Ep04_BONUS_03");
                Lost(3);
                Assert.InRange(Player.world.Y, 1400, 1500);
                Assert.False(Player.die);
                fixture.ChooseOnFailedScreen(1);
                fixture.FramesUntil(() => !Level.levelFailed && Level.playingTime > 0 && Player.isIdling() && Player.isOnGround(), 10, Step);
                float target = 0;
                bool airborne = true;
                fixture.FramesUntil(() =>
                {
                    // Once settled on a bubble, a jump to the middle of the next one.
                    if (!Player.isOnGround())
                    {
                        airborne = true;
                        Keys steer = Player.world.X < target - 150 ? Keys.Right : Keys.None;
                        fixture.Hold(Player.isJumping() ? new[] { steer, Keys.Space } : new[] { steer });
                    }
                    else if (airborne && Player.isIdling())
                    {
                        airborne = false;
                        target = 250 + 300 * (int)Math.Round((Player.world.X - 200) / 300 + 1);
                        fixture.Hold(Keys.Space);
                    }
                    else
                    {
                        fixture.Hold();
                    }
                    return Level.isCompleted();
                }, 10, Step);
                Assert.Equal(Level.getLevelDefinition().timeLimit, Level.playingTime, 0);
                Won(1);
            });
        }

        [Fact]
        public void AChallengeWonFromTheChoiceIsStoredAndAFailedOneRestartsOrQuitsToTheChoice()
        {
            fixture.Run(() =>
            {
                fixture.MainMenu();
                GameState state = Game.GameState;
                state.ArcadeLevelsUnlocked = Math.Max(1, state.ArcadeLevelsUnlocked);
                state.ChallengesUnlocked[0] = true;
                state.ChallengesUnlocked[1] = true;
                state.ChallengesCompleted[0] = false;
                state.ChallengesScores[0] = 0;
                fixture.Press(Keys.Down, Keys.Enter);
                fixture.At("ChooseModeState");
                fixture.Press(Keys.Down, Keys.Down, Keys.Enter);
                // The list opens on the first challenge, Ch_Level_01.
                fixture.At("LevelChoiceState");
                fixture.Press(Keys.Enter);
                fixture.Play();
                Assert.Equal("Ch_Level_01", Level.levelName);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Level.isCompleted(), 10, Step);
                int score = Player.score;
                Assert.Equal(80, score);
                Won(1);
                GameState saved = fixture.LoadSave();
                Assert.True(saved.ChallengesCompleted[0]);
                Assert.Equal(score, saved.ChallengesScores[0]);

                // Back at the choice the mouse is free again (play pins it at the window's centre)
                // and the keys move the selection from the challenge just played: Down starts the
                // second, Ch_Level_03.
                fixture.At("LevelChoiceState");
                Assert.False(IndieEngine.InputModule.Get.MouseControl.PinMouse);
                fixture.Press(Keys.Down, Keys.Enter);
                fixture.Play();
                Assert.Equal("Ch_Level_03", Level.levelName);

                // Ch_Level_01's time runs out; the failed screen's restart (the first button)
                // starts it over, its quit (the second) goes back to the choice.
                Load("Ch_Level_01");
                for (int button = 1; button <= 2; button++)
                {
                    fixture.Hold(Keys.Right);
                    fixture.FramesUntil(() => Level.starsCollected > 0, 2, Step);
                    fixture.Hold();
                    Lost(42);
                    fixture.ChooseOnFailedScreen(button);
                    if (button == 1)
                    {
                        fixture.FramesUntil(() => !Level.levelFailed && !Player.dead && Player.isIdling() && Player.isOnGround(), 10, Step);
                        Assert.Equal(new Vector3(200, 1500, 0), Player.world);
                        Assert.InRange(Level.playingTime, 0, 1);
                        Assert.Equal(0, Level.starsCollected);
                        Assert.False(Level.layerStar.stars[0].dead);
                    }
                }
                fixture.FramesUntil(() => !Game.IsLoading && UIMenu.Get.StateMachine.CurrentState.GetType().Name == "LevelChoiceState", 10);
                Assert.Null(Game.level);
            });
        }

        [Fact]
        public void ThePauseMenuOverAChallengeShowsItsInfoAndRestartsIt()
        {
            fixture.Run(() =>
            {
                Load("Ch_Level_04");
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X > 500, 3, Step);
                fixture.Hold();
                // Restart and the challenge info are the pause menu's first two choices.
                fixture.Press(Keys.Escape);
                fixture.At("MainMenuState");
                fixture.Press(Keys.Down, Keys.Down, Keys.Enter);
                fixture.At("ChallengeInfoState");
                fixture.Press(Keys.Escape);
                fixture.At("MainMenuState");
                fixture.Press(Keys.Down, Keys.Enter);
                fixture.At("ConfirmRestartState");
                fixture.Press(Keys.Left, Keys.Enter);
                fixture.FramesUntil(() => !Game.IsPaused && Player.isIdling() && Player.isOnGround(), 10, Step);
                Assert.Equal(new Vector3(200, 1500, 0), Player.world);
                Assert.InRange(Level.playingTime, 0, 1);
            });
        }
    }
}
