#region

using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CYVEREX.Framework.Hierarchy;

#endregion

/// <summary>Creates the game objects of the level's products.</summary>
internal sealed class ProductInstanceFactory : ModelInstanceFactory<TemplatedGameObject, Product, ProductTemplate>
{
}
