/*
 * Names six building slots, three on the left and three on the right.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
  public enum ProducingBuildingPlace
  {
    TopLeft,
    MiddleLeft,
    BottomLeft,
    TopRight,
    MiddleRight,
    BottomRight
  }
}
