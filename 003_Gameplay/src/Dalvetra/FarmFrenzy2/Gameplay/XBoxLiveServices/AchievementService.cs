/*
 * Keeps a local list of achievements built from saved player data, copies the server's earned
 * flags into it, and sends awards from a saved queue (TrialModeAchievements). AwardAchievement
 * puts an id in that queue; in trial mode it shows one upsell message box at a time, and otherwise
 * it sends the award. Only one award request is open at a time. Each successful completion removes
 * its id and sends the next one. When the queue is empty it calls Synchronize, and that completion
 * calls AwardNextLocalAchievement to keep draining. Initialize fills the local list and should run
 * first; MonitorIsTrialChanges makes leaving trial mode start a sync that sends the queued ids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.GamerServices;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using Dalvetra.FarmFrenzy2.Gameplay.Content;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{
    public sealed class AchievementService : GamerServiceBase
    {
        private readonly IAchievementDataProvider achievementDataProvider;
        private readonly IGameDataManager gameDataManager;
        private readonly IGuideHelper guideHelper;
        private readonly IBusinessIntelligence businessIntelligence;
        private readonly ObservableCollection<AchievementInfo> localAchievements = new ObservableCollection<AchievementInfo>();

        /// <summary>
        /// True while an award request is outstanding, so AwardUnearnedAchievements sends one id at
        /// a time; it is cleared on completion, on failure and when the provider call throws.
        /// </summary>
        private bool isInSynchronization;
        /// <summary>
        /// Stops a second upsell box from opening while one is up; OnUpsellDeideUnlockAchievement
        /// clears it whichever button is chosen.
        /// </summary>
        private bool isUpsellScreenShown;

        private ReadOnlyObservableCollection<AchievementInfo> readOnlyLocalAchievement;

        public AchievementService(
            [NotNull] IGameDataManager gameDataManager,
            [NotNull] IAchievementDataProvider achievementDataProvider,
            [NotNull] ISignedInGamerWatcher gamerWatcher,
            [NotNull] IGuideHelper guideHelper,
            [NotNull] IBusinessIntelligence businessIntelligence)
            : base(gamerWatcher)
        {
            this.gameDataManager = gameDataManager;
            this.achievementDataProvider = achievementDataProvider;
            this.guideHelper = guideHelper;
            this.businessIntelligence = businessIntelligence;

            // The wrapper is built once here, so callers of Achievements see later changes to
            // localAchievements but cannot add or remove entries.
            ReadOnlyAchievements(new ReadOnlyObservableCollection<AchievementInfo>(localAchievements));
        }

        [NotNull]
        public ReadOnlyObservableCollection<AchievementInfo> Achievements
        {
            get { return readOnlyLocalAchievement; }
        }

        #region Private metods

        private void ReadOnlyAchievements([NotNull] ReadOnlyObservableCollection<AchievementInfo> readOnlyLocalAchievement)
        {
            this.readOnlyLocalAchievement = readOnlyLocalAchievement;
        }

        [NotNull]
        #endregion

        private System.Collections.ObjectModel.Collection<AchievementId> TrialModeAchievements
        {
            // The queue lives in the game data's player data, not in this service, so it is shared
            // with whatever else reads that data.
            get { return this.gameDataManager.GameData.PlayerData.TrialModeAchievements; }
        }
        
        public void AwardAchievement(AchievementId achievementId)
        {
            // Before Initialize has filled localAchievements, this check never filters anything.
            if (localAchievements.Any(ai => ai.Id == achievementId && ai.IsEarned))
                return;

            // Stops the same id from being queued twice.
            if (TrialModeAchievements.Contains(achievementId))
                return;

            // The id is queued even in trial mode, so it can be sent later, when
            // OnTrialModeUpdated starts a sync after trial mode ends.
            TrialModeAchievements.Add(achievementId);

            if (gameDataManager.GameData.IsInTrialMode)
            {
                if (!isUpsellScreenShown)
                {
                    List<string> buttons = new List<string>
                    {
                        GlobalResources.OK,
                        GlobalResources.Cancel
                    };
                    businessIntelligence.OnUpsellScreenShown("achievement" + achievementId);
                    // achievementId is passed as the last argument, and the callback casts its
                    // sender back to AchievementId.
                    guideHelper.ShowMessageBox(
                        GlobalResources.TrialModeTitle,
                        GlobalResources.TrialModeAchievementAwardMessage,
                        buttons,
                        OnUpsellDeideUnlockAchievement,
                        MessageBoxIcon.Alert,
                        1, achievementId);

                    isUpsellScreenShown = true;
                }
            }
            else
            {
                // If another award is already in flight, AwardUnearnedAchievements returns and
                // this id stays queued; OnAchievementAwardCompleted sends it later from the head
                // of the queue.
                AwardUnearnedAchievements(achievementId);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        public void Initialize()
        {
            // The saved cache is changed in place, so the ids added below also go into player
            // data.
            System.Collections.ObjectModel.Collection<AchievementInfo> achievements = gameDataManager.GameData.PlayerData.AchievementCache;
            if (achievements.Count == 0)
            {
                // Casts 0, 1, 2 and so on while each value is defined, and stops at the first gap.
                // For example, if 0, 1 and 2 are defined but 3 is not, three entries are made and
                // any value above 3 is skipped.
                for (int i = 0; Enum.IsDefined(typeof(AchievementId), i); i++)
                {
                    var id = (AchievementId)i;
                    var achievementInfo = new AchievementInfo { Id = id };
                    achievements.Add(achievementInfo);
                }
            }
            else if (!achievements.Any(ai => ai.Id == AchievementId.AwardsAllLevels))
            {
                var achievementSaveGame = new AchievementInfo
                {
                    Id = AchievementId.AwardsAllLevels,
                };
                achievements.Add(achievementSaveGame);
            }

            // This appends to whatever localAchievements already holds, so a second Initialize
            // would add every entry again.
            localAchievements.AddRange(achievements);

            // This overwrites any earlier state, including Disabled.
            State = IsSignedIn ? ServiceState.NotSynchronized : ServiceState.NotSignedIn;
        }

        public void Synchronize()
        {
            if (!IsSignedIn)
                return;

            // Failed, NotSynchronized and Ready all allow a new request, so a failed sync can be
            // retried by calling again.
            if (State == ServiceState.WaitingForServerResponse || State == ServiceState.Disabled)
                return;

            State = ServiceState.WaitingForServerResponse;

            try
            {
                achievementDataProvider.GetAchievements(OnAchievementSynchronizationCompleted);
            }
            catch (GameUpdateRequiredException)
            {
                State = ServiceState.Disabled;
                throw;
            }
            catch (Exception)
            {
                State = ServiceState.Failed;
            }
        }

        public void MonitorIsTrialChanges()
        {
            if (!gameDataManager.GameData.IsInTrialMode)
                return;

            // The handler only subscribes while in trial mode, and OnTrialModeUpdated removes
            // itself once trial mode ends.
            gameDataManager.GameData.IsTrialModeUpdated += OnTrialModeUpdated;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;

            // Base disposal runs first and detaches the sign-in handler, and then each achievement
            // and the collection are disposed.
            foreach (AchievementInfo localAchievement in localAchievements)
            {
                localAchievement.Dispose();
            }
            localAchievements.Dispose();
        }

        protected override void OnGamerSignInStatusChanged()
        {
            // Disabled (a title update is required) is sticky here: a sign-in change never
            // re-enables it. A service waiting in NotSignedIn comes up with the sign-in.
            if (State == ServiceState.Disabled)
                return;

            State = IsSignedIn
                ? ServiceState.NotSynchronized
                : ServiceState.NotSignedIn;
        }

        private void AwardNextLocalAchievement()
        {
            if (!IsSignedIn)
                return;

            // If the state is not Ready, this starts a sync instead of sending; that sync's
            // completion comes back here.
            if (State != ServiceState.Ready)
                Synchronize();
            else
            {
                if (TrialModeAchievements.Count == 0)
                    return;
                // Only the head of the queue is sent here; the rest follow through
                // OnAchievementAwardCompleted.
                AwardUnearnedAchievements(TrialModeAchievements[0]);
            }
        }

        private void AwardUnearnedAchievements(AchievementId id)
        {
            // In trial mode, when signed out, or while another request is open, the id simply
            // stays queued.
            if (gameDataManager.GameData.IsInTrialMode)
                return;
            if (!IsSignedIn)
                return;
            if (isInSynchronization)
                return;

            isInSynchronization = true;
            try
            {
                achievementDataProvider.AwardAchievement(id, OnAchievementAwardCompleted);
            }
            catch (GameUpdateRequiredException)
            {
                isInSynchronization = false;
                throw;
            }
            catch (Exception)
            {
                isInSynchronization = false;
                State = ServiceState.Failed;
            }
        }

        private void OnAchievementAwardCompleted(AchievementId id, bool isFailed)
        {
            // On failure the id stays queued, and the chain stops until the next sync completes
            // and calls AwardNextLocalAchievement.
            if (isFailed)
            {
                isInSynchronization = false;
                return;
            }
            TrialModeAchievements.Remove(id);
            // The flag must be cleared before the next send, because AwardUnearnedAchievements
            // returns at once while it is set.
            isInSynchronization = false;
            if (TrialModeAchievements.Count == 0)
            {
                // Once the queue is drained, a sync refreshes the earned flags. Its completion
                // finds the queue empty and stops, unless the earned-count rule below queues
                // AwardsAllAwards.
                Synchronize();
            }
            else
            {
                AwardUnearnedAchievements(TrialModeAchievements[0]);
            }
        }

        private void OnAchievementSynchronizationCompleted([NotNull] ICollection<AchievementInfo> achievements, bool hasFailed)
        {
            if (hasFailed)
            {
                State = ServiceState.Failed;
                return;
            }

            // Server entries with no local match are ignored, and local entries the server does
            // not return keep their values.
            foreach (AchievementInfo networkAchievementArgs in achievements)
            {
                var achievement = networkAchievementArgs;
                var localAchievement = localAchievements.FirstOrDefault(ai => ai.Id == achievement.Id);
                if (localAchievement != null)
                {
                    localAchievement.IsEarned = achievement.IsEarned;
                    localAchievement.EarnedDateTime = achievement.EarnedDateTime;
                }
            }
            State = ServiceState.Ready;

            // When exactly 14 local entries are earned, AwardsAllAwards is added straight to the
            // queue, without the Contains check that AwardAchievement makes.
            // AwardNextLocalAchievement then sends it.
            if (localAchievements.Count(ai => ai.IsEarned) == 14)
                TrialModeAchievements.Add(AchievementId.AwardsAllAwards);

            AwardNextLocalAchievement();
        }

        private void OnUpsellDeideUnlockAchievement([CanBeNull] int? index, [CanBeNull] object sender)
        {
            // This fallback id is used when the callback brings no sender.
            AchievementId id = AchievementId.AwardsAllAwards;
            if (sender != null)
            {
                id = (AchievementId)sender;
            }

            // A null index counts as 1, the Cancel path; only index 0, the OK button at the front
            // of the list, opens the marketplace.
            if (index.GetValueOrDefault(1) == 0)
            {
                businessIntelligence.OnShowMarketplace("achievement" + id);
                guideHelper.ShowMarketplace();
            }
            else
            {
                businessIntelligence.OnUpsellScreenCanceled("achievement" + id);
            }

            isUpsellScreenShown = false;
        }

        private void OnTrialModeUpdated([CanBeNull] object sender, [CanBeNull] EventArgs e)
        {
            if (gameDataManager.GameData.IsInTrialMode)
                return;

            // The handler unsubscribes before syncing, so later trial updates do not start more
            // syncs. The sync's completion then sends the queued ids.
            gameDataManager.GameData.IsTrialModeUpdated -= OnTrialModeUpdated;
            try
            {
                Synchronize();
            }
            catch
            {
            }
        }
    }
}
