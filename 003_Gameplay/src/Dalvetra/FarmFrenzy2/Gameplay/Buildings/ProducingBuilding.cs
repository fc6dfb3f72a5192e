/*
 * A production building that, once started, takes input products from its storehouse, runs a timed
 * work cycle and then creates the same number of output products at its spawn point. The outputs
 * are handed out through the ProductProduced event. CheckUpgradeable starts a cycle,
 * UpdateMovement drives it frame by frame, and OnStateChanged resets the work timer on each switch
 * to Working. Taken inputs wait in a stack and are passed on one per frame before the timer starts
 * counting, while idle time between cycles is tracked to count quick restarts.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    using System;
    using System.Collections.Generic;

    using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
    using Dalvetra.FarmFrenzy2.Gameplay.Level;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;

    using CSLib.Net.Annotations;

    using Microsoft.Xna.Framework;

    using CYVEREX.Framework.Serialization;

    [Serializer("ProducingBuildingSerializer")]
    public sealed class ProducingBuilding : Building, IProductProducer
    {
        [NotNull]
        private readonly Stack<Product> pendingProducts = new Stack<Product>();
        private Vector2 placement;
        private ProducingBuildingProperties properties;
        private TimeSpan workingDuration = TimeSpan.Zero;
        private ProducingBuildingType buildingType;
        private int producedProductsCount;
        private TimeSpan idleTime;
        private int expedientProductionCount;
        private Vector2 spawnPosition;
        private Storehouse storehouse;

        public ProducingBuilding()
        {
            this.FallsDownOnUpgrade = true;
        }

        public event EventHandler<ProductProducedEventArgs> ProductProduced;

        /// <summary>
        /// One second; a cycle that starts after an idle gap of at most this long counts as
        /// expedient.
        /// </summary>
        private readonly static TimeSpan ExpedientProductionThreshold = new TimeSpan(0, 0, 0, 1);

        public ProducingBuildingType BuildingType
        {
            get { return this.buildingType; }
            set { this.buildingType = value; }
        }

        public int ProducedProductsCount
        {
            get { return this.producedProductsCount; }
            set { this.producedProductsCount = value; }
        }

        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan WorkingDuration
        {
        	get
        	{
        		return this.workingDuration;
        	}

        	set
        	{
        		this.workingDuration = value;
        	}
        }

        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
		public TimeSpan IdleTime
		{
			get { return this.idleTime; }
			set { this.idleTime = value; }
		}

		public int ExpedientProductionCount
		{
			get { return this.expedientProductionCount; }
			set { this.expedientProductionCount = value; }
		}

        internal override float GetProductionDuration()
        {
            return this.GetProperties().WorkingStateDuration;
        }

        internal Vector2 GetSpawnPosition()
        {
            return this.spawnPosition;
        }

        internal void SetSpawnPosition(Vector2 value)
        {
            this.spawnPosition = value;
        }

        internal ProducingBuildingProperties GetProperties()
        {
            return this.properties;
        }

        private void SetProperties(ProducingBuildingProperties value)
        {
            this.properties = value;
            this.SetLevelProperties(value);
        }

        internal override Vector2 GetPlacement()
        {
            return this.placement;
        }

        internal override void ApplyPlacement(Vector2 value)
        {
            this.placement = value;
        }

        private Storehouse GetStorehouse()
        {
            return this.storehouse;
        }

        private void SetStorehouse(Storehouse value)
        {
            this.storehouse = value;
        }

        /// <summary>
        /// Placement must be applied before this call, because Position is copied from it here;
        /// CheckUpgradeable needs the storehouse set here.
        /// </summary>
        internal void Initialize([NotNull] Money money, int buildingPlaceIndex, [NotNull] Storehouse storehouse)
        {
            this.Initialize(money, buildingPlaceIndex);
            this.Position = this.placement;
            this.SetStorehouse(storehouse);
        }

        internal override bool CheckUpgradeable()
        {
            if (this.State != BuildingState.Idle)
            {
                return false;
            }

            // Requests up to ProducedProductsCount items of the processed types; the count
            // actually returned is what gets recorded below.
            var products = this.GetStorehouse().TakeProducts(this.properties.ProcessedProductTypes, this.properties.ProducedProductsCount);

            if (products == null || products.Count == 0)
            {
                return false;
            }

            foreach (var product in products)
            {
                this.pendingProducts.Push(product);
            }

			// The output count equals the input count, so taking 2 of a possible 3 yields 2
			// products.
			this.ProducedProductsCount = products.Count;
            this.State = BuildingState.Working;
            return true;
        }

        internal override void UpdateMovement(GameTime gameTime)
        {
            base.UpdateMovement(gameTime);

            // One pending input is added to the GetProducts collection per frame, and the work
            // timer does not run until the stack is empty.
            if (this.pendingProducts.Count > 0)
            {
                var product = this.pendingProducts.Pop();

                this.GetProducts().Add(product);
                return;
            }

            if (this.State != BuildingState.Working)
            {
				this.IdleTime += gameTime.ElapsedGameTime;
                return;
            }

			// Only the first working frame after an idle spell sees a non-zero IdleTime, because
			// it is cleared right after; an idle gap of 0.8 s counts, while 1.5 s does not.
			if (this.IdleTime > TimeSpan.Zero && this.IdleTime <= ExpedientProductionThreshold)
			{
				this.ExpedientProductionCount++;
			}

			this.IdleTime = TimeSpan.Zero;
            this.workingDuration += gameTime.ElapsedGameTime;
            // Progress is whole seconds rounded up, so 2.3 s shows 3.
            this.CurrentProgress = (int)Math.Ceiling(this.workingDuration.TotalSeconds);

            // Finishes only once elapsed time exceeds the duration: with 5 s, exactly 5.0 keeps
            // working and the next frame past it produces.
            if (this.workingDuration.TotalSeconds <= this.properties.WorkingStateDuration)
            {
                return;
            }

            this.ProduceProducts();

            this.State = BuildingState.Idle;
            this.CurrentProgress = 0;
        }

        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);

            if (!disposing)
            {
                return;
            }

            // Inputs still pending at disposal were never passed on, so they are disposed here.
            foreach (var product in this.pendingProducts)
            {
                product.Dispose();
            }

            this.pendingProducts.Clear();
            // Drops all subscribers.
            this.ProductProduced = null;
        }

        protected override void OnStateChanged(BuildingState oldValue, BuildingState newValue)
        {
            if (newValue != BuildingState.Working)
            {
                return;
            }

            // Each new cycle starts its timer from zero.
            this.workingDuration = TimeSpan.Zero;
        }

        protected override void UpdateProperties()
        {
            var properties = BuildingProperties.ProducingBuildingProperties[this.BuildingType];

            this.SetProperties(properties[this.CurrentLevel]);
            // Null at the highest level of this building type.
            this.NextLevelProperties = this.CurrentLevel < properties.Count - 1 ? properties[this.CurrentLevel + 1] : null;
        }

        private void ProduceProducts()
        {
            var products = new List<Product>();
            var position = this.GetSpawnPosition();

            // Each product is placed 10 units higher than the one before, so three products
            // starting at Y = 200 sit at 200, 190 and 180.
            for (int l = 0; l < this.ProducedProductsCount; l++)
            {
                var product = this.GetVisual().CreateProduct(this.properties.ProductType);
                product.Position = position;

                products.Add(product);

                position.Y -= 10;
            }

            // Products are created even when nothing is subscribed; only the event raise is
            // skipped.
            if (this.ProductProduced != null)
            {
                this.ProductProduced(this, new ProductProducedEventArgs(products));
            }
        }
    }
}
