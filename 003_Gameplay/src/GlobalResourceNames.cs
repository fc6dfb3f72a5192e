/// <summary>
/// Names of the sprite-sheet assets shared by the dialogs.
/// </summary>
internal static class GlobalResourceNames
{
    public const string ButtonLightBtn2 = "ButtonLightBtn2";

    public const string LightBlueBackImage = "LightBlueBackImage";

    public const string white = "white";
}
