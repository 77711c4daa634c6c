using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// Starts the real TheGame once, without the launcher's number, on one thread that owns the
    /// graphics context, and lets it run its first frame. Tests then drive the game's objects on
    /// that thread with their own GameTime.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>
        /// The largest frame step the level physics takes.
        /// </summary>
        public const float Step = 0.05f;

        static readonly MethodInfo update = typeof(Game).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly MethodInfo draw = typeof(Game).GetMethod("Draw", BindingFlags.Instance | BindingFlags.NonPublic);
        // Runs the work other threads (the level loader) queue for the graphics thread, as the
        // platform's run loop does each frame.
        static readonly MethodInfo runQueued = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        // The list of pressed keys that the SDL platform fills from key events and
        // Keyboard.GetState reads; tests press keys there, below the engine's input poll.
        static readonly FieldInfo pressedKeys = typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic);

        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        TimeSpan total;

        public TheGame Game { get; private set; }
        public bool ExitRequested { get; private set; }
        public string SaveFolder { get; private set; }
        /// <summary>
        /// The states the first menu passed through, from its first frame to the main menu.
        /// </summary>
        public List<string> StartStates { get; private set; }

        public GameFixture()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "oozi-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", SaveFolder);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            Run(() =>
            {
                Game = new TheGame(new string[0]);
                Game.Exiting += (sender, args) => ExitRequested = true;
                Game.RunOneFrame();
                StartStates = new List<string>();
                FramesUntil(() =>
                {
                    string state = UIMenu.Get.StateMachine.CurrentState.GetType().Name;
                    if (StartStates.Count == 0 || StartStates[StartStates.Count - 1] != state)
                    {
                        StartStates.Add(state);
                    }
                    return state == "MainMenuState";
                }, 20);
            });
        }

        public void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Holds exactly these keys down from the next input poll on (none: all released).
        /// </summary>
        public void Hold(params Keys[] keys)
        {
            List<Keys> pressed = (List<Keys>)pressedKeys.GetValue(null);
            pressed.Clear();
            pressed.AddRange(keys);
        }

        /// <summary>
        /// Presses and releases a key over two frames.
        /// </summary>
        public void Tap(Keys key)
        {
            Hold(key);
            Frame();
            Hold();
            Frame();
        }

        /// <summary>
        /// One frame of TheGame (the framework's own update, which frees finished sounds, then the
        /// game's update, particles, queued graphics work, draw); call on the game thread.
        /// </summary>
        public GameTime Frame(float seconds = 1 / 60f)
        {
            total += TimeSpan.FromSeconds(seconds);
            GameTime gameTime = new GameTime(total, TimeSpan.FromSeconds(seconds));
            FrameworkDispatcher.Update();
            update.Invoke(Game, new object[] { gameTime });
            Game.ParticleManager.UpdateParticles();
            runQueued.Invoke(null, null);
            draw.Invoke(Game, new object[] { gameTime });
            return gameTime;
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the given number of seconds of game
        /// time.
        /// </summary>
        public void FramesUntil(Func<bool> condition, float maxSeconds = 30, float step = 1 / 30f)
        {
            for (float time = 0; !condition(); time += step)
            {
                Assert.True(time < maxSeconds, "condition not reached in " + maxSeconds + " s of game time");
                Frame(step);
                // The level loader runs on its own thread; give it real time too.
                if (Game.IsLoading)
                {
                    Thread.Sleep(2);
                }
            }
        }

        /// <summary>
        /// Loads the level through TheGame.LoadLevel and plays it to its start.
        /// </summary>
        public void Load(string name)
        {
            Game.LoadLevel(name);
            Frame();
            Play();
        }

        /// <summary>
        /// Waits out a level load: a key passes the loading screen, then the start screens run
        /// until the player stands at the start checkpoint.
        /// </summary>
        public void Play()
        {
            FramesUntil(() => Game.level != null && !Game.IsLoading);
            for (int i = 0; i < 100 && Game.gameScreenLoading.Enabled; i++)
            {
                Tap(Keys.LeftControl);
            }
            FramesUntil(() => Game.level.player.isIdling() && Game.level.player.isOnGround(), 10, Step);
        }

        /// <summary>
        /// Waits for the level-failed screen's buttons to show, then chooses one with the keys:
        /// Down once per place (1: restart, 2: quit), then Enter.
        /// </summary>
        public void ChooseOnFailedScreen(int button)
        {
            for (int i = 0; i < 60; i++)
            {
                Frame(Step);
            }
            for (int i = 0; i < button; i++)
            {
                Tap(Keys.Down);
            }
            Tap(Keys.Enter);
        }

        /// <summary>
        /// Runs a story map of the base layouts from its start to its level-complete screen with the
        /// game's keys, collecting the secret stars on the way: Level_0101's map (world 1) or a
        /// world's base map (Level_0201, Level_0301, Level_0401).
        /// </summary>
        public void RunToTheEnd()
        {
            Level level = Game.level;
            Player player = level.player;
            // Level_0101: the jump platform is stomped for the secret star above it and the block
            // before the end is jumped over. The base maps: world 2's lava pit is jumped over.
            int[] secretStars = level.WorldNumber == 1 ? new[] { 3000, 3300, 4900, 5150 } : new[] { 1200, 2500, 4800, 5600, 6800 };
            FramesUntil(() =>
            {
                float x = player.world.X;
                bool platform = level.WorldNumber == 1 && x > 2250 && level.secretStarsCollected == 0;
                // A jump from 210 before a star meets it at the top of the jump.
                bool hop = player.isOnGround() && Array.Exists(secretStars, star => x > star - 260 && x < star - 160)
                    || level.WorldNumber == 1 && x > 4400 && x < 4600 || level.WorldNumber == 2 && x > 3350 && x < 3450;
                Hold(platform && x > 2390 ? new[] { Keys.Down } : platform || hop ? new[] { Keys.Right, Keys.Space } : new[] { Keys.Right });
                return level.levelCompleteScreen.isPresented();
            }, 30, Step);
            Hold();
        }

        /// <summary>
        /// Back to the main menu by the game's own path, ready for keys. The pointer rests in a
        /// corner, away from the items it would hover (a level in play keeps it pinned).
        /// </summary>
        public void MainMenu()
        {
            UIMenu old = UIMenu.Get;
            Game.ReturnToMainMenu();
            InputModule.Get.MouseControl.PinMouse = false;
            Mouse.SetPosition(0, 0);
            FramesUntil(() => UIMenu.Get != old);
            At("MainMenuState");
        }

        /// <summary>
        /// Waits for the menu state and a second in it, by which its elements are shown and take keys.
        /// </summary>
        public void At(string state)
        {
            FramesUntil(() => UIMenu.Get.StateMachine.CurrentState.GetType().Name == state && UIMenu.Get.StateMachine.TimeInActiveState > 1, 10);
        }

        public void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                Tap(key);
            }
        }

        /// <summary>
        /// Reads the save into a fresh GameState as TheGame's constructor does at a start.
        /// </summary>
        public GameState LoadSave()
        {
            GameState state = new GameState();
            state.StartLoadingSaveFile();
            while (IndieEngine.StorageModule.Get.IsWorking)
            {
                Thread.Sleep(1);
            }
            state.LoadFromStorageData();
            return state;
        }

        public void Dispose()
        {
            work.CompleteAdding();
            if (Directory.Exists(SaveFolder))
            {
                Directory.Delete(SaveFolder, true);
            }
        }
    }

    /// <summary>
    /// A test class of the game collection: the fixture, its game and the player of its level.
    /// </summary>
    public abstract class GameTest
    {
        protected const float Step = GameFixture.Step;
        protected readonly GameFixture fixture;

        protected GameTest(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        protected TheGame Game
        {
            get { return fixture.Game; }
        }

        protected Player Player
        {
            get { return fixture.Game.level.player; }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
