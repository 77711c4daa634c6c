/*
 * Holds the game's tuning values, debug switches and screen settings as public static fields, plus
 * a small logging and timing helper. The static loadFromFile clears the named timers, then reads
 * Content/default.conf line by line. Each name before '=' is matched to a public field by
 * reflection and the value is parsed by the field's type, so the file overrides the defaults
 * written here. setTime supplies the GameTime that log lines are stamped with. logTime records a
 * start tick per tag, and logTimeMessage prints the milliseconds since that start.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Oozi
{
    class Configuration
    {
        /// <summary>
        /// Receives the formatted lines built by the static logging methods below.
        /// </summary>
        private interface ILog
        {
            void Debug(string str);
        }

        /// <summary>
        /// Debug has an empty body, so with this implementation every log call builds its string
        /// and then drops it.
        /// </summary>
        private class SystemDebugLog : ILog
        {
            public virtual void Debug(string str)
            {

            }
        }

        private static readonly ILog log = new SystemDebugLog();
        /// <summary>
        /// One frame at 60 frames per second, in seconds: 16.666 / 1000 is about 0.016666.
        /// </summary>
        public static float FRAME_TIME = 16.666f / 1000.0f;
        /// <summary>
        /// Start ticks keyed by tag: logTime fills it, time reads it and the static loadFromFile
        /// empties it.
        /// </summary>
        public static Dictionary<String, long> timers = new Dictionary<String, long>();
        public static String RESOURCES = "Content";
        public static bool DEVELOPMENT_MODE = false;
        public static bool ParticleDevelopmentEnabled = false;

        public static float FORCE_GRAVITY = 0.5f;
        public static float FORCE_FRICTION = 0.05f;

        public static float PLAYER_FALL_MAX_SPEED = 5;
        public static float PLAYER_GROUND_MAX_SPEED = 8;
        public static float PLAYER_GROUND_MAX_BOMB_SPEED = 8;
        public static float PLAYER_GROUND_ACCELERATION = 10;
        public static float PLAYER_GROUND_DEACCELERATION = 15;
        public static float PLAYER_GROUND_BRAKING = 5.5f;
        public static float PLAYER_SLIPPERY_AREA = 0.2f;
        public static float PLAYER_AIR_MAX_SPEED = 8;
        public static float PLAYER_AIR_ACCELERATION = 10;
        public static float PLAYER_AIR_DEACCELERATION = 15;
        public static float PLAYER_AIR_BRAKING = 5.5f;
        public static float PLAYER_LADDER_MAX_SPEED_UP = 8;
        public static float PLAYER_LADDER_MAX_SPEED_DOWN = 8;
        public static float PLAYER_LADDER_ACCELERATION = 10;
        public static float PLAYER_LADDER_DEACCELERATION = 15;
        public static float PLAYER_LADDER_JUMP_INITIAL_SPEED = 15;
        public static float PLAYER_LADDER_JUMP = 15;
        public static float PLAYER_LADDER_AIR_MAX_SPEED = 15;
        public static float PLAYER_LADDER_IGNORE_TIME_ON_HIT = 2.0f;
        public static float PLAYER_LONG_JUMP = 27;
        public static float PLAYER_JUMP = 20;
        public static float PLAYER_DOUBLE_LONG_JUMP = 27;
        public static float PLAYER_DOUBLE_JUMP = 20;
        /// <summary>
        /// These three are millisecond figures divided by 1000, e.g. 70f / 1000f gives 0.07.
        /// </summary>
        public static float PLAYER_KEY_TIME_FOR_LONG_JUMP = 70f / 1000f;
        public static float PLAYER_DOUBLE_JUMP_AFTER_TIME = 100f / 1000f;
        public static float PLAYER_STOMP_AFTER_TIME = 200f / 1000f;
        public static float PLAYER_HIT_FORCE = 600;
        public static float PLAYER_HIT_PROTECTION_TIME = 3f;
        public static float ENEMY_HIT_PROTECTION_TIME = 1f;
        public static float PLAYER_BORRING_TIME = 60;

        public static bool PLAYER_DISABLE_DOUBLE_JUMP = true;
        public static bool PLAYER_DISABLE_STOMP = true;

        public static float LAYER_TILE_BOX_X_SIZE = 300;
        public static float LAYER_TILE_BOX_Y_SIZE = 300;

        public static bool MusicEnabled;
        public static bool SoundEnabled;
        public static bool IsPlaytest;
        public static int START_SCREAN_MESSAGE_POSITION_Y = 300;
        public static int START_LEVEL_MESSAGE_POSITION_Y = 300;
        public static int HELP_MESSAGE_POSITION_Y = 600;
        public static int LoadLevel = -1;

        public static bool Letterboxing = true;

        public static String LOAD_MAP = "";

        public static String VERSION = "unknow";

        public static bool SYNCHRONIZE_WITH_VERTICAL_RETRACE = true;
        public static bool FIXED_TIME_STEP = false;
        public static bool RUN_FULL_SCREEN = false;
        public static bool NewCamera = true;
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;
        public static bool DEBUG_SHOW_LOG = true;
        public static bool PERFORMANCE_SHOW_LOG = true;
        public static bool DEBUG_SHOW_GRID = false;
        public static bool DEBUG_SHOW_INFO = false;
        public static bool DEBUG_SHOW_STATISTICS = true;
        public static bool DEBUG_SHOW_COLLISION = true;
        public static bool DEBUG_SHOW_REGION = true;
        public static bool LAYER_TILE_DISABLE = false;
        public static bool LAYER_ENEMY_DISABLE = false;
        public static bool LAYER_POINTS_DISABLE = false;
        public static bool LAYER_OTHERS_DISABLE = false;

        public static bool BloomEnabled;
        public static float BloomThreshold;
        public static float BlurAmount;
        public static float BloomIntensity;
        public static float BaseIntensity;
        public static float BloomSaturation;
        public static float BaseSaturation;

        public static float MACHINE_WATER_BUBBLE_RESPAWN_TIME = 3.0f;
        public static float MACHINE_JUMP_PLATFORM_BOUNCE_FORCE = 1400;
        public static float MACHINE_GROUND_BOUNCE_FORCE = 600;
        public static float CHALLENGE_WATER_RISING_SPEED = 100;

        public static float MACHINE_HOOK_JUMP_VERTICAL = 1300;
        public static float MACHINE_HOOK_JUMP_HORIZONTAL = 800;

        public static bool SlowDown = false;
        public static bool Immortality = false;
        public static bool SpeedUp = false;
        public static bool UnlockAllLevels = false;
        public static float DeadZoneRange = 200.0f;

        public static void logMessage(Object where, Object obj)
        {
            // Nothing is sent when DEBUG_SHOW_LOG is off or when the sender's ToString() contains
            // CollisionManager. Otherwise the line holds the game time to five decimals, the
            // sender's type right-aligned in a 25-character column, and the message.
            if (DEBUG_SHOW_LOG && !where.ToString().Contains("CollisionManager"))
            {
                log.Debug(String.Format("{0:f5} - {1,25} {2}", getCurrentTime(), where.GetType(), obj.ToString()));
            }
        }

        /// <summary>
        /// Returns the milliseconds from the tick stored for tag up to now. When the tag is absent,
        /// TryGetValue leaves ticks at 0, so the result is the whole DateTime.Now tick count in
        /// milliseconds. The catch absorbs the exception a null key raises.
        /// </summary>
        private static double time(String tag)
        {
            long ticks=0;
            try
            {
                timers.TryGetValue(tag, out ticks);
            }
            catch (Exception)
            {
            }
            // TimeSpan ticks are 100 ns each, so 10,000,000 elapsed ticks give 1000 ms.
            return new TimeSpan(DateTime.Now.Ticks - ticks).TotalMilliseconds;
        }

        /// <summary>
        /// Only the first call per tag records a start, and it is kept until timers is cleared.
        /// Repeated logTimeMessage calls therefore all measure from that first point.
        /// </summary>
        public static void logTime(String tag)
        {
            if (!timers.ContainsKey(tag))
            {
                timers.Add(tag, DateTime.Now.Ticks);
            }
        }

        public static void logTimeMessage(String tag, Object obj)
        {
            // Unlike the two logMessage overloads, this is not gated by any flag.
            log.Debug(String.Format("({0:f5})ms {1}", time(tag), obj.ToString()));
        }

        public static void logMessage(Object obj)
        {
            // This overload is switched by PERFORMANCE_SHOW_LOG, not by DEBUG_SHOW_LOG.
            if (PERFORMANCE_SHOW_LOG)
            {
                log.Debug(String.Format("{0:f5} {1}", getCurrentTime(), obj.ToString()));
            }
        }

        public static void logDebug(Object obj)
        {
            log.Debug(String.Format("{0:f5} {1}", getCurrentTime(), obj.ToString()));
        }

        public Configuration()
        {

        }
        /// <summary>
        /// Each line loses all spaces and is split on '='. The first part names a public field and
        /// the second part is its value: 'PLAYER_JUMP = 22.5' becomes 'PLAYER_JUMP=22.5' and sets
        /// PLAYER_JUMP to 22.5f. GetField also finds public static fields, and SetValue ignores the
        /// instance for them, so the shared static values are what change. Unknown names and empty
        /// lines give a null FieldInfo and are skipped. A line that names a field but has no '='
        /// makes strings[1] throw.
        /// </summary>
        public void loadFromFile(String path)
        {
            path = TheGame.Get.FixPath("Content/" + path);
            if (File.Exists(path))
            {
                StreamReader reader = new StreamReader(path);
                while (!reader.EndOfStream)
                {
                    String fieldString = reader.ReadLine();
                    // Spaces inside values are removed as well, so a String setting such as
                    // LOAD_MAP ends up without spaces.
                    fieldString = fieldString.Replace(" ", "");
                    // Only the first two parts are used, so text after a second '=' is ignored.
                    String[] strings = fieldString.Split('=');
                    FieldInfo info = this.GetType().GetField(strings[0]);
                    if (info != null)
                    {
                        if (info.FieldType == typeof(bool))
                        {
                            // Boolean.Parse accepts true or false in any letter case and throws on
                            // anything else, such as 1.
                            info.SetValue(this, Boolean.Parse(strings[1]));
                        }
                        else if (info.FieldType == typeof(float))
                        {
                            // Invariant culture keeps '.' as the decimal separator whatever the
                            // system locale is.
                            info.SetValue(this, Single.Parse(strings[1], System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else if (info.FieldType == typeof(int))
                        {
                            info.SetValue(this, int.Parse(strings[1], System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else if (info.FieldType == typeof(String))
                        {
                            info.SetValue(this, strings[1]);
                        }
                    }
                }
                reader.Close();
            }
        }

        /// <summary>
        /// timers is emptied first so that timing restarts. A throwaway instance then drives the
        /// reflective load of default.conf.
        /// </summary>
        public static void loadFromFile()
        {
            timers.Clear();
            new Configuration().loadFromFile("default.conf");
        }
        /// <summary>
        /// Holds the last GameTime passed to setTime and is null until the first call.
        /// </summary>
        private static GameTime gameTime;

        public static void setTime(GameTime gameTime)
        {
            Configuration.gameTime = gameTime;
        }

        private static float getCurrentTime()
        {
            // Until setTime has received a GameTime, log lines are stamped 0.
            if (gameTime != null)
            {
                return (float)gameTime.TotalGameTime.TotalSeconds;
            }
            return 0;
        }

        /// <summary>
        /// Each toggle flips one flag, so calling it twice restores the earlier state.
        /// </summary>
        public static void toggleShowGrid()
        {
            DEBUG_SHOW_GRID = !DEBUG_SHOW_GRID;
        }

        public static void toggleShowStatistics()
        {
            DEBUG_SHOW_STATISTICS = !DEBUG_SHOW_STATISTICS;
        }

        public static void toggleShowRegions()
        {
            DEBUG_SHOW_REGION = !DEBUG_SHOW_REGION;
        }

        public static void toggleShowCollisions()
        {
            DEBUG_SHOW_COLLISION = !DEBUG_SHOW_COLLISION;
        }

        public static void toggleShowLog()
        {
            DEBUG_SHOW_LOG = !DEBUG_SHOW_LOG;
        }

        public static void toggleShowInfo()
        {
            DEBUG_SHOW_INFO = !DEBUG_SHOW_INFO;
        }

        public static void toggleShowPerformanceLog()
        {
            PERFORMANCE_SHOW_LOG = !PERFORMANCE_SHOW_LOG;
        }
    }
}
