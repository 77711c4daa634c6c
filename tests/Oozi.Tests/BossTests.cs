using System;
using System.Collections.Generic;
using System.Reflection;
using IndieEngine.Components;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// The boss levels loaded by TheGame.LoadLevel and fought with the game's keys, in the game's
    /// largest frames: a boss's fight to its defeat, the movies and levels that follow, and the
    /// player's death in a fight.
    /// </summary>
    [Collection("game")]
    public class BossTests : GameTest
    {
        public BossTests(GameFixture fixture)
            : base(fixture)
        {
        }

        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        }

        static int Cycle(Enemy boss)
        {
            return (int)Field(Field(boss, "machine"), "cycle");
        }

        /// <summary>
        /// The animation each of the boss interface's three health icons plays: 0 show, 1 idle, 2
        /// hide.
        /// </summary>
        int[] Health()
        {
            return Array.ConvertAll((D2GameScreenElement[])Field(Game.level.additionalUI, "healths"), e => e.GameScreenElement.PlayedAnimation);
        }

        /// <summary>
        /// The name of the state the boss's own state machine is in.
        /// </summary>
        static string State(Enemy boss)
        {
            return ((StateMachineComponent)Field(boss, "machine")).CurrentState.GetType().Name;
        }

        static string MenuState()
        {
            return UIMenu.Get.StateMachine.CurrentState.GetType().Name;
        }

        /// <summary>
        /// Loads a boss level (its easy-mode map on easy) as Play does, checking that the boss's
        /// versus screen shows while the player waits to appear, then the boss interface with its
        /// three health icons and the boss song; returns the boss.
        /// </summary>
        Enemy Load(string name, List<string> states)
        {
            Game.LoadLevel(name);
            fixture.Frame();
            fixture.FramesUntil(() => Game.level != null && !Game.IsLoading);
            Assert.True(Game.level.isBossLevel());
            Assert.IsType<D2BossInterface>(Game.level.additionalUI);
            Enemy boss = Game.level.enemyLayer.enemies.Find(e => e.GetType().Name.StartsWith("EnemyBoss"));
            D2Component versusScreen = (D2Component)Field(boss, "versusScreen");
            bool versus = false;
            states.Add(State(boss));
            for (int i = 0; i < 100 && Game.gameScreenLoading.Enabled; i++)
            {
                fixture.Tap(Keys.LeftControl);
            }
            fixture.FramesUntil(() =>
            {
                versus |= versusScreen.Enabled && Player.dead;
                Record(states, State(boss));
                return Player.isIdling() && Player.isOnGround();
            }, 10, Step);
            Assert.True(versus);
            Assert.False(versusScreen.Enabled);
            Assert.True((bool)Field(Game.level.additionalUI, "isShown"));
            Assert.DoesNotContain(2, Health());
            Assert.Same(Game.Content.Load<Microsoft.Xna.Framework.Media.Song>("World_2_Boss"), Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong);
            return boss;
        }

        static void Record(List<string> states, string state)
        {
            if (states[states.Count - 1] != state)
            {
                states.Add(state);
            }
        }

        /// <summary>
        /// The states in this order, each once or more, with others between.
        /// </summary>
        static void InOrder(List<string> states, params string[] expected)
        {
            int next = 0;
            foreach (string state in states)
            {
                if (next < expected.Length && state == expected[next])
                {
                    next++;
                }
            }
            Assert.True(next == expected.Length, "states: " + string.Join(" ", states));
        }

        /// <summary>
        /// After the level-complete screen: the next key plays the pause menu's movie; returns the
        /// states the pause menu passes until the condition holds.
        /// </summary>
        List<string> AfterTheLevel(string movie, Func<bool> until)
        {
            fixture.FramesUntil(() => Game.level.levelCompleteScreen.isPresented(), 5);
            UIMenu pauseMenu = UIMenu.Get;
            List<string> states = new List<string> { MenuState() };
            fixture.Tap(Keys.Enter);
            fixture.FramesUntil(() =>
            {
                Record(states, pauseMenu.StateMachine.CurrentState.GetType().Name);
                if (pauseMenu.StateMachine.CurrentState is UIMenu.MenuStateMachineComponent.PlayingMovieState)
                {
                    Assert.Equal(movie, Field(pauseMenu.StateMachine.CurrentState, "movie"));
                }
                return until();
            }, 15);
            return states;
        }

        /// <summary>
        /// Fights the last boss until the condition holds: while it shoots, the player is put above
        /// it, where it will be half a second later, and stomps.
        /// </summary>
        void Stomp(Enemy boss, Func<bool> until)
        {
            Vector3 last = boss.WorldCenter;
            fixture.FramesUntil(() =>
            {
                Vector3 ahead = boss.WorldCenter + (boss.WorldCenter - last) * 11;
                last = boss.WorldCenter;
                if (State(boss) == "StateAttack01" && Player.isOnGround())
                {
                    Player.world = ahead - Player.collisionBox.center + new Vector3(0, -400, 0);
                }
                fixture.Hold(State(boss) == "StateAttack01" && !Player.isOnGround() ? new[] { Keys.Down } : new Keys[0]);
                return until();
            }, 40, Step);
            fixture.Hold();
        }

        [Fact]
        public void TheFirstBossStompedThreeTimesInItsEasyCyclesDiesAndItsCutSceneLeadsToTheSecondWorld()
        {
            fixture.Run(() =>
            {
                Game.GameState.IsEasy = true;
                List<string> states = new List<string>();
                Enemy boss = Load("Level_0106", states);
                Assert.Equal("Casual/Level_0106_Cas", Game.level.levelName);

                // The player stands where the boss's stomps (at the player's 300-wide column, 113 to
                // 413 left of the player) miss, jumps its shots and its flights and, while it lies
                // open after its stomps, drops on it from above with a stomp.
                fixture.FramesUntil(() =>
                {
                    string state = State(boss);
                    Record(states, state);
                    // A shot from a reused bullet shows like the first.
                    Assert.DoesNotContain(Game.level.enemyLayer.enemies, e => e is EnemyBoss01.Bullet && !e.dead && !e.visible);
                    float x = Player.WorldCenter.X;
                    Vector3 hitPoint = (Vector3)Field(boss, "realPosition");
                    bool danger = Game.level.enemyLayer.enemies.Exists(e => e is EnemyBoss01.Bullet && !e.dead
                        && Math.Abs(e.WorldCenter.X - x) < 250 && Math.Sign(e.velocity.X) == Math.Sign(x - e.WorldCenter.X))
                        || state == "StateFly" && Math.Abs(hitPoint.X - x) < 350;
                    if (state == "StateVulnerable" && Player.isOnGround())
                    {
                        Player.world = hitPoint - Player.collisionBox.center + new Vector3(0, -300, 0);
                    }
                    fixture.Hold(state == "StateVulnerable" ? (Player.isOnGround() ? new Keys[0] : new[] { Keys.Down })
                        : danger && Player.isOnGround() ? new[] { Keys.Space }
                        : x < 800 ? new[] { Keys.Right } : x > 900 ? new[] { Keys.Left } : new Keys[0]);
                    return Game.level.isLevelComplete();
                }, 80, Step);
                fixture.Hold();
                InOrder(states, "StateVersusScreen", "StateShowing", "StateIdle", "StateShooting", "StateHiding", "StateFly", "StateStomping",
                    "StateVulnerable", "StateHit", "StateFly", "StateStomping", "StateVulnerable", "StateHit", "StateFly", "StateStomping", "StateVulnerable", "StateDead");
                Assert.False(Player.die || Player.dead);
                Assert.Equal(new[] { 2, 2, 2 }, Health());

                // The next key fades to the cut-scene, whose end loads the first level of world 2.
                List<string> menu = AfterTheLevel("skel/Worlds/Movies/CutScene_PC_01/CutScene_PC_01_Idle",
                    () => Game.IsLoading && Game.LevelIndex == Game.FindLevelIndex("Level_0201"));
                InOrder(menu, "PlayingMovieState", "LoadNextLevelState");
                fixture.Play();
                Assert.Equal("Casual/Level_0201_Cas", Game.level.levelName);
                Assert.Equal(2, Game.level.WorldNumber);
                Game.GameState.IsEasy = false;
            });
        }

        [Fact]
        public void TheLastBossStompedThreeTimesWhileItShootsDiesAndTheGameEndsAtTheGameFinishedScreen()
        {
            fixture.Run(() =>
            {
                List<string> states = new List<string>();
                Enemy boss = Load("Level_0406", states);
                Stomp(boss, () =>
                {
                    Record(states, State(boss));
                    return Game.level.isLevelComplete();
                });
                // The second stomp is followed by its ground slam, which breaks the fruit ground.
                InOrder(states, "StateVersusScreen", "StateShowing", "StateIdle", "StateAttack01", "StateRetreat", "StateAttack01", "StateRetreat",
                    "StateAttack03", "StateAttack01", "StateDead");
                Assert.True(Game.level.machineLayer.machines.TrueForAll(m => !(m is MachineGround) || m.dead));

                // The next key fades to the outro, whose end shows the game-finished screen, which
                // goes back to the main menu.
                UIMenu pauseMenu = UIMenu.Get;
                List<string> menu = AfterTheLevel("skel/Worlds/Movies/Outro_PC_01/Outro_PC_01_Idle",
                    () => UIMenu.Get != pauseMenu && MenuState() == "MainMenuState");
                InOrder(menu, "PlayingMovieState", "GameFinishedScreenState");
            });
        }

        [Fact]
        public void ThePlayerKilledByABossFailsTheLevelAndTheNextKeyStartsTheFightOver()
        {
            fixture.Run(() =>
            {
                List<string> states = new List<string>();
                Enemy boss = Load("Level_0406", states);
                Vector3 start = Player.world;

                // A stomp while it shoots takes one of its health icons.
                Stomp(boss, () => Cycle(boss) == 1);
                Assert.Equal(2, Health()[0]);

                // Standing between the fruit-ground platforms, the player is hit by the shots aimed
                // at it until it dies: a boss level fails at once (no respawn) and shows its own
                // banner.
                fixture.FramesUntil(() => Player.isOnGround(), 2, Step);
                fixture.Hold(Player.world.X < 950 ? Keys.Right : Keys.Left);
                fixture.FramesUntil(() => Math.Abs(Player.world.X - 950) < 50, 3, Step);
                fixture.Hold();
                fixture.FramesUntil(() => Player.die, 30, Step);
                Assert.True(Game.level.levelFailed);
                Assert.Equal("ChooseNextState", Game.level.levelFailedMachine.CurrentState.GetType().Name);
                Assert.True(Player.DisableInput);

                // A key, once the banner is up, starts the fight over at the versus screen, with
                // the boss's health whole and the player back at the start, and the boss attacks
                // again.
                fixture.FramesUntil(() =>
                {
                    fixture.Tap(Keys.Enter);
                    return State(boss) == "StateVersusScreen";
                }, 10, Step);
                fixture.FramesUntil(() => State(boss) == "StateAttack01", 15, Step);
                Assert.Equal(0, Cycle(boss));
                Assert.DoesNotContain(2, Health());
                Assert.False(Game.level.levelFailed);
                Assert.False(Player.die || Player.dead);
                Assert.Equal(start, Player.world);
                Assert.Equal(20, Player.health);
            });
        }
    }
}
