namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    public static class ProducingBuildingPlaceExtensions
    {
        /// <summary>
        /// The sprite sheet of the ground under a building site, one per place.
        /// </summary>
        public static string BuildingBaseSpriteAssetName(this ProducingBuildingPlace place)
        {
            return "Buildings/Base/" + place;
        }

        /// <summary>
        /// Only the three Right places count; any other value, including unknown ones, is treated
        /// as left.
        /// </summary>
        public static bool IsRightSide(this ProducingBuildingPlace place)
        {
            return place == ProducingBuildingPlace.BottomRight
                   || place == ProducingBuildingPlace.MiddleRight || place == ProducingBuildingPlace.TopRight;
        }
    }
}
