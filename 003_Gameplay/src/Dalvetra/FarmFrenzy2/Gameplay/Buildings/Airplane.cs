/*
 * Models the delivery plane as a building fixed at one screen position. It holds the ordered
 * product types, adds up elapsed game time while working, and once the configured delivery time is
 * reached turns each type into a product and lands them on the meadow. DeliverProducts supplies
 * the money, level and meadow that the landing step relies on. CheckUpgradeable starts a delivery:
 * from idle with no progress it zeroes the timer and switches to Working. CurrentProgress holds
 * elapsed milliseconds, not a fraction.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dalvetra.FarmFrenzy2.Gameplay.Products;

    using CSLib.Net.Annotations;

    using Microsoft.Xna.Framework;

    using CYVEREX.Framework.Collections;
    using CYVEREX.Framework.Serialization;

    [Serializer("AirplaneSerializer")]
    public sealed class Airplane : Building
    {
        #region Constants and Fields

        /// <summary>
        /// GetPlacement returns this fixed spot and ApplyPlacement ignores any new placement, so
        /// the plane never moves.
        /// </summary>
        private readonly Vector2 position = new Vector2(505.0f, 475.0f);

        private TimeSpan deliveryTime;

        private readonly ObservableCollection<ProductType> products = new ObservableCollection<ProductType>();

        /// <summary>
        /// Set only by DeliverProducts; the landing step in UpdateMovement calls into it.
        /// </summary>
        private Level.Meadow owner;

        #endregion

        #region Constructors and Destructors

        public Airplane()
        {
            this.Position = this.position;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set by the depot's OK; the level then pays for the order and sends the plane.
        /// </summary>
        internal bool Active { get; set; }

        /// <summary>
        /// The money the orders are paid from.
        /// </summary>
        internal GameUI.Money DepartureCounter
        {
            get { return this.GetMoney(); }
        }

        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan DeliveryTime
        {
            get
            {
                return this.deliveryTime;
            }

            set
            {
                this.deliveryTime = value;
            }
        }

        [NotNull]
        public ObservableCollection<ProductType> Products
        {
            get
            {
                return this.products;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Given in milliseconds to match what UpdateMovement writes to CurrentProgress; a
        /// 30-second delivery time gives 30000.
        /// </summary>
        internal override float GetProductionDuration()
        {
            return (float)this.GetDeliveryProperties().DeliveryTime.TotalMilliseconds;
        }

        internal override Vector2 GetPlacement()
        {
            return this.position;
        }

        internal override void ApplyPlacement(Vector2 placement)
        {
        }

        /// <summary>
        /// The cast expects the current level properties to be DeliveryServiceProperties; any other
        /// type throws InvalidCastException.
        /// </summary>
        private DeliveryServiceProperties GetDeliveryProperties()
        {
            return (DeliveryServiceProperties)this.GetLevelProperties();
        }

        private Level.Meadow GetMeadow()
        {
            return this.owner;
        }

        private void SetMeadow(Level.Meadow meadow)
        {
            this.owner = meadow;
        }

        #endregion

        /// <summary>
        /// Returns the plane to level 0, idle, with no progress and no ordered products.
        /// </summary>
        internal void ResetDelivery()
        {
            this.CurrentProgress = 0.0f;
            this.Products.Clear();
            this.State = BuildingState.Idle;
            this.CurrentLevel = 0;
        }

        internal void DeliverProducts([NotNull] GameUI.Money moneyParameter, int levelParameter, [NotNull] Level.Meadow meadowParameter)
        {
            this.Initialize(moneyParameter, levelParameter);
            this.SetMeadow(meadowParameter);
        }

        internal override bool CheckUpgradeable()
        {
            // Refuses while a delivery is running or has progress, so an order cannot restart
            // midway.
            if (this.CurrentProgress > 0.0f || this.State != BuildingState.Idle)
            {
                return false;
            }

            this.deliveryTime = TimeSpan.Zero;
            this.State = BuildingState.Working;
            return true;
        }

        internal override void UpdateMovement(GameTime gameTime)
        {
            base.UpdateMovement(gameTime);

            if (this.State != BuildingState.Working)
            {
                return;
            }

            // With a 20-second delivery time and 16 ms frames, progress climbs 16, 32, 48 and so
            // on until the total reaches 20000 ms.
            this.deliveryTime = this.deliveryTime.Add(gameTime.ElapsedGameTime);
            float progress = (float)this.deliveryTime.TotalMilliseconds;
            this.CurrentProgress = progress;

            // Compares the accumulated TimeSpan rather than the float, so landing happens on the
            // first frame at or past the delivery time.
            if (this.deliveryTime < this.GetDeliveryProperties().DeliveryTime)
            {
                return;
            }

            this.CurrentProgress = 0.0f;
            // ToList creates all products now; a lazy Select would yield nothing once Products is
            // cleared below.
            List<Dalvetra.FarmFrenzy2.Gameplay.Products.Product> productsToDelivery =
                this.Products.Select(productType => this.CreateProduct(productType)).ToList();
            this.GetMeadow().LandProducts(productsToDelivery);

            this.Products.Clear();
            this.State = BuildingState.Idle;
        }

        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);

            // The products collection is disposed only on an explicit dispose, not from a
            // finalizer.
            if (!disposing)
            {
                return;
            }

            this.products.Dispose();
        }

        protected override void UpdateProperties()
        {
            this.SetLevelProperties(BuildingProperties.AirplaneProperties[this.CurrentLevel]);
            // Null at the last entry; with three entries, level 2 has no next level.
            this.NextLevelProperties = this.CurrentLevel < BuildingProperties.AirplaneProperties.Count - 1 ? BuildingProperties.AirplaneProperties[this.CurrentLevel + 1] : null;
            // Moves Position up one unit and back, so it is assigned twice and ends where it
            // started.
            Vector2 position = this.Position;
            this.Position = new Vector2(this.Position.X, position.Y - 1);
            this.Position = position;
        }

        private Product CreateProduct(ProductType productType)
        {
            return this.GetVisual().CreateProduct(productType);
        }
    }
}
