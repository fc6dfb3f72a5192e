/*
 * A producing animal whose product is an egg, created through its inherited product factory on
 * each GetProduct call.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  using System.Diagnostics.CodeAnalysis;
  using CYVEREX.Framework.Serialization;
  using Dalvetra.FarmFrenzy2.Gameplay.Products;

  [Serializer("ChickenSerializer")]
  public sealed class Chicken : ProducingAnimal
  {
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
    protected override Product GetProduct()
    {
      return GetProductFactory().CreateProduct(ProductType.Egg);
    }
  }
}
