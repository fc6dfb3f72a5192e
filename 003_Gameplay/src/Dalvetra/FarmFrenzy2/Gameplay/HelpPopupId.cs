/*
 * Identifies thirty-three help popups, valued zero through thirty-two in declaration order.
 * Inserting a name anywhere but the end shifts every later value, which matters wherever these
 * values are stored or compared as integers.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
  public enum HelpPopupId
  {
    ChickenHint,
    GrassHint,
    AnimalsBuyButtonHint,
    EggHint,
    GoalsHint,
    LevelButtonHint,
    CarHint,
    WellHint,
    BearHint,
    BearClickHint,
    DepotHint,
    DepotSellButtonHint,
    DepotSellAllButtonHint,
    LevelMapBuildingRequirementsHint,
    LevelMapShopInsideHint,
    LevelMapShopButtonHint,
    BuyBuildingHint,
    DriedEggHouseHint,
    BuildingProduceHint,
    DepotFullHint,
    UpgradeButtonHint,
    CakeHouseHint,
    CowHint,
    CatHint,
    ButterHouseHint,
    PigHint,
    DogHint,
    CheeseHouseHint,
    TextileHouseHint,
    NoMoneyHint,
    BearCageHint,
    ProductHint,
    AirplaneHint
  }
}
