using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// The machines of the story maps Level_0103 .. Level_0403, each loaded by TheGame.LoadLevel
    /// and played with the game's keys (Space jumps, E is the action key).
    /// </summary>
    [Collection("game")]
    public class MachineTests : GameTest
    {
        public MachineTests(GameFixture fixture)
            : base(fixture)
        {
        }

        Machine Machine(int id)
        {
            return Game.level.machineLayer.map[id];
        }

        void Until(Func<bool> condition, float maxSeconds)
        {
            fixture.FramesUntil(condition, maxSeconds, Step);
        }

        void Wait(float seconds)
        {
            for (float time = 0; time < seconds; time += Step)
            {
                fixture.Frame(Step);
            }
        }

        /// <summary>
        /// Puts the player on the floor at x and lets him land there.
        /// </summary>
        void Stand(float x)
        {
            fixture.Hold();
            Until(() => Player.velocity.X == 0, 2);
            Player.world = new Vector3(x, 1500, 0);
            Until(() => Player.isIdling() && Player.isOnGround(), 2);
        }

        /// <summary>
        /// Jumps from the floor under a hook until it catches the player at its hang point.
        /// </summary>
        MachineHang Catch(int id, Vector3 hangPoint, Direction side)
        {
            MachineHang hang = (MachineHang)Machine(id);
            Vector3 at = hang.world + hangPoint;
            Stand(at.X);
            fixture.Hold(Keys.Space);
            Until(() => Player.currentState == Player.playerHook, 2);
            fixture.Hold();
            Assert.Same(hang, Player.playerHook.lastHook);
            Assert.Equal(side, Player.playerHook.hookDirection);
            Until(() => Player.world == at, 1);
            // the catch animation plays out before the hang poses take input
            Wait(0.6f);
            Assert.Equal(at, Player.world);
            return hang;
        }

        /// <summary>
        /// Drops the player from above x onto what is there, stomping or not, and returns the
        /// highest point he reaches after the bounce that sends him into PlayerBounce.
        /// </summary>
        float DropAndBounce(float x, bool stomp)
        {
            Player.world = new Vector3(x, 1100, 0);
            fixture.Hold(stomp ? new[] { Keys.Down } : new Keys[0]);
            Until(() => Player.currentState == Player.bounceState, 2);
            fixture.Hold();
            float top = float.MaxValue;
            Until(() => (top = Math.Min(top, Player.world.Y)) < Player.world.Y, 2);
            Until(() => Player.isOnGround(), 3);
            return top;
        }

        [Fact]
        public void BouncePadsBounceThePlayerLowAndAStompedPadHigh()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0203");
                // A fall onto the pad gives the low bounce (1100: about 150 high), a stomp the
                // high one (2250: about 630, less a frame or so).
                Assert.InRange(1500 - DropAndBounce(800, false), 100, 200);
                Assert.InRange(1500 - DropAndBounce(800, true), 450, 700);

                // The frozen pad holds a player who falls onto it; a stomp thaws it with the low
                // bounce, and then it bounces like the first.
                Player.world = new Vector3(1300, 1100, 0);
                Until(() => Player.isOnGround() && Player.isIdling(), 2);
                Wait(0.5f);
                Assert.Equal(1500, Player.world.Y);
                Assert.InRange(1500 - DropAndBounce(1300, true), 100, 200);
                Assert.InRange(1500 - DropAndBounce(1300, true), 450, 700);
            });
        }

        [Fact]
        public void ARockUpDropsItsStoneOnAPlayerWhoStompsUnderIt()
        {
            fixture.Run(() =>
            {
                // The rock-up makes its stone while the map loads; the global gravity has its
                // starting value there, as on a session's first level, until the player's conf
                // is read.
                Configuration.FORCE_GRAVITY = 0.5f;
                fixture.Load("Level_0203");
                EnemyStoneBullet stone = Game.level.enemyLayer.loop.OfType<EnemyStoneBullet>().Single();
                Stand(Machine(31).world.X);
                fixture.Hold(Keys.Space);
                Wait(0.2f);
                fixture.Hold(Keys.Down);
                Until(() => Player.isOnGround(), 2);
                fixture.Hold();
                Until(() => Player.health < 20, 1);
                Until(() => stone.stage == 2, 1);
            });
        }

        /// <summary>
        /// Picks up (action key) the item lying on the floor under the player once he stands.
        /// </summary>
        void PickUp(MachineCarriedItem item)
        {
            Until(() => item.stage == MachineCarriedItem.Stage.Ground && Player.isIdling(), 3);
            fixture.Tap(Keys.E);
            Assert.Same(item, Player.carriedItem);
            Assert.Equal(MachineCarriedItem.Stage.Carried, item.stage);
            // the pick-up animation plays out before the carrying poses take input
            Wait(0.6f);
        }

        /// <summary>
        /// Walks right to x (if not there yet) and throws the carried item to the right (jump key
        /// with right held).
        /// </summary>
        void ThrowRightFrom(float x)
        {
            MachineCarriedItem item = Player.carriedItem;
            fixture.Hold(Keys.Right);
            Until(() => Player.world.X >= x, 5);
            fixture.Hold();
            Until(() => Player.isIdling(), 1);
            fixture.Hold(Keys.Right, Keys.Space);
            Until(() => Player.currentState == Player.playerThrow, 1);
            fixture.Hold();
            Until(() => item.stage == MachineCarriedItem.Stage.Thrown, 1);
            Assert.Null(Player.carriedItem);
        }

        /// <summary>
        /// A stomp under the bomb maker drops its bomb by the player.
        /// </summary>
        MachineBomb StompForBomb(float x)
        {
            Stand(x);
            fixture.Hold(Keys.Space);
            Wait(0.2f);
            fixture.Hold(Keys.Down);
            Until(() => Player.isOnGround(), 2);
            fixture.Hold();
            MachineBomb bomb = null;
            Until(() => (bomb = Game.level.machineLayer.machines.OfType<MachineBomb>().FirstOrDefault(b => !b.dead && Math.Abs(b.world.X - x) < 200)) != null, 1);
            return bomb;
        }

        [Fact]
        public void BombsAndFruitsAreCarriedAndThrownAndDoWhatTheirMachinesSay()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0203");
                // The bomb from the maker, thrown at the bomb wall, blows it open.
                MachineBomb bomb = StompForBomb(3300);
                PickUp(bomb);
                ThrowRightFrom(3300);
                Until(() => bomb.dead, 10);
                fixture.Hold(Keys.Right);
                Until(() => Player.world.X > 4050, 2);
                Assert.True(Machine(26).dead && Machine(27).dead);

                // The next one, thrown under the bomb lift, throws the lift up; it falls back.
                Machine lift = Machine(28);
                bomb = StompForBomb(3300);
                PickUp(bomb);
                ThrowRightFrom(4100);
                fixture.Hold(Keys.Left);
                Until(() => Player.world.X < 3900, 2);
                fixture.Hold();
                Until(() => lift.world.Y < 1300, 10);
                Until(() => lift.world.Y == 1400, 3);
                Assert.Equal(20, Player.health);

                // A fruit from the fruit plant, thrown to the eater, opens the fruit ground.
                fixture.Load("Level_0403");
                Stand(9150);
                MachineFruit fruit = Game.level.machineLayer.machines.OfType<MachineFruit>().Single();
                PickUp(fruit);
                ThrowRightFrom(9350);
                Until(() => Machine(43).dead, 4);
                // On past it, the fruit-eating walker bites.
                fixture.Hold(Keys.Right);
                Until(() => Player.world.X > 10200, 2);
                Until(() => Player.health < 20, 3);
                fixture.Hold();
            });
        }

        /// <summary>
        /// Drops the player onto the platform from 200 above its middle and waits until he
        /// stands on it.
        /// </summary>
        void DropOnto(Machine platform)
        {
            fixture.Hold();
            Player.world = new Vector3(platform.WorldCenter.X - 37, platform.world.Y - 200, 0);
            fixture.Frame(Step);
            Until(() => Player.isOnGround(), 2);
        }

        [Fact]
        public void PlatformsCarryThePlayerAndLetHimDownWhenTheyGo()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0103");
                // The lift carries the player from the floor up to the ledge.
                Machine lift = Machine(22);
                // (machines run while on screen; it waits a second at the bottom: catch the start
                // of that wait)
                Stand(2000);
                Until(() => lift.world.Y != 1500, 8);
                Until(() => lift.world.Y == 1500, 8);
                DropOnto(lift);
                Assert.Equal(1450, Player.world.Y);
                Until(() => Player.prevMovingPlatform == lift && Player.world.Y < 1400, 2);
                Until(() => lift.world.Y == 1000, 3);
                fixture.Hold(Keys.Right);
                Until(() => Player.world.X > 2500, 1);
                fixture.Hold();
                Until(() => Player.isIdling(), 1);
                Assert.Equal(950, Player.world.Y, 2);

                // The wall platform holds the player until it turns away into the wall.
                fixture.Load("Level_0303");
                Machine wall = Machine(44);
                DropOnto(wall);
                Assert.Equal(1250, Player.world.Y);
                Until(() => Player.world.Y == 1500, 8);

                // The bubble platform carries the player a second, then hides and drops him; the
                // stomp-up ground rises with a player who stomps on it.
                fixture.Load("Level_0403");
                Machine bubble = Machine(29);
                DropOnto(bubble);
                Until(() => Player.prevMovingPlatform == bubble, 1);
                Until(() => Player.world.Y == 1500, 3);
                Machine ground = Machine(40);
                DropOnto(ground);
                fixture.Hold(Keys.Space);
                Wait(0.2f);
                fixture.Hold(Keys.Down);
                Until(() => ground.world.Y < 1200 && Player.isOnGround(), 2);
                fixture.Hold();
                Assert.Equal(ground.world.Y - 100, Player.world.Y, 0);
            });
        }

        [Fact]
        public void HookClawsCatchThePlayerOnEachSideAndHeJumpsOrDropsOff()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0403");

                // Left face of the pillar: the player hangs left of the claw facing it, and
                // pushing away from the pillar and jumping throws him off to the left, well away.
                float hangX = Catch(20, new Vector3(-52, 9, 0), Direction.Left).world.X - 52;
                Assert.Equal(Direction.Right, Player.direction);
                fixture.Hold(Keys.Left);
                fixture.Frame(Step);
                fixture.Hold(Keys.Left, Keys.Space);
                Until(() => Player.currentState == Player.jumpState, 1);
                Assert.True(Player.velocity.X < 0 && Player.velocity.Y < 0);
                Assert.Equal(Direction.Left, Player.direction);
                Until(() => Player.world.X < hangX - 200, 0.5f);

                // The right face mirrors it.
                Catch(21, new Vector3(52, 10, 0), Direction.Right);
                Assert.Equal(Direction.Left, Player.direction);
                fixture.Hold(Keys.Right);
                fixture.Frame(Step);
                fixture.Hold(Keys.Right, Keys.Space);
                Until(() => Player.currentState == Player.jumpState, 1);
                Assert.True(Player.velocity.X > 0 && Player.velocity.Y < 0);

                // Hanging from below: looking up and jumping goes straight up.
                float hangY = Catch(22, new Vector3(10, 60, 0), Direction.Up).world.Y + 60;
                fixture.Hold(Keys.Up);
                Wait(0.6f);
                fixture.Hold(Keys.Up, Keys.Space);
                Until(() => Player.currentState == Player.jumpState, 1);
                Until(() => Player.world.Y < hangY - 100, 1);

                // Hanging on from above: down lets go.
                Catch(23, new Vector3(-6, 70, 0), Direction.Down);
                fixture.Hold(Keys.Down);
                Until(() => Player.currentState == Player.fallState, 1);
                fixture.Hold();
                Until(() => Player.isOnGround(), 2);
            });
        }

        /// <summary>
        /// Stands the player (with full health) at x until what is there hurts him.
        /// </summary>
        void HurtAt(float x, float maxSeconds)
        {
            Until(() => !Player.isProtected() && !Player.die, 4);
            Stand(x);
            int health = Player.health;
            Until(() => Player.health < health, maxSeconds);
        }

        [Fact]
        public void SpikesGeysersPipeTrapsAcidAndTheCrosshairHurtOrKill()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0303");
                // (through checkpoint 11 first)
                Stand(4100);
                fixture.Hold(Keys.Right);
                Until(() => Game.level.activedCheckPoint.id == 11, 1);
                // spikes coming out of the floor
                HurtAt(4800, 5);
                Assert.Equal(10, Player.health);
                // the geyser's gas; a second hit kills, and the player respawns at checkpoint 11
                HurtAt(6100, 5);
                Until(() => Player.dead, 8);
                Until(() => Player.isIdling() && Player.isOnGround(), 10);
                Assert.Equal(new Vector3(4350, 1500, 0), Player.world);
                Assert.Equal(20, Player.health);
                // the pipe trap's radioactive balls, rolling left where they land
                HurtAt(6400, 5);
                Assert.Equal(10, Player.health);
                // the acid under the radioactive floor drowns
                Until(() => !Player.isProtected(), 4);
                Stand(7850);
                fixture.Hold(Keys.Right);
                Until(() => Player.dead, 8);
                fixture.Hold();
                Until(() => Player.isIdling() && Player.isOnGround(), 10);
                Assert.Equal(new Vector3(4350, 1500, 0), Player.world);
                // the crosshair over a player in its targeting zone chases him and shoots him dead
                Stand(10950);
                Until(() => Player.die, 5);
                fixture.Hold();
            });
        }

        [Fact]
        public void AButtonOpensItsDoorAndACameraClosesOneThatTheRestrictedAreaOpens()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0303");
                MachineDoor door = (MachineDoor)Machine(22);
                MachineAlert alert = (MachineAlert)Machine(21);
                // The closed door stops the player, and its alert light is on.
                fixture.Hold(Keys.Right);
                Until(() => Player.world.X > 1200, 2);
                Wait(0.3f);
                Assert.Equal(door.world.X, Player.world.X + Player.collisionBox.boundingBox.Max.X, 1);
                Assert.False(door.IsOpen());
                Assert.Same(alert.active, alert.animation);
                // Pressing the action key on the button opens it.
                Stand(900);
                fixture.Tap(Keys.E);
                Until(() => Player.currentState == Player.playerPressButton, 1);
                Until(() => door.IsOpen(), 1);
                Until(() => alert.animation == alert.idle, 1);
                Until(() => Player.isIdling(), 2);
                fixture.Hold(Keys.Right);
                Until(() => Player.world.X > 1500, 2);

                // The camera sees the player under it while it watches and closes the open
                // door 25; the restricted area opens it for a player past its middle.
                MachineDoor door2 = (MachineDoor)Machine(25);
                MachineCamera camera = (MachineCamera)Machine(23);
                Assert.True(door2.IsOpen());
                Stand(camera.WorldCenter.X - 37);
                Until(() => !door2.IsOpen(), 4);
                Assert.Same(camera.active, camera.animation);
                fixture.Hold(Keys.Right);
                Until(() => door2.IsOpen(), 2);
                Until(() => Player.world.X > 2800, 2);
                fixture.Hold();
            });
        }

        [Fact]
        public void ATeleportSendsThePlayerToItsExitPastTheWall()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0303");
                MachineTeleport entry = (MachineTeleport)Machine(28), exit = (MachineTeleport)Machine(29);
                // Under the entry, facing left, the action key starts the teleport.
                Stand(entry.WorldCenter.X - 37);
                fixture.Tap(Keys.Left);
                Until(() => Player.isIdling() && Player.direction == Direction.Left, 1);
                fixture.Tap(Keys.E);
                Until(() => Player.currentState == Player.playerTeleport, 1);
                Assert.Same(entry.idleToActive, entry.animation);
                // After the fade the player comes out under the exit, past the wall, and falls to
                // the floor.
                Until(() => Player.world.X > 3650, 5);
                Assert.Equal(exit.WorldCenter + new Vector3(-50, 80, 0), Player.world);
                Assert.Same(exit.active, exit.animation);
                Until(() => Player.currentState == Player.fallState, 3);
                Until(() => Player.isIdling() && Player.isOnGround(), 2);
                Assert.Equal(1500, Player.world.Y);
                fixture.Hold();
            });
        }
    }
}
