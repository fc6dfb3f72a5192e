namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  /// <summary>
  /// Builds a cat: its sprite, which follows the cat as it walks to the products it collects, and
  /// the sounds of its states, as for any animal. The cat has no health bar and no cage.
  /// </summary>
  public sealed class CatTemplate : AnimalTemplate
  {
  }
}
