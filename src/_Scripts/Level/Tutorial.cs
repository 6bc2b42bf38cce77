namespace Assets._Scripts.Level
{
    /// <summary>
    /// The tutorial a level teaches (levels 0 and 1 are tutorials, see LevelText): switching the
    /// actors, then jumping.
    /// </summary>
    public enum Tutorial
    {
        Switch,
        Jump
    }
}
