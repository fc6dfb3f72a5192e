/*
 * Stands in for an achievement service, holding one AchievementInfo per AchievementId in memory.
 * Awarding runs an optional observer hook and marks the entry earned, then delivers the callback.
 * With a guide helper, the callback goes through a message box. In unit-test mode it is queued
 * until InvokeNextAction. Otherwise it runs at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using CSLib.Net.Annotations;
using System.Diagnostics.CodeAnalysis;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{
  public sealed class TestAchievementDataProvider : IAchievementDataProvider
  {
    [NotNull]
    private readonly List<AchievementInfo> achievements = new List<AchievementInfo>();
    private readonly IGuideHelper guideHelper;
    private readonly bool unitTestMode;
    [NotNull]
    private readonly Queue<Action> scheduledActions = new Queue<Action>();
    private Action<AchievementId> awardAchievementAction;
    private Action getAchievementsAction;

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
    public TestAchievementDataProvider([CanBeNull] IGuideHelper guideHelper, bool unitTestMode)
    {
      this.guideHelper = guideHelper;
      this.unitTestMode = unitTestMode;
      // The loop stops at the first undefined integer. AchievementId defines zero through fourteen
      // without gaps, so fifteen entries are created.
      for (var achievementIdValue = 0; Enum.IsDefined(typeof(AchievementId), achievementIdValue); achievementIdValue++)
      {
        var achievementId = (AchievementId)achievementIdValue;
        this.achievements.Add(new AchievementInfo { Id = achievementId });
      }
    }

    public Action<AchievementId> AwardAchievementAction
    {
      get
      {
        var value = this.awardAchievementAction;

        return value;
      }
      set
      {
        this.awardAchievementAction = value;
      }
    }

    public Action GetAchievementsAction
    {
      get
      {
        var value = this.getAchievementsAction;

        return value;
      }
      set
      {
        this.getAchievementsAction = value;
      }
    }

    public void AwardAchievement(AchievementId achievementId, AwardAchievementCallback callback)
    {
      // The hook runs before the earned flag is set, so an observer reading the list here still
      // sees the old state.
      if (this.AwardAchievementAction != null)
        this.AwardAchievementAction(achievementId);

      // LINQ's First throws InvalidOperationException for an id that has no entry, such as a value
      // outside zero to fourteen.
      var achievement = this.achievements.First(item => item.Id == achievementId);
      achievement.IsEarned = true;

      if (this.guideHelper != null)
      {
        // The user callback travels as the message box state. OnAchievementUnlocked casts it back
        // and runs it, whichever button was chosen.
        Action mediate = () => callback(achievementId, false);

        this.guideHelper.ShowMessageBox("Achievement Unlocked", "New achievement unlocked",
                               new List<string> { "OK" }, OnAchievementUnlocked, MessageBoxIcon.Alert, 0, mediate);
      }
      else if (this.unitTestMode)
        this.scheduledActions.Enqueue(() => callback(achievementId, false));
      else
        callback(achievementId, false);
    }

    public void GetAchievements(SynchronizeAchievementsCallback callback)
    {
      if (this.GetAchievementsAction != null)
        this.GetAchievementsAction();

      // The callback receives the live list rather than a copy, so later awards also show up in
      // it. Unit-test mode queues the callback even when a guide helper is present.
      if (this.unitTestMode)
        this.scheduledActions.Enqueue(() => callback(this.achievements, false));
      else
        callback(this.achievements, false);
    }

    private static void OnAchievementUnlocked(int? selectedbutton, [NotNull] object state)
    {
      var action = (Action)state;

      action();
    }

    public void InvokeNextAction()
    {
      // Queued actions run first in, first out. Queue.Dequeue throws InvalidOperationException
      // when the queue is empty.
      var action = this.scheduledActions.Dequeue();
      action();
    }
  }
}
