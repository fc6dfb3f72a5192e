/*
 * Presents the producing-animal parameters as read-only properties on top of the general animal
 * properties passed to AnimalPropertiesBase. Every getter reads through to the parameters object
 * when called, except HungryHealth, which is fixed when the object is built.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
    using System;

    using CSLib.Net.Annotations;

    public class ProducingAnimalProperties : AnimalPropertiesBase
    {
        private readonly ProducingAnimalParameters parameters;

        private readonly float hungryHealth;

        public ProducingAnimalProperties(
            [NotNull] GeneralAnimalParameters generalParameters, [NotNull] ProducingAnimalParameters producingAnimalParameters) :
            base(generalParameters)
        {
            // Only the reference is kept, so later edits made through the parameters' setters show
            // up in these getters.
            this.parameters = producingAnimalParameters;
            // Example: Health 80 and HungryHealthPart 0.25 give 20; the result does not follow
            // later edits to either value.
            this.hungryHealth = this.parameters.HungryHealthPart * this.parameters.Health;
        }

        public float Health
        {
            get
            {
                return this.parameters.Health;
            }
        }

        public float HungerSpeed
        {
            get
            {
                return this.parameters.HungerSpeed;
            }
        }

        public float HungryHealth
        {
            get
            {
                return this.hungryHealth;
            }
        }

        public float HungryMovingSpeed
        {
            get
            {
                return this.parameters.HungryMovingSpeed;
            }
        }

        public TimeSpan TimeBetweenMeals
        {
            get
            {
                return this.parameters.TimeBetweenMeals;
            }
        }

        public float Appetite
        {
            get
            {
                return this.parameters.Appetite;
            }
        }

        public TimeSpan ProductionTime
        {
            get
            {
                return this.parameters.ProductionTime;
            }
        }

        /// <summary>
        /// Returned straight from the parameters object.
        /// </summary>
        [NotNull]
        public string IconFileName
        {
            get
            {
                return this.parameters.IconFileName;
            }
        }
    }
}
