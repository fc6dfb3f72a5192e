/*
 * Gives the four states of a product, with InGame as the zero default.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Products
{
  public enum ProductState
  {
    InGame,

    Landing,

    Destroyed,

    Flying
  }
}
