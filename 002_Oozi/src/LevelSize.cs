namespace Oozi
{
    /// <summary>
    /// Index into Level.getLevelSize(): [1] is the full map size, as every other caller reads it.
    /// </summary>
    public enum LevelSize
    {
        FULL_SIZE = 1
    }
}
