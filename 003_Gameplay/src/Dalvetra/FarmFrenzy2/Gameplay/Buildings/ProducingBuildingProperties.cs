/*
 * Producing-building level settings: which product types it consumes, the most it takes per cycle
 * and what it makes, on top of the shared producing base values.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	using Dalvetra.FarmFrenzy2.Gameplay.Products;

	using CSLib.Net.Annotations;

	public class ProducingBuildingProperties : BuildingPropertiesBase
	{
		private readonly ReadOnlyCollection<ProductType> processedProductTypes;
		private readonly int producedProductsCount;
		private readonly ProductType productType;

		/// <summary>
		/// Every instance gets the same working, finished and progress-bar asset names from the
		/// string table; only the sprite, timing, counts, products and prices vary.
		/// </summary>
		public ProducingBuildingProperties(int level, [NotNull] string spriteFileName, float workingStateDuration,
			int producedProductsCount, [NotNull] IList<ProductType> processedProductTypes, ProductType productType,
			int buildPrice, int upgradePrice)
			: base(level, spriteFileName, workingStateDuration, StringTable.GetString(-144776886),
				StringTable.GetString(-144776523), StringTable.GetString(-144775487), buildPrice, upgradePrice)
		{
			this.producedProductsCount = producedProductsCount;
			// Wraps the caller's list rather than copying it, so later changes to that list show
			// through; a null list throws.
			this.processedProductTypes = new ReadOnlyCollection<ProductType>(processedProductTypes);
			this.productType = productType;
		}

		[NotNull]
		public ReadOnlyCollection<ProductType> ProcessedProductTypes
		{
			get { return this.processedProductTypes; }
		}

		public int ProducedProductsCount
		{
			get { return this.producedProductsCount; }
		}

		public ProductType ProductType
		{
			get { return this.productType; }
		}
	}
}
