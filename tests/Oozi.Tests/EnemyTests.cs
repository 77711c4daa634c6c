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
    public class EnemyTests
    {
        const float Step = 0.05f;
        readonly GameFixture fixture;

        public EnemyTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        TheGame Game
        {
            get { return fixture.Game; }
        }

        Player Player
        {
            get { return fixture.Game.level.player; }
        }

        void Load(string name)
        {
            Game.LoadLevel(name);
            fixture.Frame();
            fixture.FramesUntil(() => Game.level != null && !Game.IsLoading);
            for (int i = 0; i < 100 && Game.gameScreenLoading.Enabled; i++)
            {
                fixture.Tap(Keys.LeftControl);
            }
            fixture.FramesUntil(() => Player.isIdling() && Player.isOnGround(), 10, Step);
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
        void LandOn(Enemy enemy, bool stomp, Func<bool> until)
        {
            fixture.FramesUntil(() =>
            {
                float dx = Math.Abs(enemy.WorldCenter.X - Player.WorldCenter.X);
                fixture.Hold(Player.isOnGround() ? (dx < 130 ? new[] { Keys.Space } : new Keys[0]) : stomp && dx < 100 ? new[] { Keys.Down } : new Keys[0]);
                return until();
            }, 5, Step);
            fixture.Hold();
        }

        /// <summary>
        /// A place on the floor 300 ahead of the enemy in the way it faces.
        /// </summary>
        static float Ahead(Enemy enemy)
        {
            return enemy.world.X + enemy.getDirectionFactor() * 300;
        }

        [Fact]
        public void WalkersPatrolBetweenTheirTurnRegionsAndDieToAStompAndRollersComeAndGoFromTheirRegions()
        {
            fixture.Run(() =>
            {
                Load("Level_0102");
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
    }
}
