namespace CYVEREX.Framework.UI
{
    /// <summary>
    /// Names of the sprite sheet states that the skins ask for.
    /// </summary>
    internal static class Sprites
    {
        /// <summary>
        /// The state of a slider's sheet drawn as its track.
        /// </summary>
        public const string Button = "Button";
    }
}
