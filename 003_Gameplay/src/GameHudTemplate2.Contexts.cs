using System;
using Dalvetra.FarmFrenzy2.Gameplay;

partial class GameHudTemplate2
{
    private sealed partial class HelpPopupContext
    {
        /// <summary>
        /// The level waits while a hint is shown.
        /// </summary>
        public void OnShown()
        {
            Level.IsPaused = true;
        }

        /// <summary>
        /// A closed hint leaves the HUD, the level goes on and the next hint may follow.
        /// </summary>
        public void OnBeforeDetaching()
        {
            Parent.Children.Remove(Dialog);
            Level.IsPaused = false;
            Tracker.ShowNextPopup();
        }
    }

    private sealed partial class GameHudContext
    {
        /// <summary>
        /// The level waits while the car's depot is open.
        /// </summary>
        public void OnShowDepot(object sender, EventArgs e)
        {
            ShowPaused(DepotDialog);
        }

        /// <summary>
        /// The level waits while the airplane's depot is open.
        /// </summary>
        public void OnShowAirplaneDepot(object sender, EventArgs e)
        {
            ShowPaused(AirplaneDepotDialog);
        }

        /// <summary>
        /// The level has paused itself for its goals; closing them goes on.
        /// </summary>
        public void OnShowGoalDialog(object sender, EventArgs e)
        {
            GoalDialog.ShowModal(null, OnGoalClosed);
        }

        /// <summary>
        /// A won level shows its results; closing them goes back to the map.
        /// </summary>
        public void OnCompleted(object sender, EventArgs e)
        {
            var level = Owner.GetLevel();
            CompletedDialog.ShowModal(null, level.QuitLevelToMap);
        }

        public void OnPopupShown(object sender, ShowPopupEventArgs e)
        {
            BuildHelpPopup(e.Rectangle, e.PopupId, Resolver, Parent, PopupTracker, Owner.GetLevel());
        }

        private void ShowPaused(CYVEREX.Framework.UI.Controls.Dialog dialog)
        {
            var level = Owner.GetLevel();
            level.IsPaused = true;
            dialog.ShowModal(null, () => level.IsPaused = false);
        }
    }
}
