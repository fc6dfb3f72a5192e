namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    using System;
    using System.Collections.Generic;

    using CSLib.Net.Annotations;

    using Dalvetra.FarmFrenzy2.Gameplay.Products;

    /// <summary>
    /// Carries the products an animal or a building has just made.
    /// </summary>
    public sealed class ProductProducedEventArgs : EventArgs
    {
        private readonly ICollection<Product> products;

        public ProductProducedEventArgs([NotNull] ICollection<Product> products)
        {
            this.products = products;
        }

        [NotNull]
        public ICollection<Product> Products
        {
            get { return this.products; }
        }
    }
}
