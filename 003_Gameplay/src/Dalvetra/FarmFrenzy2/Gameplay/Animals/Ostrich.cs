/*
 * Makes an animal that yields plumes: its single override asks the shared product factory for a
 * Plume each time the base logic requests a product.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals {
    using System.Diagnostics.CodeAnalysis;
    using CYVEREX.Framework.Serialization;
    using Products;

    [Serializer("OstrichSerializer")]
    public sealed class Ostrich : ProducingAnimal {
        #region Methods

        /// <summary>
        /// The new product goes back to the caller and is not disposed here.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        protected override Product GetProduct() {
            return GetProductFactory().CreateProduct(ProductType.Plume);
        }
        #endregion
    }
}
