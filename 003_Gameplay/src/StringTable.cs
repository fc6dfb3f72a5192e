using System.Globalization;

/// <summary>
/// Stands for the game's encoded string table, which is not part of this code: it returns the id
/// itself as invariant text (for example "-144776144"). Nothing here decodes the strings; where an
/// id names an asset, the content carries that id as the asset's name.
/// </summary>
internal static class StringTable
{
    public static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
