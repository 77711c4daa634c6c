namespace Oozi
{
    /// <summary>
    /// Object definition ids the code names; the big stars are the ones LevelLayerStar and Star
    /// treat as 1057-1060.
    /// </summary>
    public enum Objectz
    {
        BIG_STAR_BLUE = 1057,
        BIG_STAR_YELLOW = 1058,
        BIG_STAR_GREEN = 1059,
        BIG_STAR_RED = 1060
    }
}
