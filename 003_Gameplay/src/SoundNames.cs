/// <summary>
/// Names of the sound assets shared by the dialogs.
/// </summary>
internal static class SoundNames
{
    public const string Button = "button";
}
