/*
 * Holds the command names used in level-object scripts and reads their values back out of the
 * script text. The presence checks look for the command anywhere in the whole script,
 * case-sensitively. The value readers go through Utils.findAction, which splits the script on ';',
 * takes the first part that starts with the command name (ignoring case) and returns the
 * comma-separated values after '='. The int readers parse the first value and throw when the
 * command is absent, because findAction then returns null. The direction and sequence loaders fall
 * back to Direction.Left or null instead.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;


namespace Oozi
{
   public class ScriptCommands
    {

       /// <summary>
       /// Command names as written at the start of a script entry, e.g. "ZOOM=2". contains matches
       /// them exactly and anywhere in the script, while findAction matches them at the start of an
       /// entry in any case.
       /// </summary>
       public static string TRIGGER = "TRIGGER";
       public static string GROUP_ENEMY = "GROUP_ENEMY";

       public static string START_DIRECTION = "START_DIRECTION";
       public static string START_FRAME_RANDOM = "START_FRAME_RANDOM";

       public static string MARKER = "MARKER";

       public static string SPAWN_TYPE = "SPAWN_TYPE";
       public static string SPAWN_POSITION = "SPAWN_POSITION";

       public static string TIME_SEQUENCE = "TIME_SEQUENCE";
       public static string SPEED_SEQUENCE = "SPEED_SEQUENCE";

       public static string ZOOM = "ZOOM";
       public static string OFFSETY = "OFFSETY";

       public static string SHOW = "SHOW";
       public static string TUTORIAL = "TUTORIAL";
       public static string LEVEL_COMPLETE = "LEVEL_COMPLETE";

       public static string START_CHECKPOINT = "START_CHECKPOINT";
       public static string ENABLE_BOUNCE = "ENABLE_BOUNCE";

       
       /// <summary>
       /// A null script gives false. Any occurrence counts, including one inside a longer word or
       /// inside a value.
       /// </summary>
       private static bool contains(string script, string command)
       {
            if (script == null || !script.Contains(command))
            {
                return false;
            }
            else
            {
                return true;
            }
       }

       public static bool containLevelComplete(string script)
       {
            return contains(script, ScriptCommands.LEVEL_COMPLETE);
       }

        public static bool containZoom(string script)
       {
           return contains(script, ScriptCommands.ZOOM);
       }

       public static bool containOffsetY(string script)
       {
            return contains(script, ScriptCommands.OFFSETY);
       }

        public static bool enableBounce(string script)
        {
            return contains(script, ScriptCommands.ENABLE_BOUNCE);
        }

        /// <summary>
        /// For "ZOOM=3;" this returns 3. With no entry starting with ZOOM, result is null and
        /// indexing it throws, so containZoom is the way to test for the command first.
        /// </summary>
        public static int findZoom(string script)
        {
            string[] result = Utils.findAction(script, ScriptCommands.ZOOM);
            return int.Parse(result[0]);
        }

        /// <summary>
        /// Same pattern as findZoom: the first value of the SHOW entry as an int, throwing if the
        /// entry is absent or not an integer.
        /// </summary>
        public static int findGameHelpMessage(string script)
        {
            string[] result = Utils.findAction(script, ScriptCommands.SHOW);
            return int.Parse(result[0]);
        }

        public static int findStartCheckPoint(string script)
        {
            string[] result = Utils.findAction(script, ScriptCommands.START_CHECKPOINT);
            return int.Parse(result[0]);
        }

        public static int findTutorialMessage(string script)
        {
            string[] result = Utils.findAction(script, ScriptCommands.TUTORIAL);
            return int.Parse(result[0]);
        }

        public static int findOffsetY(string script)
        {
            string[] result = Utils.findAction(script, ScriptCommands.OFFSETY);
            return int.Parse(result[0]);
        }

        /// <summary>
        /// A missing entry gives Left. Otherwise the first value is parsed, and "random" picks Left
        /// or Right anew on each call.
        /// </summary>
        public static Direction findStartDirectionByX(string script)
        {
            string[] result = Utils.findAction(script, START_DIRECTION);
            if (result != null)
            {
                return Utils.parseDirectionByX(result[0]);
            }
            else
            {
                return Direction.Left;
            }
        }

        /// <summary>
        /// Every value is parsed and the last one wins: "START_FRAME_RANDOM=false,true" gives true.
        /// A missing entry leaves false.
        /// </summary>
        public static bool findStartFromRandomFrame(string script)
        {
            bool startFromRandomFrame = false;
            string[] value = Utils.findAction(script, START_FRAME_RANDOM);
            if (value != null)
            {
                foreach (string item in value)
                {
                    startFromRandomFrame = Utils.parseStartFrameRandom(item);
                }
            }
            return startFromRandomFrame;
        }

        /// <summary>
        /// Returns on the first value, so only that value matters. Left is used when the entry is
        /// missing.
        /// </summary>
        public static Direction loadStartDirection(string script)
        {
            string[] value = Utils.findAction(script, ScriptCommands.START_DIRECTION);

            if (value != null)
            {
                foreach (string item in value)
                {
                    return Utils.parseDirectionByX(item);
                }
            }
            return Direction.Left;
        }
        
        /// <summary>
        /// Values are read as milliseconds and turned into seconds: "TIME_SEQUENCE=500,1500" gives
        /// {0.5, 1.5}. A missing entry gives null, not an empty array.
        /// </summary>
        public static float[] loadTimeSequence(string script)
        {
            string[] value = Utils.findAction(script, ScriptCommands.TIME_SEQUENCE);

            if (value != null)
            {
                float[] timesSequence = new float[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    timesSequence[i] = float.Parse(value[i]) / 1000;
                }
                return timesSequence;
            }
            return null;
        }

        /// <summary>
        /// Values are kept as written: "SPEED_SEQUENCE=2,4" gives {2, 4}. A missing entry gives
        /// null.
        /// </summary>
        public static float[] loadSpeedSequence(string script)
        {
            string[] value = Utils.findAction(script, ScriptCommands.SPEED_SEQUENCE);

            if (value != null)
            {
                float[] speedsSequence = new float[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    speedsSequence[i] = float.Parse(value[i]);
                }
                return speedsSequence;
            }
            return null;
        }
    }
}
