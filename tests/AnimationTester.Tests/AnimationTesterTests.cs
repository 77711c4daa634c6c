using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// The real AnimationTester, run for its first frame, then driven through its own Update with
    /// keys pressed in the platform's keyboard list (as GameFixture does for TheGame).
    /// </summary>
    public class AnimationTesterTests
    {
        static readonly MethodInfo update = typeof(Game).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly FieldInfo pressedKeys = typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic);

        AnimationTester tester;
        TimeSpan total;

        [Fact]
        public void ItsKeysStepThroughTheListBothWaysAndChangeTheZoomAndTheTime()
        {
            // Content/tester.conf is read relative to the working directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (tester = new AnimationTester())
            {
                tester.RunOneFrame();
                Assert.Equal(3, Get<AnimationDefinition[]>("animation").Length);

                // Space steps forward once per press and wraps to the first; Left Ctrl steps back
                // and wraps to the last.
                Frame(0.1f, Keys.Space);
                Frame(0.1f, Keys.Space);
                Assert.Equal(1, Get<int>("animationIndex"));
                Frame(0.1f);
                Frame(0.1f, Keys.Space);
                Frame(0.1f);
                Frame(0.1f, Keys.Space);
                Assert.Equal(0, Get<int>("animationIndex"));
                Frame(0.1f, Keys.LeftControl);
                Assert.Equal(2, Get<int>("animationIndex"));

                // + zooms in by 0.1, and by 1 with Shift held; - zooms out.
                Frame(0.1f, Keys.OemPlus);
                Assert.Equal(10.1f, Get<float>("scale"), 3);
                Frame(0.1f, Keys.LeftShift, Keys.OemMinus);
                Assert.Equal(9.1f, Get<float>("scale"), 3);

                // Right scrubs forward by the frame's time; Left scrubs back, not below zero.
                Frame(0.5f, Keys.Right);
                Assert.Equal(0.5f, Get<float>("_playTime"), 3);
                Frame(1f, Keys.Left);
                Assert.Equal(0f, Get<float>("_playTime"));
            }
        }

        /// <summary>
        /// One update of the tester with exactly these keys held.
        /// </summary>
        void Frame(float seconds, params Keys[] keys)
        {
            List<Keys> pressed = (List<Keys>)pressedKeys.GetValue(null);
            pressed.Clear();
            pressed.AddRange(keys);
            total += TimeSpan.FromSeconds(seconds);
            update.Invoke(tester, new object[] { new GameTime(total, TimeSpan.FromSeconds(seconds)) });
        }

        T Get<T>(string field)
        {
            return (T)typeof(AnimationTester).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tester);
        }
    }
}
