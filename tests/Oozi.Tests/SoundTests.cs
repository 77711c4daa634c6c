using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// Music and sound effects with the shipped settings (Content/default.conf), played into
    /// OpenAL's null output, and the start straight into a level from Content/localDev.conf.
    /// </summary>
    [Collection("game")]
    public class SoundTests : GameTest
    {
        // The instances SoundEffect.Play has started (MonoGame's pool) and the effect each plays.
        static readonly FieldInfo started = typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool").GetField("_playingInstances", BindingFlags.Static | BindingFlags.NonPublic);
        static readonly FieldInfo effect = typeof(SoundEffectInstance).GetField("_effect", BindingFlags.Instance | BindingFlags.NonPublic);

        public SoundTests(GameFixture fixture)
            : base(fixture)
        {
        }

        [Fact]
        public void ALevelPlaysItsWorldsSongsAndTheMenuItsOwn()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0101");
                // The first level (even index) of world 1 plays the world1a set, and a song that
                // ends is followed by one of the same set.
                Song world1a = Game.Content.Load<Song>("World_1");
                fixture.FramesUntil(() => MediaPlayer.State == MediaState.Playing, 1, Step);
                Assert.Same(world1a, MediaPlayer.Queue.ActiveSong);
                Assert.True(SpinWait.SpinUntil(() => MediaPlayer.State == MediaState.Stopped, 2000));
                fixture.Frame(Step);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Same(world1a, MediaPlayer.Queue.ActiveSong);

                // The level-complete screen silences it; back in the menu the menu's set plays.
                Game.level.showLevelComplete();
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                Game.ReturnToMainMenu();
                fixture.FramesUntil(() => MediaPlayer.State == MediaState.Playing, 5);
                Assert.Same(Game.Content.Load<Song>("Menu"), MediaPlayer.Queue.ActiveSong);
            });
        }

        [Fact]
        public void ALevelsSoundsPlayAndAContinuousSoundStopsWhenNoLongerAskedFor()
        {
            fixture.Run(() =>
            {
                fixture.Load("Level_0101");
                // Running into the first star plays one of the star sounds where the star was.
                fixture.Hold(Keys.Right);
                fixture.FramesUntil(() => Game.level.layerStar.stars[0].dead, 2, Step);
                fixture.Hold();
                SoundEffectInstance star = Started("Star_Collect_01", "Star_Collect_02", "Star_Collect_03").Last();
                Assert.Equal(SoundState.Playing, star.State);
                Assert.InRange(star.Volume, 0.01f, SoundModule.Get.UserSoundVolume * SoundModule.Get.GameVolume);

                // A continuous sound loops while its caller asks for it each frame.
                SoundEffectInstance slide = Game.ContinuousSoundLibrary["Player_SlideLow"];
                for (int i = 0; i < 2; i++)
                {
                    Game.level.playContinuousSound("Player_SlideLow", Game.level.PlayerPosition);
                    fixture.Frame(Step);
                    Assert.Equal(SoundState.Playing, slide.State);
                    Assert.True(slide.IsLooped);
                }
                fixture.Frame(Step);
                Assert.Equal(SoundState.Stopped, slide.State);
            });
        }

        [Fact]
        public void TheOptionsVolumesSetTheVolumeOfWhatPlays()
        {
            fixture.Run(() =>
            {
                float sound = SoundModule.Get.UserSoundVolume, music = MusicModule.Get.UserMusicVolume;
                fixture.MainMenu();
                fixture.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                fixture.At("OptionsState");
                // The sound volume (the first item): emptied, then two steps; each step plays a star
                // sound at the new volume.
                fixture.Press(Keys.Down);
                for (int i = 0; i < 10; i++)
                {
                    fixture.Press(Keys.Left);
                }
                fixture.Press(Keys.Right, Keys.Right);
                Assert.Equal(0.2f * SoundModule.Get.GameVolume, Started("Star_Collect_01").Last().Volume, 3);
                // The music volume (the second item): emptied, then four steps, for the menu's song.
                fixture.Press(Keys.Down);
                for (int i = 0; i < 10; i++)
                {
                    fixture.Press(Keys.Left);
                }
                Assert.Equal(0, MediaPlayer.Volume, 3);
                fixture.Press(Keys.Right, Keys.Right, Keys.Right, Keys.Right);
                Assert.Equal(0.4f * MusicModule.Get.GameMusicVolume, MediaPlayer.Volume, 3);
                Assert.Same(Game.Content.Load<Song>("Menu"), MediaPlayer.Queue.ActiveSong);
                SoundModule.Get.UserSoundVolume = sound;
                MusicModule.Get.UserMusicVolume = music;
                fixture.Press(Keys.Escape);
                fixture.At("MainMenuState");
            });
        }

        [Fact]
        public void LoadMapInLocalDevConfStartsStraightIntoThatLevel()
        {
            fixture.Run(() =>
            {
                // The settings line, read as TheGame's constructor reads it; the menu the start
                // makes loads the level, and it starts without a key.
                string file = Path.Combine("Content", "localDev.conf");
                File.WriteAllText(file, "LOAD_MAP=Level_0101\n");
                try
                {
                    new Configuration().loadFromFile("localDev.conf");
                    Game.ReturnToMainMenu();
                    fixture.FramesUntil(() => Game.IsLoading, 5);
                    fixture.FramesUntil(() => !Game.IsLoading && Game.level.player.isIdling() && Game.level.player.isOnGround(), 15, Step);
                }
                finally
                {
                    File.Delete(file);
                    Configuration.LOAD_MAP = "";
                }
                Assert.Equal("Level_0101", Game.level.levelName);
                Assert.Equal(10, Game.level.activedCheckPoint.id);
            });
        }

        static IEnumerable<SoundEffectInstance> Started(params string[] names)
        {
            List<SoundEffect> sounds = names.Select(name => TheGame.Get.SoundLibrary[name]).ToList();
            return ((List<SoundEffectInstance>)started.GetValue(null)).Where(instance => sounds.Contains((SoundEffect)effect.GetValue(instance)));
        }

    }
}
