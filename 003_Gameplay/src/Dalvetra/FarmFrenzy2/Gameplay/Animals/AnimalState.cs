/*
 * Defines thirteen animal states, numbered implicitly from Idle at zero through Wander at twelve.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  public enum AnimalState
  {
    Idle,
    Hungry,
    Panic,
    Feeding,
    Dying,
    Landing,
    Caged,
    HuntedDown,
    Fleeing,
    Killed,
    Working,
    Attacking,
    Wander,
  }
}
