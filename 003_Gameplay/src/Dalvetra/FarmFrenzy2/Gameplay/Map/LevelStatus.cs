/*
 * Records a map level's status, where the default zero value is Blocked.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
  public enum LevelStatus
  {
    Blocked,

    Passed,

    PassedWithGoldPrize,

    PassedWithSilverPrize
  }
}
