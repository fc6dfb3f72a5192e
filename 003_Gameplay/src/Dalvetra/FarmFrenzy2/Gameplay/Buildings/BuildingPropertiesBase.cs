/*
 * Holds the fixed, read-only settings of one building level: its sprite, sounds, progress-bar
 * sprite, build and upgrade prices, and how long its work lasts. Subclasses reach the single
 * private constructor through one of two protected constructors, and the one they pick decides
 * whether the level counts as producing. The non-producing constructor forces a zero duration and
 * no finished sound or progress bar. Each value is set once during construction and is only read
 * afterwards, through getters.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    using CSLib.Net.Annotations;
    using CSLib.Net.Diagnostics;

    public abstract class BuildingPropertiesBase
    {
        private readonly int buildPrice;
        private readonly bool isProducingBuilding;
        private readonly int level;
        private readonly string progressBarSpriteFileName;
        private readonly string spriteFileName;

        private readonly int upgradePrice;
        private readonly string workFinishedSoundFileName;
        private readonly string workingSoundFileName;
        private readonly float workingStateDuration;

        /// <summary>
        /// This is the only place fields are assigned, and both protected constructors lead here,
        /// so the producing flag and the duration are always set together.
        /// </summary>
        private BuildingPropertiesBase(int level, [NotNull] string spriteFileName,
            bool isProducingBuilding, float workingStateDuration, [CanBeNull] string workingSoundFileName,
            [CanBeNull] string workFinishedSoundFileName, [CanBeNull] string progressBarSpriteFileName,
            int buildPrice, int upgradePrice)
        {
            // The sprite name is checked before any field is set, so a null or blank sprite stops
            // construction before anything is stored.
            Validate.ArgumentNotNullOrWhiteSpace(spriteFileName, StringTable.GetString(-144776841));

            this.level = level;
            this.progressBarSpriteFileName = progressBarSpriteFileName;
            this.buildPrice = buildPrice;
            this.upgradePrice = upgradePrice;
            this.workingSoundFileName = workingSoundFileName;
            this.workFinishedSoundFileName = workFinishedSoundFileName;
            this.workingStateDuration = workingStateDuration;
            this.spriteFileName = spriteFileName;
            this.isProducingBuilding = isProducingBuilding;
        }

        /// <summary>
        /// A building that does not produce: no working duration, finished sound or progress bar.
        /// </summary>
        protected BuildingPropertiesBase(int level, [NotNull] string spriteFileName, [CanBeNull] string workingSoundFileName,
            int buildPrice, int upgradePrice)
            : this(level, spriteFileName, false, 0f, workingSoundFileName, null, null, buildPrice, upgradePrice)
        {
        }

        /// <summary>
        /// A producing building, whose work lasts workingStateDuration seconds.
        /// </summary>
        protected BuildingPropertiesBase(int level, [NotNull] string spriteFileName, float workingStateDuration,
            [CanBeNull] string workingSoundFileName, [CanBeNull] string workFinishedSoundFileName,
            [CanBeNull] string progressBarSpriteFileName, int buildPrice, int upgradePrice)
            : this(level, spriteFileName, true, workingStateDuration, workingSoundFileName, workFinishedSoundFileName,
                progressBarSpriteFileName, buildPrice, upgradePrice)
        {
        }

        public int BuildPrice
        {
            get { return this.buildPrice; }
        }

        /// <summary>
        /// True only when the producing constructor was used; the duration passed there may still
        /// be zero, as in CageProperties.
        /// </summary>
        public bool IsProducingBuilding
        {
            get { return this.isProducingBuilding; }
        }

        public int Level
        {
            get { return this.level; }
        }

        /// <summary>
        /// Null for non-producing levels, and a producing level may pass null too, so callers must
        /// check.
        /// </summary>
        [CanBeNull]
        public string ProgressBarSpriteFileName
        {
            get { return this.progressBarSpriteFileName; }
        }

        [NotNull]
        public string SpriteFileName
        {
            get { return this.spriteFileName; }
        }

        public int UpgradePrice
        {
            get { return this.upgradePrice; }
        }

        [CanBeNull]
        public string WorkFinishedSoundFileName
        {
            get { return this.workFinishedSoundFileName; }
        }

        [CanBeNull]
        public string WorkingSoundFileName
        {
            get { return this.workingSoundFileName; }
        }

        /// <summary>
        /// ProducingBuilding compares this value against its elapsed working time in seconds; it is
        /// zero for every non-producing level.
        /// </summary>
        public float WorkingStateDuration
        {
            get { return this.workingStateDuration; }
        }
    }
}
