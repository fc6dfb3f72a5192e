using Microsoft.Xna.Framework.GamerServices;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices {
  public sealed partial class LiveAchievementDataProvider {
    private sealed partial class AsyncCallbackState<T> {
      /// <summary>
      /// Holds the state of an award of the achievement.
      /// </summary>
      public AsyncCallbackState([NotNull] SignedInGamer gamer, AchievementId achievementId, [NotNull] T callback) {
        SetGamer(gamer);
        SetAchievementId(achievementId);
        SetCallback(callback);
      }

      /// <summary>
      /// Holds the state of a call about no single achievement.
      /// </summary>
      public AsyncCallbackState([NotNull] SignedInGamer gamer, [NotNull] T callback) {
        SetGamer(gamer);
        SetCallback(callback);
      }
    }
  }
}
