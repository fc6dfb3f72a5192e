namespace Dalvetra.FarmFrenzy2.Gameplay
{
	public partial class GuideHelper
	{
		/// <summary>
		/// A queued request to open the marketplace; Update opens it when its turn comes.
		/// </summary>
		private sealed class ShowMarketplaceCommand
		{
		}
	}
}
