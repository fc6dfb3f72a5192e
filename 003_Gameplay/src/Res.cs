namespace CYVEREX.Framework
{
    /// <summary>
    /// Names of the assets that the depot dialog's items are drawn and played with.
    /// </summary>
    internal static class Res
    {
        internal static class SpriteSheets
        {
            public const string DialogElements = "DialogElements";
        }

        internal static class Fonts
        {
            public const string Font008 = "Font008";

            public const string Font010 = "Font010";
        }

        internal static class Sounds
        {
            public const string click = "click";
        }
    }
}
