namespace Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot
{
    using System;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;

    /// <summary>
    /// Represent product event args.
    /// </summary>
    public class ProductEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets <see cref="ProductType"/>.
        /// </summary>
        private readonly ProductType productType;

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        private readonly int value;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductEventArgs"/> class.
        /// </summary>
        /// <param name="productType">Product type.</param>
        /// <param name="value">Value.</param>
        public ProductEventArgs(ProductType productType, int value)
        {
            // The product type and value are fixed at construction and exposed read only, so every
            // handler sees the same values.
            this.productType = productType;
            // The value is the number of units asked for; the ProductItemTemplate buttons pass 1,
            // 5 or 10.
            this.value = value;
        }

        /// <summary>
        /// Gets ProductType.
        /// </summary>
        public ProductType ProductType
        {
            get { return this.productType; }
        }

        /// <summary>
        /// Gets Value.
        /// </summary>
        public int Value
        {
            get { return this.value; }
        }
    }
}
