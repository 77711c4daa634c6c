namespace Oozi
{
    public partial class UIMenu
    {
        /// <summary>
        /// Item numbers (1-based, as SetTextureCoords takes them) in LanguageTextureInfo; CHALLENGE is read from LanguageTextureInfo2.
        /// </summary>
        public enum Strings
        {
            SOUND = 1,
            MUSIC,
            OPTIONS,
            VISUALS,
            VIBRATION,
            BLOOM,
            FULLSCREEN,
            RESOLUTION,
            CLEAN_POP_UPS,
            CHALLENGE
        }

        /// <summary>
        /// Item numbers (1-based) in InterfaceTextureInfo.
        /// </summary>
        public enum InterfaceFrames
        {
            STAR = 1
        }

        /// <summary>
        /// Challenge goal descriptions: item numbers (1-based) in LanguageTextureInfo2.
        /// </summary>
        public enum LanguageFrames2
        {
            SEE_YOU_STOMP_LATER = 1,
            SAVE_THE_CHICKS,
            FIND_THE_EXIT,
            CAREFUL_THIN_ICE,
            YOU_HAVE_TO_GET_TO_THE_BRIDGE,
            YOU_HAVE_TO_JUGGLE_THE_ROBOT,
            SAVE_THE_CHICKS_BEFORE_THE_FOREST_SPIRIT_GETS_THEM,
            BEWARE_MOTHER_ROBOT_WILL_BE_TAKING_A_BREAK,
            TICKING_BOMBS,
            STAY_OUT_OF_THE_THIN_ICE,
            YOU_MIGHT_NEED_THE_MOTHER_ROBOT,
            AN_UGLY_MONSTER,
            Startomper_based_and_explosive,
            Startomper_find_the_path,
            STAY_OUT_OF_THE_WATER,
            YOU_MAY_NEED_THE_DIVER_ROBOT,
            FIND_THE_BLUE_GEM,
            DODGE_THE_PENDULUM_MACHINE,
            Blue_find_the_path,
            NOTICE_AN_ANGRY_FACE_ON_A_WALL,
            WATCH_OUT,
            HIT_THE_BLOCKS,
            FIND_THE_SPIRAL_PATH,
            FIND_YOUR_ALTER_EGO,
            SEE_YOU_STOMP_LATER2
        }
    }
}
