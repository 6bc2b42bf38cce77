namespace Assets._Scripts.Player
{
    /// <summary>
    /// The actors' state: which sprites ActorAnimationController shows.
    /// </summary>
    public enum Mode
    {
        Default,
        Juggler
    }
}
