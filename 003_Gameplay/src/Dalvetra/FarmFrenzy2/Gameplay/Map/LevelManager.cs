using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.GamerServices;
using Dalvetra.FarmFrenzy2.Gameplay.Content;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
    /// <summary>
    /// Answers a tap on a level of the map that the trial version keeps locked: it offers the full
    /// version, and opens the marketplace when the player accepts.
    /// </summary>
    public sealed class LevelManager
    {
        private readonly IGuideHelper guideHelper;
        private readonly IBusinessIntelligence businessIntelligence;

        public LevelManager([NotNull] IGuideHelper guideHelper, [NotNull] IBusinessIntelligence businessIntelligence)
        {
            this.guideHelper = guideHelper;
            this.businessIntelligence = businessIntelligence;
        }

        /// <summary>
        /// Shows the offer of the full version for the locked level.
        /// </summary>
        /// <param name="levelId">The identifier of the locked level.</param>
        public void ShowLockedLevel([NotNull] string levelId)
        {
            var context = "level" + levelId;
            var buttons = new List<string>
            {
                GlobalResources.OK,
                GlobalResources.Cancel
            };
            this.businessIntelligence.OnUpsellScreenShown(context);
            this.guideHelper.ShowMessageBox(
                GlobalResources.TrialModeTitle,
                GlobalResources.TrialModeCompleteMessage,
                buttons,
                this.OnLockedLevelMessageClosed,
                MessageBoxIcon.Alert,
                1,
                context);
        }

        private void OnLockedLevelMessageClosed([CanBeNull] int? selectedButton, [CanBeNull] object state)
        {
            var context = (string)state;

            // Button 0 is OK (buy); a dismissed box counts as Cancel.
            if (selectedButton.GetValueOrDefault(1) == 0)
            {
                this.businessIntelligence.OnShowMarketplace(context);
                this.guideHelper.ShowMarketplace();
            }
            else
            {
                this.businessIntelligence.OnUpsellScreenCanceled(context);
            }
        }
    }
}
