using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// The region kinds and the player states they and the walls reach, in Level_0104 (world 1,
    /// Player_02) and Level_0304 (world 3, the gloved Player_03), loaded by TheGame.LoadLevel and
    /// played with the game's keys in the game's largest frames. Tests place the player next to
    /// what they try.
    /// </summary>
    [Collection("game")]
    public class RegionTests : GameTest
    {
        public RegionTests(GameFixture fixture)
            : base(fixture)
        {
        }

        /// <summary>
        /// Puts the player at x on the floor (or at y), standing still.
        /// </summary>
        void Place(float x, float y = 1500)
        {
            Player.world = new Vector3(x, y, 0);
            Player.velocity = Vector2.Zero;
            fixture.Frame(Step);
        }

        /// <summary>
        /// Runs right until the player is past x, then lets it stop.
        /// </summary>
        void RunTo(float x)
        {
            fixture.Hold(Keys.Right);
            fixture.FramesUntil(() => Player.world.X > x, 2, Step);
            fixture.Hold();
            fixture.FramesUntil(() => Player.isIdling(), 2, Step);
        }

        [Fact]
        public void TheHelpAndTutorialRegionsShowWhatTheyNameAndTheCameraRegionsZoomAndStopTheView()
        {
            fixture.Run(() =>
            {
                // Level_0101's help region (400..600) shows its tip while the player stays in it.
                fixture.Load("Level_0101");
                RunTo(400);
                LevelScreenInGameHelp help = (LevelScreenInGameHelp)Game.level.screens.Find(s => s is LevelScreenInGameHelp);
                Assert.True(help.Visible);
                Place(1000);
                fixture.FramesUntil(() => !help.Visible, 3, Step);

                // Level_0104's table region (400..700) shows its marker; the tutorial key opens table
                // 0, which pauses the game until any key closes it.
                fixture.Load("Level_0104");
                RunTo(450);
                Assert.Equal(0, Game.level.tutorialIndex);
                Assert.True(Game.level.tutorialMarker.Visible);
                fixture.Tap(Keys.E);
                Assert.True(Game.pause && Game.level.waitingForAnyKey);
                fixture.Hold(Keys.Right);
                float x = Player.world.X;
                fixture.FramesUntil(() => Game.level.isTutorialTablePresented(), 2, Step);
                Assert.Equal(x, Player.world.X);
                fixture.Tap(Keys.Enter);
                Assert.False(Game.level.waitingForAnyKey);
                fixture.FramesUntil(() => !Game.pause, 2, Step);

                // The zoom region (1200..1300) asks for ZOOM=1300.
                Assert.Equal(LevelScreenCamera.DEFAULT_ZOOM, Game.level.levelScreenCamera.getCameraDestZoom());
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X > 1300, 2, Step);
                Assert.Equal(1300, Game.level.levelScreenCamera.getCameraDestZoom());

                // In the stop region (7400..7800) the camera keeps its x while the player runs on.
                Place(7100);
                fixture.FramesUntil(() => Player.world.X + 75 > 7420, 2, Step);
                float cameraX = Game.level.levelScreenCamera.getCameraPosition().X;
                fixture.FramesUntil(() => Player.world.X > 7600, 1, Step);
                Assert.Equal(cameraX, Game.level.levelScreenCamera.getCameraPosition().X);
                fixture.FramesUntil(() => Player.world.X > 7900, 1, Step);
                Assert.True(Game.level.levelScreenCamera.getCameraPosition().X > cameraX + 100);

                // The zoom region at 10800 brings the default back.
                Place(10700);
                fixture.FramesUntil(() => Player.world.X > 10900, 1, Step);
                fixture.Hold();
                Assert.Equal(LevelScreenCamera.DEFAULT_ZOOM, Game.level.levelScreenCamera.getCameraDestZoom());
            });
        }

        [Fact]
        public void ThePlayerCatchesTheVineClimbsItAndJumpsOffOntoTheBlock()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0104");
                // Under the vine (1950..2050): a jump catches it and centres the player on it.
                Place(1950);
                fixture.Hold(Keys.Space);
                fixture.FramesUntil(() => Player.currentState == Player.climbIdleState, 1, Step);
                fixture.Hold();
                Assert.Equal(2000, Player.WorldCenter.X);
                float y = Player.world.Y;
                fixture.Hold(Keys.Up);
                fixture.FramesUntil(() => Player.isClimbUp() && Player.world.Y < y - 100, 1, Step);
                fixture.Hold();
                fixture.FramesUntil(() => Player.currentState == Player.climbIdleState, 1, Step);
                y = Player.world.Y;
                fixture.Hold(Keys.Down);
                fixture.FramesUntil(() => Player.isClimbDown() && Player.world.Y > y + 20, 1, Step);
                // Up to the top (the box's top on the vine's, 900), where holding Up keeps the player;
                // then sideways and jump: off onto the block (top 1000).
                fixture.Hold(Keys.Up);
                fixture.FramesUntil(() => Player.world.Y < 900, 3, Step);
                for (int i = 0; i < 10; i++)
                {
                    fixture.Frame(Step);
                    Assert.True(Player.isClimbUp() && Player.world.Y == 875);
                }
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.currentState == Player.climbJumpState, 1, Step);
                fixture.Hold(Keys.Right, Keys.Space);
                fixture.FramesUntil(() => Player.isJumping(), 1, Step);
                Assert.True(Player.madeLadderJump);
                fixture.FramesUntil(() => Player.isOnGround() && Player.world.X > 2050, 3, Step);
                fixture.Hold();
                fixture.FramesUntil(() => Player.isIdling(), 2, Step);
                Assert.Equal(900, Player.world.Y);
            });
        }

        [Fact]
        public void ThePlayerWhoFallsInTheWaterDrownsAndRespawnsAtTheCheckpointItsOnEnterRegionFired()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0104");
                // Through the OnEnter region (3200..3400) that fires checkpoint 11 and on into the
                // water pit (4700..5000).
                Place(3000);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.die, 5, Step);
                fixture.Hold();
                Assert.True(Player.deadState.Drown);
                Assert.Equal(11, Game.level.activedCheckPoint.id);
                fixture.FramesUntil(() => Player.isSpawning(), 10, Step);
                Assert.Equal(new Vector3(3350, 1500, 0), Player.world);
                fixture.FramesUntil(() => Player.isIdling() && Player.isOnGround(), 3, Step);
                Assert.Equal(20, Player.health);
            });
        }

        [Fact]
        public void TheSpawnRegionsSendOutTheirEnemiesAndAStompBreaksTheMachineGroundRegion()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0104");
                // The spawn region (5600..5700) sends a hedgehog left every 4 s while the player is
                // within 5000 of it; the remove region over the pit takes it, which frees its place
                // in the spawn region's pool.
                Place(1000);
                Assert.DoesNotContain(Game.level.enemyLayer.loop, e => !e.dead);
                fixture.FramesUntil(() => Game.level.enemyLayer.loop.Exists(e => !e.dead), 5, Step);
                Enemy spawned = Game.level.enemyLayer.loop.Find(e => !e.dead);
                Assert.IsType<EnemyRolling>(spawned);
                Assert.InRange(spawned.world.X, 5500, 5700);
                fixture.FramesUntil(() => spawned.dead, 10, Step);
                Assert.InRange(spawned.world.X, 4700, 5000);

                // The machine layer's spawn region (8300..8400) spawns while it is on screen.
                Place(8000);
                fixture.FramesUntil(() => Game.level.enemyLayer.loop.Exists(e => !e.dead && e.world.X > 8000), 6, Step);

                // The machine layer's lid over the pit (9300..9600) holds the player; a stomp on it
                // removes it and bounces the player, who falls into the pit (bottom 1800) onto the
                // secret star.
                IRegion lid = Game.level.getLevelDefinition().collisionLayer.items.Find(r => r is MachineRegionGroundRegion);
                Place(9400, 1400);
                fixture.FramesUntil(() => Player.isIdling() && Player.isOnGround(), 2, Step);
                Assert.Equal(1500, Player.world.Y);
                int secret = Game.level.secretStarsCollected;
                fixture.Hold(Keys.Space);
                fixture.FramesUntil(() => Player.isJumping() && Player.world.Y < 1300, 1, Step);
                fixture.Hold(Keys.Down);
                fixture.FramesUntil(() => Player.isStomping(), 1, Step);
                fixture.Hold();
                fixture.FramesUntil(() => !Game.level.getLevelDefinition().collisionLayer.items.Contains(lid), 1, Step);
                Assert.Equal(Configuration.MACHINE_GROUND_BOUNCE_FORCE, Player.forceBounce);
                fixture.FramesUntil(() => Player.isIdling() && Player.world.Y == 1700, 3, Step);
                Assert.Equal(secret + 1, Game.level.secretStarsCollected);
            });
        }

        [Fact]
        public void WetGroundKeepsThePlayerSlidingAndTheCrouchSlideRegionLetsItSlideUnderTheLowCeiling()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0304");
                // On the wet ground (300..1100) the player speeds up slowly and slides on.
                Place(350);
                fixture.Hold(Keys.Right);
                fixture.Frame(Step);
                fixture.Frame(Step);
                Assert.InRange(Player.velocity.X, 1, Configuration.PLAYER_GROUND_ACCELERATION * Configuration.PLAYER_SLIPPERY_AREA * 3 * Step);
                fixture.FramesUntil(() => Player.velocity.X == Configuration.PLAYER_GROUND_MAX_SPEED, 3, Step);
                fixture.Hold();
                fixture.Frame(Step);
                fixture.Frame(Step);
                Assert.True(Player.velocity.X > Configuration.PLAYER_GROUND_MAX_SPEED * 0.9f);

                // The low ceiling (2600..3000) stops a running player; running and crouching in the
                // crouch-slide region (2400..3100), it slides under.
                Place(2300);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X > 2450, 1, Step);
                fixture.Hold(Keys.Right, Keys.Down);
                fixture.FramesUntil(() => Player.currentState == Player.playerSlideLow, 1, Step);
                Assert.False(Player.CollisionEnabled);
                fixture.FramesUntil(() => Player.isRunning(), 3, Step);
                fixture.Hold();
                Assert.True(Player.CollisionEnabled);
                Assert.True(Player.world.X > 3000);
                Assert.Equal(1500, Player.world.Y);

                // Hit after sliding longer than the slide-to-hit clip, it plays that clip first.
                Place(2300);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X > 2450, 1, Step);
                fixture.Hold(Keys.Right, Keys.Down);
                fixture.FramesUntil(() => Player.currentState == Player.playerSlideLow && Player.playerSlideLow.animationTime > 0.6f, 2, Step);
                Player.makeDamage(null);
                fixture.Frame(Step);
                Assert.Same(Player.playerSlideLow, Player.currentState);
                Assert.True(Player.playerSlideLow.animationTime < Player.playerSlideLow.animation.totalAnimationTime);
                fixture.Hold();
            });
        }

        [Fact]
        public void WallsAndKeysTakeTheGlovedPlayerToWallJumpLookUpTurnPunchAndPressTheButton()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0304");
                fixture.Hold(Keys.Up);
                fixture.FramesUntil(() => Player.isLookingUp(), 1, Step);
                fixture.Hold(Keys.Left);
                fixture.FramesUntil(() => Player.currentState == Player.turnState, 1, Step);
                fixture.FramesUntil(() => Player.isTurnedLeft(), 1, Step);
                fixture.Hold(Keys.Space);
                fixture.FramesUntil(() => Player.isJumping(), 1, Step);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.isTurnAir(), 1, Step);
                fixture.Hold();
                fixture.FramesUntil(() => Player.isIdling(), 2, Step);

                // In the shaft (1300..1600): jump at the right wall, cling, jump off to the left wall.
                Place(1400);
                fixture.Hold(Keys.Right, Keys.Space);
                fixture.FramesUntil(() => Player.currentState == Player.playerWall, 2, Step);
                fixture.Hold(Keys.Right);
                fixture.Frame(Step);
                fixture.Hold(Keys.Space);
                fixture.FramesUntil(() => Player.isJumping(), 1, Step);
                Assert.True(Player.isTurnedLeft());
                Assert.InRange(Player.velocity.X, -Configuration.PLAYER_AIR_MAX_SPEED, -Configuration.PLAYER_AIR_MAX_SPEED / 2);
                fixture.Hold(Keys.Left);
                fixture.FramesUntil(() => Player.currentState == Player.playerWall, 2, Step);
                Assert.Equal(1300, Player.world.X + Player.collisionBox.boundingBox.Min.X, 0);

                // The block's far side is a no-wall-jump region: falling along it pushing left, the
                // player does not cling; landing lifts the lock. Without the region it clings.
                bool clung = false, blocked = false;
                Place(1976, 900);
                Player.direction = Direction.Left;
                fixture.Hold(Keys.Left);
                fixture.FramesUntil(() =>
                {
                    clung |= Player.currentState == Player.playerWall;
                    blocked |= Player.noWallJump;
                    return Player.isOnGround();
                }, 2, Step);
                Assert.True(blocked && !clung);
                Assert.False(Player.noWallJump);
                Game.level.getLevelDefinition().regionLayer.items.Find(r => r is RegionNoWallJump).dead = true;
                Place(1976, 900);
                fixture.FramesUntil(() => Player.currentState == Player.playerWall, 2, Step);

                // Landing on enemy 22 (EnemyStunPunch) stuns it; the action key punches it, which
                // knocks it out.
                fixture.Hold();
                Enemy stunPunch = Game.level.enemyLayer.enemiesMap[22];
                Place(stunPunch.world.X - 30, 1300);
                fixture.FramesUntil(() => Player.isBouncing(), 1, Step);
                fixture.Hold(Keys.E);
                fixture.FramesUntil(() => Player.currentState == Player.punchState, 2, Step);
                fixture.Hold();
                fixture.FramesUntil(() => stunPunch.die, 2, Step);

                // The button (6500) opens the door (6800).
                Place(6480);
                MachineDoor door = (MachineDoor)Game.level.machineLayer.map[14];
                Assert.False(door.IsOpen());
                fixture.Tap(Keys.E);
                Assert.Same(Player.playerPressButton, Player.currentState);
                fixture.FramesUntil(() => door.IsOpen() && Player.isIdling(), 3, Step);
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.world.X > 6900, 2, Step);
                fixture.Hold();
            });
        }

        [Fact]
        public void ThePlayerHidesFromEnemiesAndTargetingGasAndWindRegionsActOnIt()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0304");
                // Targeting on (500..600), off (900..1000).
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Player.isTargetted, 1, Step);
                fixture.FramesUntil(() => !Player.isTargetted, 1, Step);
                fixture.Hold();

                // In the hide region (3600..3700) the jump key hides the player, whom enemies do
                // not hurt; the action key brings it out.
                Place(3620);
                fixture.FramesUntil(() => Game.level.actionButtonMarker.Visible, 1, Step);
                fixture.Tap(Keys.Space);
                Assert.True(Player.IsHidden());
                Enemy enemy = Game.level.enemyLayer.enemies[0];
                int frames = 0;
                fixture.FramesUntil(() => { enemy.world = Player.world; return ++frames > 20; }, 2, Step);
                Assert.Equal(20, Player.health);
                enemy.world = new Vector3(4000, 1500, 0);
                fixture.Tap(Keys.E);
                fixture.FramesUntil(() => Player.isIdling(), 2, Step);

                // In the gas (4400..5000) the oxygen runs out at SPEED=3 a second; clean air
                // (5000..5100) refills it.
                Place(4600);
                fixture.FramesUntil(() => Player.isGas && Player.oxygenLeft < 28.5f, 1, Step);
                Assert.InRange(Player.oxygenLeft, 27, 28.5f);
                Place(5010);
                fixture.FramesUntil(() => !Player.isGas && Player.oxygenLeft > 29, 1, Step);

                // The wind (7200..7800) carries a standing player back at up to X=-300 a second.
                Place(7500);
                float x = Player.world.X;
                for (int i = 0; i < 10; i++)
                {
                    fixture.Frame(Step);
                }
                Assert.InRange(x - Player.world.X, 0.8f * 300 * 10 * Step, 300 * 10 * Step);
            });
        }
    }
}
