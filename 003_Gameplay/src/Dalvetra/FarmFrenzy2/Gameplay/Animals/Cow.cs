/*
 * A producing animal whose product is milk, created through its inherited product factory on each
 * GetProduct call.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  using System.Diagnostics.CodeAnalysis;
  using Dalvetra.FarmFrenzy2.Gameplay.Products;
  using CYVEREX.Framework.Serialization;

  [Serializer("CowSerializer")]
  public sealed class Cow : ProducingAnimal
  {
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
    protected override Product GetProduct()
    {
      return GetProductFactory().CreateProduct(ProductType.Milk);
    }
  }
}
