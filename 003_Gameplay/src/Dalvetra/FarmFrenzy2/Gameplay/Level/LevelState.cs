namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    /// <summary>
    /// Whether a level is still being played or has been won.
    /// </summary>
    public enum LevelState
    {
        Playing,
        Victory
    }
}
