namespace CYVEREX.Framework.Localization
{
    /// <summary>
    /// Names of the font assets of the shared dialog texts.
    /// </summary>
    internal static class TextResources
    {
        public const string TapToClose = "TapToClose";
    }
}
