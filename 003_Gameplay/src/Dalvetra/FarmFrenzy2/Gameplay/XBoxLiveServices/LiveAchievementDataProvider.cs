using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices {
  /// <summary>
  /// Represents data provider, that uses actual XBox Live achievement infrastructure.
  /// </summary>
  public sealed partial class LiveAchievementDataProvider : IAchievementDataProvider {
    /// <summary>
    /// Awards the achievement.
    /// </summary>
    /// <param name="achievementId">The achievement id.</param>
    /// <param name="callback">The callback to call when achievement awarding complete.</param>
    public void AwardAchievement(AchievementId achievementId, AwardAchievementCallback callback) {
      // Always uses the gamer signed in as player one; that gamer object is kept in the state so
      // that the End call goes to the same instance.
      var gamer = Gamer.SignedInGamers[PlayerIndex.One];
      // The enum name is used as the service's achievement key.
      gamer.BeginAwardAchievement(achievementId.ToString(), CallAwarded,
                                  new AsyncCallbackState<AwardAchievementCallback>(gamer, achievementId, callback));
    }

    private static void CallAwarded([NotNull] IAsyncResult ar) {
      var p = ar.AsyncState as AsyncCallbackState<AwardAchievementCallback>;
      bool failed = false;
      try {
        p.GetGamer().EndAwardAchievement(ar);
      } catch (Exception) {
        failed = true;
      }
      // The callback always runs, even after a failure, and failed is true when the award did not
      // complete.
      p.GetCallback()(p.GetAchievementId().Value, failed);
    }

    /// <summary>
    /// Retrieves the player achievements.
    /// </summary>
    /// <param name="callback">The call back to invoke when retrieve process complete</param>
    public void GetAchievements(SynchronizeAchievementsCallback callback) {
      var gamer = Gamer.SignedInGamers[PlayerIndex.One];
      gamer.BeginGetAchievements(CallRetrieve,
                                 new AsyncCallbackState<SynchronizeAchievementsCallback>(gamer, callback));
    }

    private static void CallRetrieve([NotNull] IAsyncResult ar) {
      var p = ar.AsyncState as AsyncCallbackState<SynchronizeAchievementsCallback>;
      ICollection<AchievementInfo> retrieved;
      bool failed = false;
      try {
          var achievements = p.GetGamer().EndGetAchievements(ar);
          // Parses the service key back into AchievementId without regard to case; any key that
          // does not match makes the whole result empty and failed.
          retrieved = achievements.Select(e => new AchievementInfo() {
                                     Id = (AchievementId) Enum.Parse(typeof(AchievementId), e.Key, true),
                                     EarnedDateTime = e.EarnedDateTime,
                                     IsEarned = e.IsEarned
                                   }).ToList();
      } catch (Exception) {
        // On failure the callback gets an empty list and never null.
        retrieved = new List<AchievementInfo>();
        failed = true;
      }
      p.GetCallback()(retrieved, failed);
    }

    /// <summary>
    /// Holds the state passed through an asynchronous gamer services call.
    /// </summary>
    /// <typeparam name="T">Type of the callback to invoke on completion.</typeparam>
    private sealed partial class AsyncCallbackState<T> {
      private AchievementId? achievementId;
      private T callback;
      private SignedInGamer gamer;

      /// <summary>
      /// Gets the achievement id.
      /// </summary>
      public AchievementId? GetAchievementId() {
        return achievementId;
      }

      private void SetAchievementId(AchievementId? value) {
        achievementId = value;
      }

      /// <summary>
      /// Gets the callback.
      /// </summary>
      public T GetCallback() {
        return callback;
      }

      private void SetCallback(T value) {
        callback = value;
      }

      /// <summary>
      /// Gets the signed in gamer.
      /// </summary>
      public SignedInGamer GetGamer() {
        return gamer;
      }

      private void SetGamer(SignedInGamer value) {
        gamer = value;
      }
    }
  }
}
