/*
 * Cage level settings: a click count and a break time on top of the shared base values, with a
 * build price of zero.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    using System;

    public class CageProperties : BuildingPropertiesBase
    {
        private readonly TimeSpan breakTime;
        private readonly int numberOfClicksToBuild;

        /// <summary>
        /// Goes through the producing base constructor with a zero duration, so IsProducingBuilding
        /// is true while WorkingStateDuration is 0.
        /// </summary>
        public CageProperties(int level, int upgradePrice, int numberOfClicksToBuild, int breakTime)
            : base(level, StringTable.GetString(-144773418), 0f, StringTable.GetString(-144773578), null, null, 0, upgradePrice)
        {
            this.numberOfClicksToBuild = numberOfClicksToBuild;
            // breakTime is whole seconds, so 12 becomes 00:00:12.
            this.breakTime = TimeSpan.FromSeconds(breakTime);
        }

        public TimeSpan BreakTime
        {
            get { return this.breakTime; }
        }

        public int NumberOfClicksToBuild
        {
            get { return this.numberOfClicksToBuild; }
        }
    }
}
