using System;
using Dalvetra.FarmFrenzy2.Gameplay.Content;

internal sealed partial class GameMenuDialogTemplate
{
	private sealed partial class MenuHandlers
	{
		/// <summary>
		/// Continue, or Back, closes the menu and the level goes on.
		/// </summary>
		public void OnContinueClicked(object sender, EventArgs e)
		{
			dialog.LockedVisibility = false;
			owner.Level.IsPaused = false;
		}

		/// <summary>
		/// Starts the level over once the player confirms it.
		/// </summary>
		public void OnRestartLevelClicked(object sender, EventArgs e)
		{
			guideHelper.ShowMessageBox(GlobalResources.RestartLevel, GlobalResources.RestartLevelConfirmation, buttonLabels, OnRestartLevelConfirmed);
		}

		/// <summary>
		/// Leaves the level for the map once the player confirms it.
		/// </summary>
		public void OnLevelMapClicked(object sender, EventArgs e)
		{
			guideHelper.ShowMessageBox(GlobalResources.LevelMap, GlobalResources.QuitToLevelMap, buttonLabels, OnLevelMapConfirmed);
		}

		/// <summary>
		/// Leaves the level for the main menu once the player confirms it.
		/// </summary>
		public void OnMainMenuClicked(object sender, EventArgs e)
		{
			guideHelper.ShowMessageBox(GlobalResources.MainMenu, GlobalResources.QuitToMainMenu, buttonLabels, OnMainMenuConfirmed);
		}

		public void OnAwardsClicked(object sender, EventArgs e)
		{
			awardsDialog.Visible = true;
			awardsDialog.Enabled = true;
		}

		/// <summary>
		/// Opens the leaderboard on the page that shows the player.
		/// </summary>
		public void OnLeaderboardClicked(object sender, EventArgs e)
		{
			leaderboardService.GetCurrentUserStatsPage();
			leaderboardDialog.Visible = true;
			leaderboardDialog.Enabled = true;
		}

		/// <summary>
		/// Button 0 is Yes; No, or a box closed without a choice, leaves the menu open.
		/// </summary>
		private static bool IsYes(int? selectedButton)
		{
			return selectedButton == 0;
		}

		private void OnRestartLevelConfirmed(int? selectedButton, object state)
		{
			if (IsYes(selectedButton))
			{
				dialog.LockedVisibility = false;
				owner.Level.RestartLevel();
			}
		}

		private void OnLevelMapConfirmed(int? selectedButton, object state)
		{
			if (IsYes(selectedButton))
			{
				owner.Level.QuitLevelToMap();
			}
		}

		private void OnMainMenuConfirmed(int? selectedButton, object state)
		{
			if (IsYes(selectedButton))
			{
				owner.Level.QuitLevelToMainMenu();
			}
		}
	}
}
