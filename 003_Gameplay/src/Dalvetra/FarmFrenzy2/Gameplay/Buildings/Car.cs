/*
 * A delivery vehicle at one fixed screen spot. Once a trip starts, it adds up elapsed time each
 * frame and pays TargetMoneyAmount into the money store when the level's delivery time is reached.
 * CheckUpgradeable starts a trip and UpdateMovement advances it. Its level settings come from the
 * CarProperties list, indexed by CurrentLevel.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
	using System;

	using Microsoft.Xna.Framework;

	using CYVEREX.Framework.Serialization;

	[Serializer("CarSerializer")]
	public sealed class Car : Building
	{
		/// <summary>
		/// Used both as the initial Position and as the placement; ApplyPlacement ignores any new
		/// value, so placement changes leave the car here.
		/// </summary>
		private readonly Vector2 carPosition = new Vector2(233, 475);
		private TimeSpan deliveryTime;
		private int targetMoneyAmount;

		public Car()
		{
			this.Position = this.carPosition;
		}

		[Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
		public TimeSpan DeliveryTime
		{
			get { return this.deliveryTime; }
			set { this.deliveryTime = value; }
		}

		public int TargetMoneyAmount
		{
			get { return this.targetMoneyAmount; }
			set { this.targetMoneyAmount = value; }
		}

		internal DeliveryServiceProperties GetDeliveryServiceProperties()
		{
            return (DeliveryServiceProperties)this.GetLevelProperties();
        }

		internal override float GetProductionDuration()
		{
			// Returned in milliseconds, the same unit UpdateMovement writes into CurrentProgress;
			// a 30 second delivery gives 30000.
			return (float)this.GetDeliveryServiceProperties().DeliveryTime.TotalMilliseconds;
		}

		internal override Vector2 GetPlacement()
		{
		    return this.carPosition;
		}

	    internal override void ApplyPlacement(Vector2 value)
		{
		}

		internal void ResetBuilding()
		{
		    this.State = BuildingState.Idle;
		    this.CurrentLevel = 0;
		    this.TargetMoneyAmount = 0;
		    this.CurrentProgress = 0;
		}

		internal override bool CheckUpgradeable()
		{
		    // A trip may only start from Idle with no progress; starting one clears the timer and
		    // switches to Working.
		    if (this.CurrentProgress > 0 || this.State != BuildingState.Idle)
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

		    this.deliveryTime = this.deliveryTime.Add(gameTime.ElapsedGameTime);

		    var currentProgress = (float)this.deliveryTime.TotalMilliseconds;

		    this.CurrentProgress = currentProgress;

		    // Keeps running until the elapsed time reaches the level's delivery time, then pays
		    // out, clears the amount and returns to Idle.
		    if (this.deliveryTime < this.GetDeliveryServiceProperties().DeliveryTime)
		    {
		        return;
		    }

		    this.CurrentProgress = 0;
		    this.GetMoney().AddAmount(this.TargetMoneyAmount);
		    this.TargetMoneyAmount = 0;
		    this.State = BuildingState.Idle;
		}

		protected override void UpdateProperties()
		{
		    this.SetLevelProperties(BuildingProperties.CarProperties[this.CurrentLevel]);

		    // Null at the last level: with three entries, level 2 has no next level.
		    this.NextLevelProperties = this.CurrentLevel < BuildingProperties.CarProperties.Count - 1
		                                   ? BuildingProperties.CarProperties[this.CurrentLevel + 1]
		                                   : null;
		}
	}
}
