using System.Globalization;

/// <summary>
/// Stands for the project's encoded string table, which is not part of this code: it returns the
/// id itself as invariant text. Nothing here decodes the strings.
/// </summary>
internal static class ResourceStrings
{
    public static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
