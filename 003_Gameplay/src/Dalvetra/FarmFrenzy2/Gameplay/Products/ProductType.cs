/*
 * Lists product kinds, with Empty at zero. The bear names take values twenty-two through
 * twenty-five, so they do not match AnimalType's bear values when converted by number.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Products
{
  public enum ProductType
  {
    /// <summary>
    /// Used internal only.
    /// </summary>
    Empty,

    Butter,
    Cake,
    CarnivalDress,
    Cheese,
    CheeseFerment,
    DriedEggs,
    Egg,
    Fan,
    Flour,
    FlouryCake,
    Hat,
    Meat,
    MeatBacon,
    MeatPack,
    MeatPacket,
    MeatSirloin,
    Milk,
    Plume,
    PlumedHat,
    SourCream,
    Textile,

    Panda,
    BrownBear,
    Grizzly,
    WhiteBear
  }
}
