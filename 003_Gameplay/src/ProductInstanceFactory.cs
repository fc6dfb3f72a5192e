#region

using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

#endregion

/// <summary>Creates the game objects of the level's products.</summary>
internal sealed class ProductInstanceFactory : ModelInstanceFactory<TemplatedGameObject, Product, ProductTemplate>
{
    /// <summary>
    /// Every product of this factory is of the one type; it is set up for that type as it enters
    /// the pool.
    /// </summary>
    public ProductInstanceFactory([NotNull] IInstanceResolver instanceResolver, ProductType productType)
        : base(
            new ProductTemplate(),
            instanceResolver,
            product =>
            {
                product.ProductType = productType;
                product.Initialize();
            },
            (template, product) => template.Model = product)
    {
    }
}
