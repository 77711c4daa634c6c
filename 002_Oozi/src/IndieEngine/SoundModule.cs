/*
 * Mixes sound effects and music. The game host calls SoundModule.Update and MusicModule.Update
 * once per frame, after the GameObjects update. One-shot effects play at once. Continuous effects
 * are gathered in a per-frame request table, which Update compares with the previous frame's table
 * to start, re-volume or stop looped instances. Music keeps one current song from the chosen set,
 * and when MediaPlayer reports it stopped, Update picks the next one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace IndieEngine
{
    /// <summary>
    /// Plays sound effects at volume x UserSoundVolume x GameVolume. A continuous sound plays
    /// looped for as long as it is asked for every frame, and stops in the first frame nobody asks.
    /// </summary>
    public class SoundModule
    {
        public static SoundModule Get { get; private set; }

        float userSoundVolume = 1f;
        float gameVolume = 1f;
        /// <summary>
        /// Instances asked for during this frame, each with the highest volume asked; Update turns
        /// this into playing and empties it.
        /// </summary>
        Dictionary<SoundEffectInstance, float> requested = new Dictionary<SoundEffectInstance, float>();
        /// <summary>
        /// Instances requested in the previous frame; Update stops any of them not asked for again.
        /// </summary>
        Dictionary<SoundEffectInstance, float> playing = new Dictionary<SoundEffectInstance, float>();

        public bool NoAudioHardware { get; set; }

        public float UserSoundVolume
        {
            get { return userSoundVolume; }
            set { userSoundVolume = MathHelper.Clamp(value, 0, 1); }
        }

        /// <summary>
        /// The game's own factor (0 while the window is inactive).
        /// </summary>
        public float GameVolume
        {
            get { return gameVolume; }
            set { gameVolume = MathHelper.Clamp(value, 0, 1); }
        }

        public SoundModule()
        {
            Get = this;
        }

        public void playSingleSound(SoundEffect sound, float volume)
        {
            // For example, volume 0.5 with user 0.8 and game 1 plays at 0.4; 2 x 0.8 clamps to 1,
            // and a product of 0 skips Play.
            float finalVolume = MathHelper.Clamp(volume * userSoundVolume * gameVolume, 0, 1);
            if (!NoAudioHardware && finalVolume > 0)
            {
                sound.Play(finalVolume, 0, 0);
            }
        }

        public void playContinuousSound(SoundEffectInstance sound, float volume)
        {
            float before;
            // Several callers may ask for the same instance in one frame and the loudest wins, so
            // requests of 0.3 and 0.8 play it at 0.8.
            requested[sound] = requested.TryGetValue(sound, out before) ? Math.Max(before, volume) : volume;
        }

        internal void Update()
        {
            // This runs before new requests are started, so an instance asked for in both frames
            // keeps playing without a restart.
            foreach (SoundEffectInstance sound in playing.Keys)
            {
                if (!requested.ContainsKey(sound))
                {
                    sound.Stop();
                }
            }
            if (!NoAudioHardware)
            {
                foreach (KeyValuePair<SoundEffectInstance, float> request in requested)
                {
                    SoundEffectInstance sound = request.Key;
                    sound.Volume = MathHelper.Clamp(request.Value * userSoundVolume * gameVolume, 0, 1);
                    if (sound.State == SoundState.Stopped)
                    {
                        sound.IsLooped = true;
                    }
                    // A paused instance is resumed and a stopped one started; a playing one only
                    // gets the new volume.
                    if (sound.State != SoundState.Playing)
                    {
                        sound.Play();
                    }
                }
            }
            // The swap reuses the old dictionary as the next frame's empty request table, so this
            // frame's requests become the set the next Update compares against, even with no audio
            // hardware.
            Dictionary<SoundEffectInstance, float> swap = playing;
            playing = requested;
            requested = swap;
            requested.Clear();
        }
    }

    /// <summary>
    /// Plays songs from named sets through MediaPlayer at UserMusicVolume x GameMusicVolume; when a
    /// song ends another random song of the current set follows. The set "" is silence.
    /// </summary>
    public class MusicModule
    {
        public static MusicModule Get { get; private set; }

        readonly Dictionary<string, List<Song>> sets = new Dictionary<string, List<Song>>();
        readonly Random random = new Random();
        string currentSet = "";
        /// <summary>
        /// Null whenever nothing should be playing; Update only chains to a new song while this is
        /// set.
        /// </summary>
        Song currentSong;
        float userMusicVolume = 1f;
        float gameMusicVolume = 1f;
        bool musicEnabled = true;

        public MusicModule()
        {
            Get = this;
        }

        public float UserMusicVolume
        {
            get { return userMusicVolume; }
            set
            {
                userMusicVolume = MathHelper.Clamp(value, 0, 1);
                ApplyVolume();
            }
        }

        public float GameMusicVolume
        {
            get { return gameMusicVolume; }
            set
            {
                gameMusicVolume = MathHelper.Clamp(value, 0, 1);
                ApplyVolume();
            }
        }

        public bool MusicEnabled
        {
            get { return musicEnabled; }
            set
            {
                // Turning music back on does not restart it; a later playRandomFromCurrentSet call
                // is needed.
                musicEnabled = value;
                if (!value)
                {
                    Stop();
                }
            }
        }

        public void AddSong(Song song, string set)
        {
            if (!sets.ContainsKey(set))
            {
                sets[set] = new List<Song>();
            }
            sets[set].Add(song);
        }

        /// <summary>
        /// Chooses the set to play from; a different set stops the current song.
        /// </summary>
        public void SetCurrentSet(string set)
        {
            if (set != currentSet)
            {
                currentSet = set;
                Stop();
            }
        }

        /// <summary>
        /// Starts a random song of the current set, unless one of its songs is already playing.
        /// </summary>
        public void playRandomFromCurrentSet()
        {
            List<Song> songs;
            // Disabled music, missing hardware, or an unknown or empty set all leave MediaPlayer
            // untouched.
            if (!musicEnabled || SoundModule.Get.NoAudioHardware || !sets.TryGetValue(currentSet, out songs) || songs.Count == 0)
            {
                return;
            }
            if (currentSong != null && songs.Contains(currentSong) && MediaPlayer.State == MediaState.Playing)
            {
                return;
            }
            // The pick is uniform over the set and may repeat the song that just ended.
            currentSong = songs[random.Next(songs.Count)];
            MediaPlayer.IsRepeating = false;
            MediaPlayer.Play(currentSong);
            ApplyVolume();
        }

        internal void Update()
        {
            // A song that ended on its own leaves currentSong set while MediaPlayer is stopped,
            // which starts the next one; Stop clears currentSong first, so a deliberate stop is
            // not followed by a new song.
            if (currentSong != null && MediaPlayer.State == MediaState.Stopped)
            {
                currentSong = null;
                playRandomFromCurrentSet();
            }
        }

        void Stop()
        {
            if (currentSong != null)
            {
                currentSong = null;
                MediaPlayer.Stop();
            }
        }

        void ApplyVolume()
        {
            if (currentSong != null)
            {
                // Volumes set while no song plays are only stored, and they take effect at the
                // next playRandomFromCurrentSet.
                MediaPlayer.Volume = userMusicVolume * gameMusicVolume;
            }
        }
    }
}
