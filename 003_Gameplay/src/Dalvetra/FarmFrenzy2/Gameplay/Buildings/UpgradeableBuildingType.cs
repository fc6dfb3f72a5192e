/*
 * Extends the producing building list: the first twelve names and their values zero through eleven
 * match ProducingBuildingType, followed by five more kinds valued twelve to sixteen.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
  public enum UpgradeableBuildingType
  {
    ButterHouse,
    CakeHouse,
    CarnivalDressHouse,
    CheeseHouse,
    DriedEggsHouse,
    FanHouse,
    FlouryCakeHouse,
    MeatBaconHouse,
    MeatPacketHouse,
    MeatSirloinHouse,
    PlumedHatHouse,
    SourCreamHouse,

    Well,
    Storehouse,
    Car,
    Airplane,
    Cage,
  }
}
