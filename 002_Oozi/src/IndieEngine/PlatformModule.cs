// The store calls in here (buy, tellAFriend, IsFullGameUnlocked) are a stand-in for the console
// marketplace, which this PC build has no access to: the game answers unpaid and nothing unlocks it.
using Microsoft.Xna.Framework;

namespace IndieEngine
{
    /// <summary>
    /// Platform facts for the PC build.
    /// </summary>
    public static class PlatformModule
    {
        public static bool IsFinal;
        public static bool IsPC = true;
        public static bool IsXbox = false;

        /// <summary>
        /// True while the main controller is a gamepad (set by InputModule.MainController).
        /// </summary>
        public static bool IsUsingGamePad;

        /// <summary>
        /// The purchase flag: false (unpaid); nothing in the engine sets it.
        /// </summary>
        public static bool IsFullGameUnlocked;

        /// <summary>
        /// There is no store on this platform: does nothing and unlocks nothing.
        /// </summary>
        public static void buy(PlayerIndex player)
        {
        }

        /// <summary>
        /// There is no store on this platform: does nothing.
        /// </summary>
        public static void tellAFriend()
        {
        }
    }

    /// <summary>
    /// Marks named code sections; timing is not recorded.
    /// </summary>
    public static class Profiler
    {
        public static bool TimeProfilingEnabled;
        public static bool MemoryProfilingEnabled;

        public static void start(string name)
        {
        }

        public static void end(string name)
        {
        }
    }
}
