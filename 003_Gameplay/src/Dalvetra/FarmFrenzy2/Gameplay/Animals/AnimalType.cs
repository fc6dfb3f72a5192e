/*
 * Lists ten animal kinds; the four bear kinds take the values six through nine.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  public enum AnimalType
  {
    Chicken,
    Cow,
    Pig,
    Cat,
    Dog,
    Ostrich,
    Panda,
    BrownBear,
    Grizzly,
    WhiteBear
  }
}
