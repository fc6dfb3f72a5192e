namespace CYVEREX.Framework.Render.Content
{
    /// <summary>
    /// The order in which the frames of a sprite state fill its source rectangle.
    /// </summary>
    public enum SpriteFrameLayout
    {
        /// <summary>
        /// Frames fill each row before the next one.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Frames fill each column before the next one.
        /// </summary>
        Vertical
    }
}
