/*
 * Models the well as a water gauge held in CurrentProgress, from 0 up to WaterAmount (100). On an
 * idle manual well, each TryDrawWater lowers the gauge by the level's WaterFlawRate, and Fail is
 * raised once it is empty. CheckUpgradeable also serves as the refill action: it pays the refill
 * cost and switches to Working. UpdateMovement then raises the gauge over WorkingStateDuration
 * seconds and returns the well to Idle and full. An automatic well always lets water be drawn.
 * While Working, it pays the refill cost once per working period to grow grass on the meadow given
 * to Activate.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
	[SerializerAttribute("WellSerializer")]
	public sealed class Well : Building, IFailureNotifier
	{
							public event	EventHandler																	Fail;

							/// <summary>
							/// Time spent in the current working phase. It is reset to zero when a
							/// phase starts or an automatic cycle completes.
							/// </summary>
							[SerializerAttribute("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
									public	TimeSpan		RefillTime			{ get { return mRefillTime; } set { mRefillTime = value; } }

							internal override float	GetProductionDuration			()						{ return WellProperties.WaterAmount; }
							internal override Vector2	GetPlacement					()						{ return mLocation;	}
							internal override void	ApplyPlacement					(Vector2 position)		{ }

							private Meadow	GetMeadow					()						{ return mMeadow;	}
							private void	SetMeadow					(Meadow value)			{ mMeadow = value; }

							private WellProperties GetDefinition		()						{ return mDefinition; }
							private void SetDefinition					(WellProperties definition)	{ mDefinition = definition; SetLevelProperties (definition); }

		/// <summary>
		/// Puts the well back to idle, level 0 and a full gauge.
		/// </summary>
		internal 			void	Reset(){
										State = BuildingState.Idle;
										CurrentLevel = 0;
										CurrentProgress = WellProperties.WaterAmount;
							}

		/// <summary>
		/// An automatic well returns true without touching the gauge. A manual well refuses while
		/// it is not Idle, and refuses with Fail when the gauge is at or below 0.
		/// </summary>
		internal			bool TryDrawWater							()
									{
										if (GetDefinition().IsAutomatic)
											return true; // draw from inside of well
										if (State != BuildingState.Idle)
											return false;
										if (CurrentProgress <= 0)
										{
											var e = Fail;
											if (e != null)
												e(this, EventArgs.Empty);
											return false; // well is empty
										}
										CurrentProgress -= mDefinition.WaterFlawRate;
										return true; // we just drew water from well
									}

		/// <summary>
		/// GrowGrass depends on the meadow stored here.
		/// </summary>
		internal			void	Activate					([NotNull] Meadow meadow, [NotNull] Money currentMoney, int price)
		{
			SetMeadow (meadow);
			Initialize (currentMoney, price);
		}

												/// <summary>
												/// For a manual well, only an empty, idle well whose
												/// refill cost can be paid starts refilling, with the
												/// gauge reset to 0. For an automatic well, a call
												/// while Working stops it and restores a full gauge;
												/// otherwise it starts Working without paying.
												/// Returns false only when the manual conditions
												/// fail.
												/// </summary>
												internal override bool		CheckUpgradeable			()
		{
			if (! GetDefinition().IsAutomatic)
			{
				if (CurrentProgress > 0 || State != BuildingState.Idle)
					return false;
				if (! GetMoney().TrySpend(GetDefinition().RefillCost))
					return false;
			}
			else if (State == BuildingState.Working)
			{
				CurrentProgress = WellProperties.WaterAmount;
				
				State = BuildingState.Idle;
				return true;
			}
			
			mRefillTime = TimeSpan.Zero;

			State = BuildingState.Working;
			
			CurrentProgress = 0f;
			
			return true;
		}

												/// <summary>
												/// While Working, adds the elapsed time and raises
												/// the gauge by mRefillQuotient per millisecond until
												/// WorkingStateDuration seconds have passed.
												/// </summary>
												internal override void		UpdateMovement				([NotNull] GameTime	gameTime)
		{
			base.UpdateMovement(gameTime);

			if (State != BuildingState.Working)
				return;

			mRefillTime = mRefillTime.Add (gameTime.ElapsedGameTime);
			double refillProgress = mRefillQuotient * gameTime.ElapsedGameTime.TotalMilliseconds;
			CurrentProgress += (float)refillProgress;
			if (mRefillTime.TotalSeconds < GetDefinition().WorkingStateDuration)
				return;

			// When an automatic cycle ends and the refill cost can be paid, the gauge and timer
			// restart, grass grows and the well stays Working. If payment fails, it falls through
			// to Idle with a full gauge, as a manual well does.
			if (GetDefinition().IsAutomatic)
			{
				CurrentProgress = 0f;
				mRefillTime = TimeSpan.Zero;

				if (GetMoney().TrySpend(GetDefinition().RefillCost))
				{
					GrowGrass();
					return;
				}
			}

			CurrentProgress = WellProperties.WaterAmount;
			State = BuildingState.Idle;
		}

		protected override void OnDisposed(bool disposing)
		{
			base.OnDisposed(disposing);
			
			if (! disposing)
				return;

			Fail = null;
		}
		
		protected override void UpdateProperties()
		{
			SetDefinition (BuildingProperties.WellProperties [CurrentLevel]);
			NextLevelProperties = CurrentLevel < BuildingProperties.WellProperties.Count - 1 ? BuildingProperties.WellProperties [CurrentLevel + 1] : null;

			// Gauge units per millisecond of refilling. A 5-second duration gives 100 / 5000 =
			// 0.02, so a 16 ms frame adds 0.32.
			mRefillQuotient = WellProperties.WaterAmount / TimeSpan.FromSeconds((double)mDefinition.WorkingStateDuration).TotalMilliseconds;
			
			if (CurrentLevel == BuildingProperties.WellProperties.Count - 1)
				CurrentProgress = WellProperties.WaterAmount;
		}

		/// <summary>
		/// With 30 or more patches, the first patch with the lowest CurrentAmount grows. Otherwise,
		/// random points in the pasture bounds are drawn until one lies inside the meadow area, and
		/// new grass spawns there. Random.Next excludes its upper bound, so Right and Bottom are
		/// never picked.
		/// </summary>
		private		void				GrowGrass					()
		{
			if (GetMeadow().Grass.Count >= 30)
			{
				float minAmount = GetMeadow().Grass.Min(g => g.CurrentAmount);
				Grass grass = GetMeadow().Grass.Where(g => g.CurrentAmount <= minAmount).First();
				grass.Grow();
			}
			else
			{
				var rect = GetMeadow().GetPastureBounds();

				Point pt;
				do
				{
					pt.X = mRandom.Next(rect.X, rect.Right);
					pt.Y = mRandom.Next(rect.Y, rect.Bottom);
				} while (! GetMeadow().IsInsideArea(pt));
				
				GetMeadow().SpawnGrass(pt);
			}
		}

		private readonly	Vector2		mLocation		= new Vector2(380, 135);
		private readonly	System.Random mRandom			= RandomHelper.GetRandom();

		private					WellProperties	mDefinition;
		private					double 			mRefillQuotient;
		private					TimeSpan		mRefillTime;
		private					Meadow			mMeadow;

		public Well()
		{
			CurrentProgress = WellProperties.WaterAmount;
			Position = mLocation;
			FallsDownOnUpgrade = true;
		}
	}
	
	/// <summary>
	/// Per-level well data. refillTime goes to the base constructor, while the fields here hold the
	/// refill cost, the gauge drop per draw and whether the well runs automatically.
	/// </summary>
	public sealed class WellProperties : BuildingPropertiesBase
	{
		public WellProperties (
			int level,
			[NotNull] string spriteFileName,
			int refillTime,
			int waterFlawRate,
			int refillCost,
			int buildPrice,
			int upgradePrice,
		    bool isAutomatic
		) : base (level, spriteFileName, refillTime, StringTable.GetString(-144773114), null, StringTable.GetString(-144773018), buildPrice, upgradePrice)
		{
			mRefillCost = refillCost;
			mIsAutomatic = isAutomatic;
			mWaterFlawRate = waterFlawRate;
		}

		public				bool	IsAutomatic			{ get { return mIsAutomatic; } }
		public				int		RefillCost			{ get { return mRefillCost; } }
							
		public				int		WaterFlawRate		{ get { return mWaterFlawRate; } }
	
		/// <summary>
		/// The gauge's full value, the same at every level.
		/// </summary>
		public static 		int		WaterAmount			{ get { return 100; } }
		
		private readonly	int		mRefillCost;
		private readonly	bool	mIsAutomatic;
		
		private readonly	int		mWaterFlawRate;
	}
}
