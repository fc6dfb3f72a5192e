using System;

internal sealed partial class LeaderboardDialogTemplate2
{
    private sealed partial class TopButtonScope
    {
        /// <summary>
        /// Goes to the first page, the best scores.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            Leaderboard.GetTopRecordsPage();
        }
    }

    private sealed partial class MyStatsButtonScope
    {
        /// <summary>
        /// Goes to the page that shows the player.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            Leaderboard.GetCurrentUserStatsPage();
        }
    }

    private sealed partial class OkButtonScope
    {
        public void OnClick(object sender, EventArgs e)
        {
            OwnerDialog.Close();
        }
    }

    private sealed partial class PrevButtonScope
    {
        /// <summary>
        /// Goes one page toward the top; the button is enabled while the service can page up.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            Leaderboard.PageUp();
        }
    }

    private sealed partial class NextButtonScope
    {
        /// <summary>
        /// Goes one page down the list; the button is enabled while the service can page down.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            Leaderboard.PageDown();
        }
    }

    private sealed partial class BackButtonScope
    {
        /// <summary>
        /// A tap on the status overlay closes the dialog.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            OwnerDialog.Close();
        }
    }

    private sealed partial class RootScope
    {
        /// <summary>
        /// Back closes the dialog.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            OwnerDialog.Close();
        }
    }
}
