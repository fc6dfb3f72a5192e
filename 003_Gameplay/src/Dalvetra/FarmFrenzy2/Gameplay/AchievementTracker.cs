using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
    /// <summary>
    /// Class that tracks achievements based on the firm player data.
    /// </summary>
    public class AchievementTracker
    {
        /// <summary>
        /// Achievements service.
        /// </summary>
        private readonly AchievementService achievements;

        /// <summary>
        /// Progress data.
        /// </summary>
        private PlayerData progressData;

        /// <summary>
        /// Initializes a new instance of the <see cref="AchievementTracker"/> class.
        /// </summary>
        /// <param name="achievementService">The achievements service.</param>
        public AchievementTracker([NotNull] AchievementService achievementService)
        {
            this.achievements = achievementService;
        }
        
        /// <summary>
        /// Gets or sets the progress data.
        /// </summary>
        /// <value>
        /// The progress data.
        /// </value>
        public PlayerData PlayerData
        {
            get
            {
                return this.progressData;
            }

            set
            {
                this.progressData = value;
            }
        }

        /// <summary>
        /// Verifies the level achievements.
        /// </summary>
        /// <param name="numberOfRestarts">The number of restarts.</param>
        /// <param name="storehouseWasFull">if set to <c>true</c> [storehouse was full].</param>
        /// <param name="allBearsWereHunted">if set to <c>true</c> [all bears were hunted].</param>
        /// <param name="noClicksWereDone">if set to <c>true</c> [no clicks were done].</param>
        /// <param name="noFailArrowsWereShown">if set to <c>true</c> [no fail arrows were shown].</param>
        /// <param name="noAnimalsWereLost">if set to <c>true</c> [no animals were lost].</param>
        /// <param name="flyingProductsCaught">The flying products caught.</param>
        /// <param name="productsCollected">The products collected.</param>
        /// <param name="recordTime">if set to <c>true</c> [record time].</param>
        /// <param name="expedientProduction">if set to <c>true</c> [expedient production].</param>
        public void VerifyLevelAchievements(
            int numberOfRestarts, 
            bool storehouseWasFull, 
            bool allBearsWereHunted, 
            bool noClicksWereDone, 
            bool noFailArrowsWereShown,
            bool noAnimalsWereLost,
            int flyingProductsCaught,
            int productsCollected,
            bool recordTime,
            bool expedientProduction)
        {
            // Awarding may repeat on every level end; each check only asks the service to award.
            if (numberOfRestarts >= 5)
            {
                this.Award(AchievementId.AwardsSlowly);
            }

            if (storehouseWasFull)
            {
                this.Award(AchievementId.AwardsAllDepot);
            }

            if (allBearsWereHunted)
            {
                this.Award(AchievementId.AwardsAllBears);
            }

            if (noClicksWereDone)
            {
                this.Award(AchievementId.AwardsWithoutClick);
            }

            if (noFailArrowsWereShown)
            {
                this.Award(AchievementId.AwardsWithoutHint);
            }

            // This counter persists in the player record and is never reset here, so the ten
            // levels need not be consecutive.
            if (noAnimalsWereLost)
            {
                this.PlayerData.LevelsCompletedWithoutLoosingSingleAnimal++;
            }

            // Checked even when this level lost animals, so an earlier total of ten still awards.
            if (this.PlayerData.LevelsCompletedWithoutLoosingSingleAnimal >= 10)
            {
                this.Award(AchievementId.Awards10Levels);
            }

            if (flyingProductsCaught >= 7)
            {
                this.Award(AchievementId.AwardsFlyingProduct);
            }

            // The running total is stored before the check; for example 280 saved plus 25 now
            // gives 305 and awards.
            this.PlayerData.ProductsCollected = this.PlayerData.ProductsCollected + productsCollected;
            if (this.PlayerData.ProductsCollected >= 300)
            {
                this.Award(AchievementId.Awards300Products);
            }

            // The gold check runs only once 90 levels are recorded; on fewer, All would be true
            // for an empty list.
            if (this.PlayerData.CompletedLevels.Count >= 90)
            {
                this.Award(AchievementId.AwardsAllLevels);

                if (this.PlayerData.CompletedLevels.All(l => l.Result == CompletedLevelResult.Gold))
                {
                    this.Award(AchievementId.AwardsAllLevelsGold);
                }
            }

            if (this.PlayerData.CoinsCount >= 1000000)
            {
                this.Award(AchievementId.AwardsMillione);
            }

            // Counts earned achievements as the service reports them at this point, so awards made
            // above in this call count only if the service updates at once.
            if (this.achievements.Achievements.Where(a => a.IsEarned).Count() == 14)
            {
                this.Award(AchievementId.AwardsAllAwards);
            }

            if (recordTime)
            {
                this.Award(AchievementId.AwardsBestTime);
            }

            if (expedientProduction)
            {
                this.Award(AchievementId.AwardsFastProduct);
            }
        }

        /// <summary>
        /// Verifies the shop achievements.
        /// </summary>
        public void VerifyShopAchievements()
        {
            // Achievements only be verified if there are 17 BuildingUpgradeLevel registred.
            if (this.PlayerData.BuildingUpgradeLevels.Count != 17)
            {
                return;
            }

            // Every recorded building must sit at or above its own maximum level.
            if (this.PlayerData.BuildingUpgradeLevels.All(e => e.Level >= e.BuildingType.GetMaximumLevel()))
            {
                this.Award(AchievementId.AwardsAllUpgrades);
            }

            // This path looks at the trial-mode list, not the service's earned flags used after a
            // level.
            if (this.PlayerData.TrialModeAchievements.Count == 14)
            {
                this.Award(AchievementId.AwardsAllAwards);
            }
        }

        /// <summary>
        /// Award the achievement.
        /// </summary>
        /// <param name="achievement">The achievement.</param>
        private void Award(AchievementId achievement)
        {
            this.achievements.AwardAchievement(achievement);
        }
    }
}
