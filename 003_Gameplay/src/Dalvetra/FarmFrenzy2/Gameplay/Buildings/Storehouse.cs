/*
 * Tracks the products held in the storehouse, how much of its current level's capacity they fill,
 * and the 24 icons that show that fill. Products come in through TryStore, which asks HasRoomFor
 * first, and leave in matching batches through TakeProducts. Both keep products of the same type
 * next to each other in the type list. Every change sets a dirty flag, and the next UpdateMovement
 * rebuilds the icon layout from the type list once. AssignSprites must run before the first icon
 * refresh, and the level properties must be set before any capacity check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml.Serialization;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Extensions;
using CYVEREX.Framework.Input;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
	/// <summary>
	/// Raises Fail whenever an item does not fit. WasFull is only ever set to true inside this
	/// class, once the stored amount reaches capacity.
	/// </summary>
	[SerializerAttribute("StorehouseSerializer")]
	public sealed class Storehouse : Building, IFailureNotifier
	{
		public event EventHandler	Fail;
		
		[SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "As designed.")]
		[NotNull] public ObservableCollection<ProductType>	Products		{ get { return mProducts; } }
		
				 public bool							WasFull			{ get { return mWasFull; } set { mWasFull = value; } }

		/// <summary>
		/// Lays out the first 24 sprites in a grid. i % 4 + 1 (1 to 4) lowers Y by 12 per step, and
		/// i / 4 (0 to 5) moves X right by 12 per step. Sprite 5, for example, gets X + 12 and Y −
		/// 24. The list needs at least 24 entries.
		/// </summary>
		internal void AssignSprites(IList<ImageSprite> uiSprites)
		{
			mUISprites = uiSprites;
			
			for (int i = 0; i < 24; ++i)
			{
				ImageSprite uiSprite = mUISprites[i];

				int colNum = i % 4 + 1;
				int rowNum = i / 4;

				var position = mUISpritesLeftBottom;
				position.X += rowNum * 12;
				position.Y -= colNum * 12;
				
				uiSprite.Position = position;
			}
		}
		
		internal					SoundEffect						GetDropSound				()						{ return mSndShipUpProduct; }
		internal					void							SetDropSound				(SoundEffect sound)		{ mSndShipUpProduct = sound; }
		
		internal					SoundEmitter					GetDropEmitter				()						{ return mSndEmitter; }
		internal					void							SetDropEmitter				(SoundEmitter emitter)	{ mSndEmitter = emitter; }
		
		internal override float	GetProductionDuration			()						{ return 0; }
		internal override Vector2	GetPlacement				()						{ return mRectCenter; }
		internal override void		ApplyPlacement			(Vector2 position)		{ }

		private StorehouseProperties GetDefinition	()								{ return mDefinition; }
		private void SetDefinition	(StorehouseProperties definition)		{ mDefinition = definition; SetLevelProperties (definition); }

		/// <summary>
		/// Returns false and changes nothing when the product's storehouse size does not fit;
		/// HasRoomFor raises Fail in that case. Otherwise it plays the drop sound, records the
		/// product and files its type.
		/// </summary>
		internal bool TryStore ([NotNull] Product placedProduct)
		{
			float productSize = placedProduct.GetProperties().StorehouseSize;
			if (! HasRoomFor(productSize))
				return false; // full
			GetDropEmitter().Play(GetDropSound());
			GetProducts().Add(placedProduct);

			ProductType productType = placedProduct.ProductType;
			// Inserting at the first existing position of the type keeps equal types together, and
			// TakeProducts and UpdateStorageSprites count them as runs. A type not stored yet goes
			// to the end.
			int lastGrainIndex = mProducts.IndexOf(productType);
			if (lastGrainIndex == -1)
				mProducts.Add(productType);
			else
				mProducts.Insert(lastGrainIndex, productType);

			RecountStoredAmount(productType);
			StorageWasUpdated = true;
			return true;
		}

		internal void Reset ()
		{
			CurrentLevel = 0;
			
			mProducts.Clear();

			mStorageAmount = 0;
			
			StorageWasUpdated = true;
		}

		/// <summary>
		/// The comparison is strict, so filling to exactly the capacity is allowed. With capacity
		/// 10 and 8 stored, an amount of 2 fits, while 3 gives 11 and fails. Every failed check
		/// raises Fail.
		/// </summary>
		internal bool HasRoomFor(float amount)
		{
			if (mStorageAmount + amount > mDefinition.Capacity)
			{
				var e = Fail;
				if (e != null)
					e(this, EventArgs.Empty);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Removes the same count of each requested type and returns new products placed at the
		/// building's centre. Returns null if any requested type is absent, and that check happens
		/// before anything changes. products is enumerated twice, so it must yield the same
		/// sequence both times.
		/// </summary>
		[CanBeNull]
		internal IList<Product> TakeProducts([NotNull] IEnumerable<ProductType> products, int maxAmount)
		{
			ProductType lastProductType = default(ProductType);
			foreach (var pt in products)
			{
				// The count is capped by the shortest run among the requested types. Asking for
				// two types with maxAmount 5, while 3 of one and 2 of the other are stored, takes
				// 2 of each.
				lastProductType = pt;
				int index = mProducts.IndexOf(lastProductType);
				if (index == -1)
					return null;
				int amount = 1;
				for (int j = index + 1; j < mProducts.Count; ++j)
				{
					if (mProducts[j] != lastProductType)
						break;
					amount += 1;
				}
				if (amount < maxAmount)
					maxAmount = amount;
			}
			
			StorageWasUpdated = true;

			var newlyCreated = new List<Product>();
			foreach (var pt in products)
			{
				// The stored amount drops by each type's size times the count taken.
				float amount = ProductDescriptions.GetProductProperties(pt).StorehouseSize;
				mStorageAmount -= amount * maxAmount;

				for (int i = 0; i < maxAmount; ++i)
				{
					mProducts.Remove(pt);

					var product = GetVisual().CreateProduct(pt);
					product.Position = GetBounds().Center.ToVector();
					
					newlyCreated.Add(product);
				}
			}
			return newlyCreated;
		}

		/// <summary>
		/// Rebuilds the stored amount from the saved type list before base initialization.
		/// RecountStoredAmount adds to the current total, so the total is expected to start at
		/// zero.
		/// </summary>
		internal override void Initialize (Money currentMoney, int price)
		{
			foreach (var pt in Products)
				RecountStoredAmount (pt);
			
			base.Initialize (currentMoney, price);
		}

		internal override bool CheckUpgradeable	()						{ return true; }

		/// <summary>
		/// Icons are rebuilt at most once per update, and only after some change has set the flag.
		/// </summary>
		internal override void UpdateMovement			(GameTime gameTime)
		{
			base.UpdateMovement(gameTime);

			if (! StorageWasUpdated)
				return;
			
			UpdateStorageSprites ();
			
			StorageWasUpdated = false;
		}

		/// <summary>
		/// Sounds, subscribers and the product list are released only on explicit disposal.
		/// </summary>
		protected override void OnDisposed(bool disposing)
		{
			base.OnDisposed(disposing);
			
			if (! disposing)
				return;

			SetDropSound(null);
			SetDropEmitter(null);

			Fail = null;
			
			mProducts.Dispose();
		}
		
		/// <summary>
		/// Next-level properties are null at the top level. mSpritesCapacity is the storage one
		/// icon stands for: capacity 48 gives 2 per icon.
		/// </summary>
		protected override void UpdateProperties()
		{
			SetDefinition (BuildingProperties.StorehouseProperties [CurrentLevel]);
			NextLevelProperties = CurrentLevel < BuildingProperties.StorehouseProperties.Count - 1 ? BuildingProperties.StorehouseProperties [CurrentLevel + 1] : null;
			
			mSpritesCapacity = GetDefinition().Capacity / 24f;
			StorageWasUpdated = true;
		}

		/// <summary>
		/// Adds the type's storehouse size to the total. The full check is skipped until level
		/// properties exist.
		/// </summary>
		private void RecountStoredAmount([NotNull] ProductType productType)
		{
			mStorageAmount += ProductDescriptions.GetProductProperties(productType).StorehouseSize;

			if (mDefinition == null)
				return;
			if (mStorageAmount >= mDefinition.Capacity)
				WasFull = true;
		}

		/// <summary>
		/// Each run of equal types gets ceil(size × count / per-icon capacity) icons, so any
		/// non-empty run shows at least one. For example, three products of size 1 at 2 per icon
		/// give 2 icons.
		/// </summary>
		private void UpdateStorageSprites()
		{
			mStoresWithType.Clear ();
			mStoredSpritesCount.Clear ();

			if (mProducts.Count > 0)
			{
				var currentType = mProducts [0];
				int amount = 0;
				int totalAmount = 0;
				ProductType maxProductType = currentType;
				int maxCount = 0;
				for (int i = 0; i < mProducts.Count; ++i)
				{
					amount++;
					var type = currentType;
					if (i < mProducts.Count - 1)
					{
						type = mProducts [i + 1];
						if (type == currentType)
							continue;
					}

					mStoresWithType.Add(currentType);
					
					float products = ProductDescriptions.GetProductProperties(currentType).StorehouseSize * amount;
					var count = (int)Math.Ceiling(products / mSpritesCapacity);
					
					mStoredSpritesCount.Add(count);
					totalAmount += count;
					if (count > maxCount)
					{
						maxCount = count;
						maxProductType = currentType;
					}

					currentType = type;
					amount = 0;
				}
				
				// For more than 24 icons, the excess comes off the largest group if that group
				// keeps at least one icon. Otherwise, groups with more than one icon each lose
				// one, pass after pass, until the excess is gone.
				if (totalAmount > 24)
				{
					int index = mStoresWithType.IndexOf(maxProductType);
					int difference = totalAmount - 24;
					int count = mStoredSpritesCount[index];
					if (count > difference)
						mStoredSpritesCount[index] = count - difference;
					else 
					{
						do
						{
							for (int i = 0; i < mStoredSpritesCount.Count; ++i)
							{
								count = mStoredSpritesCount[i];
								if (count != 1)
								{
									mStoredSpritesCount[i] = count - 1;
									--difference;
									
									if (difference == 0)
										break;
								}
							}
						} while (difference > 0);
					}
				}
			}
			
			// Fills icons in run order, setting each to the state named Fill plus the type, then
			// hides the remaining icons.
			int spriteIndex = 0;
			for (int di = 0; di < mStoresWithType.Count; ++di)
			{
				int collected = mStoredSpritesCount[di];
				for (int ci = 0; ci < collected; ++ci)
				{
					var uiSprite = mUISprites[spriteIndex];
					uiSprite.IsVisible = true;
					uiSprite.CurrentStateName = string.Format(CultureInfo.InvariantCulture, "Fill{0}", mStoresWithType[di]);
					spriteIndex++;
				}
			}
			for (int si = spriteIndex; si < 24; ++si)
			{
				var uiSprite = mUISprites[si];
				uiSprite.IsVisible = false;
			}
		}

		/// <summary>
		/// mRectCenter is the fixed position that GetPlacement also returns. The constructor sets
		/// the icon grid's corner 36 left of it and 24 lower in Y.
		/// </summary>
		private readonly Vector2 mRectCenter = new Vector2(365, 480);
		private readonly Vector2 mUISpritesLeftBottom;
		
		private readonly ObservableCollection<ProductType>	mProducts			= new ObservableCollection<ProductType>();
		private readonly List<ProductType> mStoresWithType = new List<ProductType> ();
		private readonly List<int> mStoredSpritesCount = new List<int> ();
		private StorehouseProperties mDefinition;
		private float mSpritesCapacity;
		private float	mStorageAmount;
		private IList<ImageSprite> mUISprites;
		private bool StorageWasUpdated;
		private bool mWasFull;
		private SoundEffect mSndShipUpProduct;
		private SoundEmitter mSndEmitter;
		
		public Storehouse()
		{
			mUISpritesLeftBottom = new Vector2(mRectCenter.X - 36, mRectCenter.Y - 24);

			Position = mRectCenter;
		}
	}
	
	/// <summary>
	/// Per-level storehouse data. Capacity is compared against the summed storehouse sizes of
	/// stored products.
	/// </summary>
	public class StorehouseProperties : BuildingPropertiesBase
	{
		public StorehouseProperties (
			int level, 
			[NotNull] string spriteFileName, 
			int capacity,
			int buildPrice,
			int upgradePrice
		) : base (level, spriteFileName, null, buildPrice, upgradePrice)
		{
			mCapacity = capacity;
		}

		public int Capacity { get { return mCapacity; } }
		
		private readonly int mCapacity;
	}
}
