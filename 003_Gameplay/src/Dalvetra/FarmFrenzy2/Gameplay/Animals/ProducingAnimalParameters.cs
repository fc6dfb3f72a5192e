/*
 * Holds the settable tuning values for one kind of producing animal: appetite, health, hunger
 * speed, the hungry share of health, hungry moving speed, production and meal intervals, and an
 * icon file name. ProducingAnimalProperties wraps one instance and exposes it read-only, deriving
 * its hungry health from two of these values. Nothing here validates or clamps what is stored.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
    using System;

    public class ProducingAnimalParameters
    {
        private float appetite;

        private float health;

        private float hungerSpeed;

        /// <summary>
        /// Read as a fraction of Health: ProducingAnimalProperties multiplies the two, so Health
        /// 100 with a part of 0.3 gives a hungry health of 30.
        /// </summary>
        private float hungryHealthPart;

        private float hungryMovingSpeed;

        private TimeSpan productionTime;

        private TimeSpan timeBetweenMeals;

        private string iconFileName;

        public float Appetite
        {
            get
            {
                return this.appetite;
            }

            set
            {
                this.appetite = value;
            }
        }

        public float Health
        {
            get
            {
                return this.health;
            }

            set
            {
                this.health = value;
            }
        }

        public float HungerSpeed
        {
            get
            {
                return this.hungerSpeed;
            }

            set
            {
                this.hungerSpeed = value;
            }
        }

        /// <summary>
        /// Changing this after a ProducingAnimalProperties has been built does not change that
        /// object's HungryHealth, which is computed once in its constructor.
        /// </summary>
        public float HungryHealthPart
        {
            get
            {
                return this.hungryHealthPart;
            }

            set
            {
                this.hungryHealthPart = value;
            }
        }

        public float HungryMovingSpeed
        {
            get
            {
                return this.hungryMovingSpeed;
            }

            set
            {
                this.hungryMovingSpeed = value;
            }
        }

        public TimeSpan ProductionTime
        {
            get
            {
                return this.productionTime;
            }

            set
            {
                this.productionTime = value;
            }
        }

        public TimeSpan TimeBetweenMeals
        {
            get
            {
                return this.timeBetweenMeals;
            }

            set
            {
                this.timeBetweenMeals = value;
            }
        }

        public string IconFileName
        {
            get
            {
                return this.iconFileName;
            }

            set
            {
                this.iconFileName = value;
            }
        }
    }
}
