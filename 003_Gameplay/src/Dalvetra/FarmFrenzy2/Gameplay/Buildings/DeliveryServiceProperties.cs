/*
 * Delivery-service level settings: how much it carries, how long a trip takes and where boxes are
 * drawn, added to the shared non-producing base values.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    using System;
    using System.Collections.Generic;

    using CSLib.Net.Annotations;

    using Microsoft.Xna.Framework;

    public class DeliveryServiceProperties : BuildingPropertiesBase
    {
        private readonly IList<Vector2> boxPositions;
        private readonly int capacity;
        private readonly TimeSpan deliveryTime;

        /// <summary>
        /// Uses the non-producing base constructor, so IsProducingBuilding is false and
        /// WorkingStateDuration is 0; deliveryTime is whole seconds, so 45 becomes 00:00:45.
        /// </summary>
        public DeliveryServiceProperties(int level, [NotNull] string spriteFileName, string workingSoundFileName,
                                         int buildPrice, int capacity, int deliveryTime, int upgradePrice,
                                         IList<Vector2> boxPositions)
            : base(level, spriteFileName, workingSoundFileName, buildPrice, upgradePrice)
        {
            this.capacity = capacity;
            this.deliveryTime = TimeSpan.FromSeconds(deliveryTime);
            // The list is kept as given, not copied.
            this.boxPositions = boxPositions;
        }

        public IList<Vector2> BoxPositions
        {
            get { return this.boxPositions; }
        }

        public int Capacity
        {
            get { return this.capacity; }
        }

        public TimeSpan DeliveryTime
        {
            get { return this.deliveryTime; }
        }
    }
}
