namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    public static class ProducingBuildingPlaceExtensions
    {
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
