/*
 * Plays Level_0101 through the shared game fixture. Each test runs its steps inside fixture.Run,
 * loads the level with Load, then advances the game with fixture.Frame or fixture.FramesUntil,
 * which takes a condition, a limit in seconds and the frame step. Keys set by fixture.Hold stay
 * down across frames until the next Hold, and an empty Hold releases them all. Game, Player and
 * Step come from the GameTest base, so the level, the player and the save state are the ones the
 * running game holds.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// Level_0101 loaded by TheGame.LoadLevel (loader thread, loading screen, fade, start screens)
    /// and played with the game's keys, in the game's largest frames.
    /// </summary>
    [Collection("game")]
    public class LevelTests : GameTest
    {
        public LevelTests(GameFixture fixture)
            : base(fixture)
        {
        }

        /// <summary>
        /// The arcade flag is set before the load so that the level is built for that mode. The
        /// arcade test relies on this to get its timer.
        /// </summary>
        void Load(bool arcade = false)
        {
            Game.IsArcade = arcade;
            fixture.Load("Level_0101");
        }

        [Fact]
        public void TheLevelLoadsAndThePlayerStandsOnTheFloorAtTheStartInViewWithTheHud()
        {
            fixture.Run(() =>
            {
                Load();
                fixture.Frame(1);
                // Checkpoint 10 is the one a fresh level starts with active.
                Assert.Equal(10, Game.level.activedCheckPoint.id);
                Assert.Equal(new Vector3(200, 1500, 0), Player.world);
                // The start Y of 1500 plus the collision box's Max.Y puts the player's feet on the
                // floor at 1600.
                Assert.Equal(1600, Player.world.Y + Player.collisionBox.boundingBox.Max.Y);
                Assert.True(Player.isOnGround());
                Assert.True(Game.level.playerInterfaceGuiLayer.Visible);
                // The player's centre must lie inside the camera's view on both axes.
                Vector3 start = Game.level.levelScreenCamera.getViewStart(), end = Game.level.levelScreenCamera.getViewEnd();
                Assert.InRange(Player.WorldCenter.X, start.X, end.X);
                Assert.InRange(Player.WorldCenter.Y, start.Y, end.Y);
            });
        }

        [Fact]
        public void RunningAndJumpingMoveThePlayerAsThePhysicsSettingsSay()
        {
            fixture.Run(() =>
            {
                Load();
                fixture.Hold(Keys.Right);
                // Waits up to one second until the speed reaches exactly the ground maximum, so
                // the next frame runs at that speed.
                fixture.FramesUntil(() => Player.velocity.X == Configuration.PLAYER_GROUND_MAX_SPEED, 1, Step);
                Assert.True(Player.isRunning());
                float x = Player.world.X;
                fixture.Frame(Step);
                // At top speed one frame moves the player by speed times Step, checked to two
                // decimal places.
                Assert.Equal(x + Configuration.PLAYER_GROUND_MAX_SPEED * Step, Player.world.X, 2);

                // A jump leaves at PLAYER_JUMP less a frame of gravity; held, it turns into the long
                // jump, so its top lies between the two jumps' v²/2g.
                fixture.Hold();
                // Releasing the keys and waiting for idle makes the jump start from rest; the Y
                // where the player stands is taken as the floor.
                fixture.FramesUntil(() => Player.isIdling(), 1, Step);
                float floor = Player.world.Y, top = floor;
                fixture.Hold(Keys.Space);
                fixture.FramesUntil(() => Player.isJumping(), 1, Step);
                fixture.Frame(Step);
                // Y grows downward, so the rising velocity is negative. It is compared to whole
                // units.
                Assert.Equal(Configuration.FORCE_GRAVITY * Step - Configuration.PLAYER_JUMP, Player.velocity.Y, 0);
                // top keeps the smallest Y seen so far. The condition turns true on the first
                // frame after the apex, when Y grows past top.
                fixture.FramesUntil(() => (top = Math.Min(top, Player.world.Y)) < Player.world.Y, 2, Step);
                float g2 = 2 * Configuration.FORCE_GRAVITY;
                Assert.InRange(floor - top, Configuration.PLAYER_JUMP * Configuration.PLAYER_JUMP / g2, Configuration.PLAYER_LONG_JUMP * Configuration.PLAYER_LONG_JUMP / g2);
                fixture.FramesUntil(() => Player.isIdling(), 2, Step);
                // The jump lands back exactly on the floor it left.
                Assert.Equal(floor, Player.world.Y);
            });
        }

        [Fact]
        public void TheGameActionsTakeThePlayerThroughItsStates()
        {
            fixture.Run(() =>
            {
                Load();
                fixture.Hold(Keys.Down);
                fixture.FramesUntil(() => Player.isCrouching(), 1, Step);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.velocity.X == Configuration.PLAYER_GROUND_MAX_SPEED, 1, Step);
                fixture.Hold(Keys.Left);
                // Turning left while running right at full speed, after the crouch, starts the
                // slide.
                fixture.FramesUntil(() => Player.isSliding(), 1, Step);
                fixture.Hold();
                fixture.FramesUntil(() => Player.isIdling(), 2, Step);
                fixture.Hold(Keys.Space);
                fixture.FramesUntil(() => Player.currentState == Player.jumpState, 1, Step);
                // Space is released for one frame so that pressing it again in the air counts as a
                // second press, which gives the double jump.
                fixture.Hold();
                fixture.Frame(Step);
                fixture.Hold(Keys.Space);
                fixture.FramesUntil(() => Player.currentState == Player.doubleJumpState, 1, Step);
                fixture.FramesUntil(() => Player.isFalling(), 2, Step);
                fixture.FramesUntil(() => Player.isIdling() && Player.isOnGround(), 2, Step);
                fixture.Hold();
            });
        }

        [Fact]
        public void TouchingTheEnemyHurtsAndStompingItRemovesIt()
        {
            fixture.Run(() =>
            {
                Load();
                // The level's first enemy must be the moving, hitting and stompable kind.
                Enemy enemy = Game.level.enemyLayer.enemies[0];
                Assert.IsType<EnemyMoveHitStomp>(enemy);
                fixture.Hold(Keys.Right);
                // The hit takes health from the full 20 down to 10.
                fixture.FramesUntil(() => Player.health < 20, 5, Step);
                Assert.Equal(10, Player.health);
                Assert.Same(Player.hitState, Player.currentState);
                Assert.True(enemy.world.X < 1400);
                // Back off while both are protected (the enemy stays so while they touch).
                fixture.Hold(Keys.Left);
                fixture.FramesUntil(() => Player.world.X < 800, 3, Step);
                fixture.Hold();
                fixture.FramesUntil(() => !Player.isProtected() && Player.isIdling(), 5, Step);

                // Run up, jump at it and stomp down on it.
                int score = Player.score;
                fixture.FramesUntil(() =>
                {
                    float dx = enemy.world.X - Player.world.X;
                    Keys toward = dx > 0 ? Keys.Right : Keys.Left;
                    // The steering is done afresh each frame. On the ground the player only runs
                    // toward the enemy while it is more than 200 away, and runs and jumps when
                    // closer. In the air he presses Down to stomp once he is within 40 of it
                    // horizontally, and otherwise keeps steering with jump held.
                    fixture.Hold(Player.isOnGround() ? (Math.Abs(dx) > 200 ? new[] { toward } : new[] { toward, Keys.Space }) : Math.Abs(dx) < 40 ? new[] { Keys.Down } : new[] { toward, Keys.Space });
                    // die turns true when the stomp lands; dead follows once the enemy has
                    // finished dying.
                    return enemy.die;
                }, 5, Step);
                Assert.True(Player.isStomping());
                fixture.FramesUntil(() => enemy.dead, 2, Step);
                fixture.Hold();
                // The stomp adds the enemy's score and costs no health.
                Assert.Equal(score + enemy.score, Player.score);
                Assert.Equal(10, Player.health);
            });
        }

        [Fact]
        public void CollectingStarsRaisesTheScore()
        {
            fixture.Run(() =>
            {
                Load();
                int score = Player.score;
                fixture.Hold(Keys.Right);
                // Running past x 850 collects the first two stars, worth 20 together.
                fixture.FramesUntil(() => Player.world.X > 850, 2, Step);
                fixture.Hold();
                Assert.True(Game.level.layerStar.stars[0].dead && Game.level.layerStar.stars[1].dead);
                Assert.Equal(score + 20, Player.score);
            });
        }

        [Fact]
        public void ReachingTheEndStoresTheProgressAndLoadsTheNextLevel()
        {
            fixture.Run(() =>
            {
                // The chained assignment zeroes the story level and the first level's score and
                // stars, so the save reflects only this run.
                Game.GameState.StoryModeLevel = Game.GameState.StoryModeScores[0] = Game.GameState.StoryStarsObtained[0] = 0;
                Load();
                int start = Player.score;
                fixture.RunToTheEnd();
                Assert.Equal(5, Game.level.secretStarsCollected);
                int gained = Player.score - start;
                // Enter on the end screen starts loading the next level, and Play runs the game
                // until that load is done.
                fixture.Tap(Keys.Enter);
                fixture.FramesUntil(() => Game.IsLoading, 5, Step);
                fixture.Play();
                Assert.Equal("Level_0102", Game.level.levelName);

                // The save file holds key=value lines, each ending in a newline. After the first
                // level the story level is 1.
                string save = File.ReadAllText(Path.Combine(fixture.SaveFolder, "OoziEarthAdventure", "save.txt"));
                Assert.Contains("StoryModeLevel=1\n", save);
                Assert.Contains("StoryModeScores0=" + gained + "\n", save);
                Assert.Contains("StoryStarsObtained0=5\n", save);
            });
        }

        [Fact]
        public void DyingOnTheDamageStripRespawnsAtTheLastCheckpoint()
        {
            fixture.Run(() =>
            {
                Load();
                fixture.Hold(Keys.Right);
                // On the way past 4000 the player activates checkpoint 11, and the damage strip
                // beyond it kills him.
                fixture.FramesUntil(() => Player.world.X > 4000, 15, Step);
                fixture.Hold();
                Assert.Equal(11, Game.level.activedCheckPoint.id);
                fixture.FramesUntil(() => Player.dead, 6, Step);
                fixture.FramesUntil(() => Player.isIdling() && Player.isOnGround(), 10, Step);
                // He respawns at checkpoint 11's spot with full health.
                Assert.Equal(new Vector3(3650, 1500, 0), Player.world);
                Assert.Equal(20, Player.health);
            });
        }

        [Fact]
        public void AnArcadeRunOutOfTimeFailsAndItsRestartStartsTheLevelAgain()
        {
            fixture.Run(() =>
            {
                Load(true);
                Assert.True(Game.level.uiTimer != null);
                // Without input the arcade timer runs out within 25 seconds and fails the level.
                fixture.FramesUntil(() => Game.level.levelFailed, 25, Step);
                Assert.Equal("ChooseNextState", Game.level.levelFailedMachine.CurrentState.GetType().Name);
                Assert.True(Player.DisableInput);

                // The restart button (the first) once the banner has gone and the buttons are up.
                fixture.ChooseOnFailedScreen(1);
                fixture.FramesUntil(() => !Game.level.levelFailed && Player.isIdling() && Player.isOnGround(), 10, Step);
                Assert.Equal("InactiveState", Game.level.levelFailedMachine.CurrentState.GetType().Name);
                Assert.Equal(new Vector3(200, 1500, 0), Player.world);
                // The restart resets the playing time, so it is back between 0 and 2 seconds.
                Assert.InRange(Game.level.playingTime, 0, 2);
                // Put back because MachineTests calls fixture.Load directly, without setting the
                // flag.
                Game.IsArcade = false;
            });
        }
    }
}
