namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
	using CSLib.Net.Annotations;
	using Dalvetra.FarmFrenzy2.Gameplay.Products;

	public sealed partial class Meadow
	{
		private sealed partial class ProductFilter
		{
			/// <summary>
			/// A product is near when the origin falls inside its touch area.
			/// </summary>
			public bool IsNear([NotNull] Product product)
			{
				return product.GetBounds().Contains(this.Origin);
			}
		}
	}
}
