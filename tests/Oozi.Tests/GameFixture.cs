using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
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
        /// One frame of TheGame (update, particles, queued graphics work, draw); call on the game
        /// thread.
        /// </summary>
        public GameTime Frame(float seconds = 1 / 60f)
        {
            total += TimeSpan.FromSeconds(seconds);
            GameTime gameTime = new GameTime(total, TimeSpan.FromSeconds(seconds));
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

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
