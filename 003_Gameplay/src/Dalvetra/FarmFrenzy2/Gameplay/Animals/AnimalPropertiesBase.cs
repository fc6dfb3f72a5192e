/*
 * Gives one animal kind its settings: each property reads the same-named value from the
 * GeneralAnimalParameters passed to the constructor, at every access.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
    using CSLib.Net.Annotations;

    public class AnimalPropertiesBase
    {
        private readonly GeneralAnimalParameters generalParameters;

        /// <summary>
        /// The parameters object is stored as given; no property here validates or transforms the
        /// values it returns.
        /// </summary>
        public AnimalPropertiesBase([NotNull] GeneralAnimalParameters generalParameters)
        {
            this.generalParameters = generalParameters;
        }

        public AnimalType AnimalType
        {
            get
            {
                return this.generalParameters.AnimalType;
            }
        }

        [NotNull]
        public int CarSize
        {
            get
            {
                return this.generalParameters.CarSize;
            }
        }

        /// <summary>
        /// Each sound name may be null, as its [CanBeNull] marks.
        /// </summary>
        [CanBeNull]
        public string DeathSound
        {
            get
            {
                return this.generalParameters.DeathSound;
            }
        }

        [CanBeNull]
        public string FleeSound
        {
            get
            {
                return this.generalParameters.FleeSound;
            }
        }

        [CanBeNull]
        public string IdleSound
        {
            get
            {
                return this.generalParameters.IdleSound;
            }
        }

        [CanBeNull]
        public string LandingSound
        {
            get
            {
                return this.generalParameters.LandingSound;
            }
        }

        [CanBeNull]
        public string PanicSound
        {
            get
            {
                return this.generalParameters.PanicSound;
            }
        }

        public int SellPrice
        {
            get
            {
                return this.generalParameters.SellPrice;
            }
        }

        /// <summary>
        /// Base movement speed: AnimalBase uses it as the Idle speed and divides the current speed
        /// by it to get the animation speed.
        /// </summary>
        public float Speed
        {
            get
            {
                return this.generalParameters.Speed;
            }
        }

        /// <summary>
        /// Marked [NotNull], unlike the sound names around it.
        /// </summary>
        [NotNull]
        public string SpriteFileName
        {
            get
            {
                return this.generalParameters.SpriteFileName;
            }
        }

        [CanBeNull]
        public string KilledSound
        {
            get
            {
                return this.generalParameters.KilledSound;
            }
        }

        [CanBeNull]
        public string WorkingSound
        {
            get
            {
                return this.generalParameters.WorkingSound;
            }
        }
    }
}
