using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// The enemies of the story maps Level_0102 .. Level_0402, loaded by TheGame.LoadLevel and met
    /// from the player's side with the game's keys, in the game's largest frames.
    /// </summary>
    [Collection("game")]
    public class EnemyTests : GameTest
    {
        public EnemyTests(GameFixture fixture)
            : base(fixture)
        {
        }

        Enemy Placed(int definitionId)
        {
            return Game.level.enemyLayer.enemies.Single(e => e.gameObject.definitionId == definitionId);
        }

        /// <summary>
        /// Puts the player on the floor at x and waits until it stands there.
        /// </summary>
        void StandAt(float x)
        {
            Player.world = new Vector3(x, 1500, 0);
            fixture.FramesUntil(() => Player.isOnGround(), 2, Step);
        }

        /// <summary>
        /// Waits in the walking enemy's way, jumps as it comes near and comes down on it, with the
        /// stomp (Down) or without it, until the condition holds.
        /// </summary>
        void LandOn(Enemy enemy, bool stomp, Func<bool> until, float step = Step)
        {
            fixture.FramesUntil(() =>
            {
                float dx = Math.Abs(enemy.WorldCenter.X - Player.WorldCenter.X);
                fixture.Hold(Player.isOnGround() ? (dx < 130 ? new[] { Keys.Space } : new Keys[0]) : stomp && dx < 100 ? new[] { Keys.Down } : new Keys[0]);
                return until();
            }, 5, step);
            fixture.Hold();
        }

        /// <summary>
        /// A place on the floor 200 ahead of the enemy in the way it faces.
        /// </summary>
        static float Ahead(Enemy enemy)
        {
            return enemy.world.X + enemy.getDirectionFactor() * 200;
        }

        [Fact]
        public void WalkersPatrolBetweenTheirTurnRegionsAndDieToAStompAndRollersComeAndGoFromTheirRegions()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0102");
                // Enemy_01 patrols between the EnemyTurn regions at 1100 and 1900.
                Enemy walker = Placed(211);
                StandAt(900);
                float left = walker.world.X, right = left;
                int turns = 0;
                Oozi.Model.Direction facing = walker.direction;
                for (float t = 0; t < 12; t += Step)
                {
                    fixture.Frame(Step);
                    left = Math.Min(left, walker.world.X);
                    right = Math.Max(right, walker.world.X + 100);
                    if (walker.direction != facing)
                    {
                        turns++;
                        facing = walker.direction;
                    }
                    Assert.Equal(1600, walker.world.Y + walker.collisionBox.boundingBox.Max.Y, 0);
                }
                Assert.True(turns >= 2);
                Assert.InRange(left, 1090, 1150);
                Assert.InRange(right, 1850, 1910);

                // Enemy_02 walks a step whose top, 1500, lies on a line of the 300-unit collision
                // box map, and stands on it every frame.
                Enemy step = Placed(212);
                StandAt(3650);
                fixture.FramesUntil(() => step.translation != Vector2.Zero, 2, Step);
                for (float t = 0; t < 3; t += Step)
                {
                    fixture.Frame(Step);
                    Assert.Equal(1500, step.world.Y + step.collisionBox.boundingBox.Max.Y, 0);
                    Assert.True(step.forceCollision.Y < 0);
                }

                // A stomp kills the walker and gives its score.
                StandAt(Ahead(walker));
                int score = Player.score;
                LandOn(walker, true, () => walker.die);
                Assert.True(Player.isStomping());
                fixture.FramesUntil(() => walker.dead, 2, Step);
                Assert.Equal(score + walker.score, Player.score);
                Assert.Equal(20, Player.health);

                // A spawn region sends a hedgehog rolling left, and the remove region ends it.
                StandAt(12600);
                Enemy hedgehog = null;
                fixture.FramesUntil(() => (hedgehog = Game.level.enemyLayer.loop.FirstOrDefault(e => e.gameObject.definitionId == 678 && !e.dead)) != null, 6, Step);
                float x = hedgehog.world.X;
                fixture.FramesUntil(() => hedgehog.dead, 10, Step);
                Assert.InRange(hedgehog.world.X, 10900, 11000);
                Assert.True(hedgehog.world.X < x - 400);
            });
        }

        [Fact]
        public void FlyersFollowTheirMarkersAndJumpersAndFishLeaveTheGroundAndComeBack()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0102");
                // W1_Wasp_01 flies between markers 600 apart and the spider jumps where it stands.
                Enemy wasp = Placed(685), spider = Placed(684), fish = Placed(674);
                float spiderStart = spider.world.Y;
                StandAt(6760);
                float waspLeft = wasp.world.X, waspRight = waspLeft, spiderTop = spiderStart;
                bool spiderBack = false;
                for (float t = 0; t < 7; t += Step)
                {
                    fixture.Frame(Step);
                    waspLeft = Math.Min(waspLeft, wasp.world.X);
                    waspRight = Math.Max(waspRight, wasp.world.X);
                    Assert.Equal(1300, wasp.world.Y, 0);
                    spiderTop = Math.Min(spiderTop, spider.world.Y);
                    spiderBack |= spiderTop < spiderStart - 100 && spider.world.Y == spiderStart;
                }
                Assert.InRange(waspRight - waspLeft, 590, 610);
                Assert.True(spiderBack);

                // The fish jumps out of its pit and falls back into the water.
                float fishStart = fish.world.Y, fishTop = fishStart;
                StandAt(5700);
                fixture.FramesUntil(() => (fishTop = Math.Min(fishTop, fish.world.Y)) < 1500 && fish.world.Y == fishStart, 5, Step);
                Assert.Equal(20, Player.health);
            });
        }

        [Fact]
        public void ShootersFireBulletsThatHurtThePlayerAndVanish()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0302");
                // W3_RadioactiveMonster_03 (EnemyShoot) fires its pooled machine bullets to the left.
                Enemy shooter = Placed(705);
                MachineBullet[] pool = Game.level.machineLayer.machines.OfType<MachineBullet>().Where(b => b.gameObject.id == -(10000 + shooter.id)).ToArray();
                Assert.Equal(5, pool.Length);
                StandAt(6420);
                MachineBullet bullet = null;
                fixture.FramesUntil(() => (bullet = pool.FirstOrDefault(b => !b.dead)) != null, 3, Step);
                float x = bullet.world.X;
                fixture.FramesUntil(() => Player.health < 20, 2, Step);
                Assert.True(bullet.world.X < x - 100);
                fixture.FramesUntil(() => bullet.dead, 1, Step);

                // W3_Robot_02 (EnemyShootOnSight) stops and fires an enemy bullet at a player its
                // region reports ahead of it.
                Enemy robot = Placed(708);
                StandAt(8560);
                fixture.FramesUntil(() => !Player.isProtected(), 3, Step);
                Player.health = 20;
                EnemyBullet shot = null;
                fixture.FramesUntil(() => (shot = Game.level.enemyLayer.loop.OfType<EnemyBullet>().FirstOrDefault(b => b.gameObject.definitionId == 1214 && !b.dead)) != null, 3, Step);
                x = shot.world.X;
                fixture.FramesUntil(() => Player.health < 20, 2, Step);
                Assert.True(shot.world.X < x);
                Assert.True(shot.dead);
                Assert.False(robot.die);

                // W3_BiohazardMonster_04 (EnemyShootEnemy), under its shelf, aims its bullet at a
                // player below it.
                Enemy aimer = Placed(701);
                fixture.FramesUntil(() => !Player.isProtected(), 3, Step);
                Player.health = 20;
                StandAt(aimer.world.X + 100);
                fixture.FramesUntil(() => (shot = Game.level.enemyLayer.loop.OfType<EnemyBullet>().FirstOrDefault(b => b.gameObject.definitionId == 1255 && !b.dead)) != null, 2, Step);
                fixture.FramesUntil(() => shot.dead, 2, Step);
                Assert.True(shot.world.Y > Player.world.Y - 100);
                fixture.FramesUntil(() => Player.health < 20, 1, Step);
            });
        }

        [Fact]
        public void ScatterShootersLobTheirFourBulletsUp()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0202");
                // W2_FireMonster_03 and W2_RockMonster_04 (EnemyScatterShoot) let their pooled
                // machine bullets go 1.8 s into their fire animation, up in a fan.
                foreach (int definitionId in new[] { 690, 696 })
                {
                    Enemy shooter = Placed(definitionId);
                    MachineBullet[] fan = Game.level.machineLayer.machines.OfType<MachineBullet>().Where(b => b.gameObject.id == -(10000 + shooter.id)).ToArray();
                    Assert.Equal(4, fan.Length);
                    StandAt(shooter.world.X - 600);
                    fixture.FramesUntil(() => fan.All(b => !b.dead), 7, Step);
                    fixture.FramesUntil(() => fan.All(b => b.world.Y < shooter.world.Y - 100), 1, Step);
                }
            });
        }

        [Fact]
        public void AStompedSplitterLetsOutTwoSmallOnesThatWalkApart()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0402");
                Enemy big = Placed(711);
                StandAt(Ahead(big));
                LandOn(big, true, () => big.die);
                EnemySplitSmall[] smalls = Game.level.enemyLayer.loop.OfType<EnemySplitSmall>().Where(e => !e.dead).OrderBy(e => e.direction).ToArray();
                Assert.Equal(2, smalls.Length);
                Assert.Equal(Oozi.Model.Direction.Left, smalls[0].direction);
                Assert.Equal(Oozi.Model.Direction.Right, smalls[1].direction);
                fixture.FramesUntil(() => big.dead, 2, Step);
                for (float t = 0; t < 1; t += Step)
                {
                    fixture.Frame(Step);
                }
                Assert.True(smalls[1].world.X - smalls[0].world.X > 100);

            });
        }

        [Fact]
        public void AnExploderHurtsWhoStompsItAndAStunnedOnePunchedFliesIntoAnother()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0302");
                // W3_BiohazardMonster_01 blows up under the stomp and the blast hurts the player.
                Enemy exploder = Placed(698);
                StandAt(Ahead(exploder));
                LandOn(exploder, true, () => exploder.die);
                fixture.FramesUntil(() => exploder.dead, 2, Step);
                Assert.Equal(10, Player.health);

                // A jump on W3_Robot_01 stuns it; the action key punches it into W3_Robot_02. Its
                // flight starts 4 above the floor and checks the ground with its last walking step,
                // so this is played in the frames of the real game.
                Enemy robot = Placed(707), other = Placed(708);
                fixture.FramesUntil(() => !Player.isProtected(), 3, Step);
                StandAt(Ahead(robot));
                Oozi.Model.AnimationDefinition move = Game.level.loadAnimation(robot.gameObject, "move"), stun = Game.level.loadAnimation(robot.gameObject, "stun");
                LandOn(robot, false, () => robot.animation != move, 1 / 60f);
                fixture.FramesUntil(() =>
                {
                    bool left = Player.WorldCenter.X < robot.WorldCenter.X - 20;
                    fixture.Hold(!Player.isOnGround() ? (left ? new Keys[0] : new[] { Keys.Left }) : robot.animation == stun ? new[] { Keys.E } : new Keys[0]);
                    return Player.currentState == Player.punchState;
                }, 3, 1 / 60f);
                fixture.Hold();
                float x = robot.world.X;
                fixture.FramesUntil(() => robot.die, 3, 1 / 60f);
                Assert.Equal(Oozi.Model.Direction.Right, robot.direction);
                Assert.True(other.die);
                Assert.True(robot.world.X > x + 500);
            });
        }

        [Fact]
        public void AFireMonsterHurtsAPlayerWhoStompsItAndLivesOn()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0202");
                Enemy monster = Placed(688);
                StandAt(Ahead(monster));
                LandOn(monster, true, () => Player.health < 20);
                Assert.True(Player.isStomping() || Player.WasStomping);
                for (float t = 0; t < 1; t += Step)
                {
                    fixture.Frame(Step);
                }
                Assert.False(monster.die || monster.dead);
            });
        }
    }
}
