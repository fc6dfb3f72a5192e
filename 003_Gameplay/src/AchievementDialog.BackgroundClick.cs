using CYVEREX.Framework.UI.Controls;

internal sealed partial class AchievementDialog
{
	/// <summary>
	/// A tap on the backdrop, or Back, hides the details again.
	/// </summary>
	private static void OnBackgroundClick(Dialog target)
	{
		target.Close();
	}
}
