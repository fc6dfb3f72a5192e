/*
 * Lists the twelve producing building kinds, numbered zero through eleven in alphabetical order of
 * their names.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
  public enum ProducingBuildingType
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
    SourCreamHouse
  }
}
