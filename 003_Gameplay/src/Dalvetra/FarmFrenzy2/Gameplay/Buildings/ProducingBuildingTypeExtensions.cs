/*
 * Maps a producing building type to the upgradeable building type of the same name, as an
 * extension method on ProducingBuildingType, so callers can get the upgrade category straight from
 * a building's type. Each of the eleven listed types has its own case.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    public static class ProducingBuildingTypeExtensions
    {
        /// <summary>
        /// Возвращает тип улучшаемого здания по его типу.
        /// </summary>
        /// <param name="type">Тип здания.</param>
        /// <returns>
        /// Тип улучшаемого здания.
        /// </returns>
        public static UpgradeableBuildingType ConvertToUpgradeableBuildingType(this ProducingBuildingType type)
        {
            // The eleven cases are matched by name. The twelfth possible result, SourCreamHouse,
            // comes only from the default branch.
            switch (type)
            {
                case ProducingBuildingType.ButterHouse:
                    return UpgradeableBuildingType.ButterHouse;
                case ProducingBuildingType.CakeHouse:
                    return UpgradeableBuildingType.CakeHouse;
                case ProducingBuildingType.CarnivalDressHouse:
                    return UpgradeableBuildingType.CarnivalDressHouse;
                case ProducingBuildingType.CheeseHouse:
                    return UpgradeableBuildingType.CheeseHouse;
                case ProducingBuildingType.DriedEggsHouse:
                    return UpgradeableBuildingType.DriedEggsHouse;
                case ProducingBuildingType.FanHouse:
                    return UpgradeableBuildingType.FanHouse;
                case ProducingBuildingType.FlouryCakeHouse:
                    return UpgradeableBuildingType.FlouryCakeHouse;
                case ProducingBuildingType.MeatBaconHouse:
                    return UpgradeableBuildingType.MeatBaconHouse;
                case ProducingBuildingType.MeatPacketHouse:
                    return UpgradeableBuildingType.MeatPacketHouse;
                case ProducingBuildingType.MeatSirloinHouse:
                    return UpgradeableBuildingType.MeatSirloinHouse;
                case ProducingBuildingType.PlumedHatHouse:
                    return UpgradeableBuildingType.PlumedHatHouse;
                // Any value not listed above maps to UpgradeableBuildingType.SourCreamHouse, so an
                // unexpected type returns that value instead of raising an error.
                default:
                    return UpgradeableBuildingType.SourCreamHouse;
            }
        }
    }
}
