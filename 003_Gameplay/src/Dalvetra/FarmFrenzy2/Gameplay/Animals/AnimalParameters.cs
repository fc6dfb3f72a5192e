/*
 * Holds per-species animal settings as plain settable properties, and wraps them for helper
 * animals together with one extra value, the speed used while working. HelperAnimalProperties
 * passes the general parameters to its base constructor and keeps the working speed itself.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals {
    using CSLib.Net.Annotations;

    public class GeneralAnimalParameters {
        #region Properties
        public AnimalType AnimalType { get; set; }
        [NotNull]
        public int CarSize { get; set; }
        [CanBeNull]
        public string DeathSound { get; set; }
        [CanBeNull]
        public string FleeSound { get; set; }
        [CanBeNull]
        public string IdleSound { get; set; }
        [CanBeNull]
        public string LandingSound { get; set; }
        [CanBeNull]
        public string PanicSound { get; set; }
        public int SellPrice { get; set; }
        public float Speed { get; set; }
        [NotNull]
        public string SpriteFileName { get; set; }

        [CanBeNull]
        public string KilledSound { get; set; }
        [CanBeNull]
        public string WorkingSound { get; set; }
        #endregion
    }

    public class HelperAnimalProperties : AnimalPropertiesBase {
        #region Fields

        /// <summary>
        /// Set only in the constructor and exposed read-only, so it stays fixed for the life of the
        /// object; Dog reads it through the catalog when it enters the Working state.
        /// </summary>
        private readonly float workingMovementSpeed;
        #endregion

        #region Constructors and Destructors
        public HelperAnimalProperties([NotNull] GeneralAnimalParameters generalParameters, float workingMovementSpeed)
            : base(generalParameters) {
            this.workingMovementSpeed = workingMovementSpeed;
        }
        #endregion

        public float WorkingMovementSpeed {
            get { return this.workingMovementSpeed; }
        }
    }
}
