using CSLib.Net.Annotations;

/// <summary>
/// Gives the font asset to draw text with in the current culture. The game ships one set of
/// fonts, drawn for the cultures it is translated to, so every culture uses the font asset of the
/// given name.
/// </summary>
internal static class LocalizationHelper
{
    /// <summary>
    /// Gets the name of the font asset for the current culture.
    /// </summary>
    /// <param name="fontAssetName">The name of the font asset as the caller asks for it.</param>
    /// <returns>The name of the font asset to load.</returns>
    [NotNull]
    public static string Localize([NotNull] string fontAssetName)
    {
        return fontAssetName;
    }
}
