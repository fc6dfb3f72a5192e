namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
    using System;
    using System.Collections.Generic;

    using CSLib.Net.Annotations;

    using Dalvetra.FarmFrenzy2.Gameplay.Level;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;

    using Microsoft.Xna.Framework;

    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.Serialization;

    /// <summary>
    /// An animal that gets hungry, walks to the nearest grass to eat and, while fed, makes its
    /// product once every ProductionTime. Health falls by HungerSpeed per second; below
    /// HungryHealth the animal goes hungry and a meal of TimeBetweenMeals that takes Appetite off
    /// one grass patch brings it back to full health. At zero health it dies.
    /// </summary>
    public abstract class ProducingAnimal : AnimalBase, IProductProducer
    {
        [UsedImplicitly]
        public static readonly DependencyProperty<float> CurrentHealthProperty =
            DependencyProperty.Register<float>("CurrentHealth", typeof(ProducingAnimal));

        /// <summary>
        /// Grass within this squared distance (40 units) is close enough to eat.
        /// </summary>
        private const float EatingDistanceSquared = 1600f;

        private readonly DependencyPropertyValue<float> currentHealth;

        private TimeSpan productProductionRemainingTime;

        private bool restoreFullHealth;

        private TimeSpan timeElapsedSinceLastMeal;

        private GrassCollection grass;

        private ProductionManager productFactory;

        [CanBeNull]
        private Grass meal;

        protected ProducingAnimal()
        {
            this.currentHealth = GetDependencyPropertyValue<float>(CurrentHealthProperty);
        }

        public event EventHandler<ProductProducedEventArgs> ProductProduced;

        public float CurrentHealth
        {
            get { return this.currentHealth.Value; }
            set { this.currentHealth.Value = value; }
        }

        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan ProductProductionRemainingTime
        {
            get { return this.productProductionRemainingTime; }
            set { this.productProductionRemainingTime = value; }
        }

        /// <summary>
        /// Set while the animal is hungry and looking for a meal; the meal clears it by restoring
        /// full health.
        /// </summary>
        public bool RestoreFullHealth
        {
            get { return this.restoreFullHealth; }
            set { this.restoreFullHealth = value; }
        }

        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan TimeElapsedSinceLastMeal
        {
            get { return this.timeElapsedSinceLastMeal; }
            set { this.timeElapsedSinceLastMeal = value; }
        }

        /// <summary>
        /// The kind of animal; each subclass is named after its AnimalType member.
        /// </summary>
        public AnimalType Type
        {
            get { return (AnimalType)Enum.Parse(typeof(AnimalType), GetType().Name); }
        }

        [NotNull]
        internal ProducingAnimalProperties GetProducingAnimalProperties()
        {
            return AnimalCatalog.GetProducingProperties(this.Type);
        }

        [NotNull]
        internal AnimalPropertiesBase GetProperties()
        {
            return GetProducingAnimalProperties();
        }

        internal void SetGrass([CanBeNull] GrassCollection value)
        {
            this.grass = value;
        }

        internal void SetPool([CanBeNull] ProductionManager value)
        {
            this.productFactory = value;
        }

        /// <summary>
        /// The pool the meadow hands over also makes the animal's products.
        /// </summary>
        internal ProductionManager GetProductFactory()
        {
            return this.productFactory;
        }

        /// <summary>
        /// Readies the animal for its pool: a new animal gets its kind's properties, full health
        /// and a full production time. An animal restored from a save keeps what was saved.
        /// </summary>
        internal void Disappear()
        {
            if (GetAnimalProperties() != null)
            {
                return;
            }

            if (!IsInitialized)
            {
                ResetNeeds();
            }

            Initialize(GetProducingAnimalProperties());
        }

        internal override void UpdateMovement(GameTime gameTime)
        {
            if (State != AnimalState.Landing && State != AnimalState.Killed && State != AnimalState.Dying)
            {
                UpdateNeeds(gameTime);
            }

            base.UpdateMovement(gameTime);
        }

        protected abstract Product GetProduct();

        protected override void OnRestored()
        {
            // A pooled animal comes back as a new one.
            ResetNeeds();
            base.OnRestored();
        }

        protected override void OnReleased()
        {
            base.OnReleased();
            this.meal = null;
            this.ProductProduced = null;
        }

        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);
            if (!disposing)
            {
                return;
            }

            this.meal = null;
            this.grass = null;
            this.productFactory = null;
            this.ProductProduced = null;
        }

        protected override void OnStateChanged(AnimalState oldValue, AnimalState newValue)
        {
            base.OnStateChanged(oldValue, newValue);

            switch (newValue)
            {
                case AnimalState.Hungry:
                    CurrentSpeed = GetProducingAnimalProperties().HungryMovingSpeed;
                    CanChangeDirection = true;
                    break;

                case AnimalState.Feeding:
                    // The meal starts now and takes Appetite off the patch at once.
                    CurrentSpeed = 0;
                    CanChangeDirection = false;
                    this.timeElapsedSinceLastMeal = TimeSpan.Zero;
                    if (this.meal != null)
                    {
                        this.meal.CurrentAmount -= GetProducingAnimalProperties().Appetite;
                    }

                    break;

                case AnimalState.Dying:
                    CurrentSpeed = 0;
                    CanChangeDirection = false;
                    OnDied();
                    break;
            }
        }

        private void ResetNeeds()
        {
            var properties = GetProducingAnimalProperties();
            CurrentHealth = properties.Health;
            this.productProductionRemainingTime = properties.ProductionTime;
            this.timeElapsedSinceLastMeal = TimeSpan.Zero;
            this.restoreFullHealth = false;
            this.meal = null;
        }

        private void UpdateNeeds([NotNull] GameTime gameTime)
        {
            var properties = GetProducingAnimalProperties();
            var elapsed = gameTime.ElapsedGameTime;

            this.timeElapsedSinceLastMeal += elapsed;
            CurrentHealth = Math.Max(0f, CurrentHealth - (float)(properties.HungerSpeed * elapsed.TotalSeconds));
            if (CurrentHealth <= 0f)
            {
                State = AnimalState.Dying;
                return;
            }

            if (State == AnimalState.Feeding)
            {
                if (this.timeElapsedSinceLastMeal < properties.TimeBetweenMeals)
                {
                    return;
                }

                // The meal is over: full health, and the animal walks on.
                CurrentHealth = properties.Health;
                this.restoreFullHealth = false;
                this.meal = null;
                State = AnimalState.Idle;
                return;
            }

            if (!this.restoreFullHealth && CurrentHealth < properties.HungryHealth)
            {
                this.restoreFullHealth = true;
            }

            if (this.restoreFullHealth)
            {
                SeekGrass();
                return;
            }

            // Only a fed animal produces.
            this.productProductionRemainingTime -= elapsed;
            if (this.productProductionRemainingTime > TimeSpan.Zero)
            {
                return;
            }

            this.productProductionRemainingTime = properties.ProductionTime;
            Produce();
        }

        private void SeekGrass()
        {
            if (State != AnimalState.Hungry)
            {
                State = AnimalState.Hungry;
            }

            var closest = this.grass != null ? this.grass.GetClosestGrass(Position) : null;
            if (closest == null)
            {
                // No grass on the meadow: the hungry animal wanders.
                this.meal = null;
                CanChangeDirection = true;
                return;
            }

            var toGrass = closest.Position - Position;
            if (toGrass.LengthSquared() <= EatingDistanceSquared)
            {
                this.meal = closest;
                State = AnimalState.Feeding;
                return;
            }

            // The animal heads for the nearest patch once, and again only when another is nearer.
            if (closest != this.meal)
            {
                this.meal = closest;
                CanChangeDirection = false;
                SetNewDirection(toGrass);
            }
        }

        private void Produce()
        {
            var product = GetProduct();
            product.Position = Position;
            product.IsVisible = true;
            product.State = ProductState.InGame;

            if (this.ProductProduced != null)
            {
                this.ProductProduced(this, new ProductProducedEventArgs(new List<Product> { product }));
            }
        }
    }
}
