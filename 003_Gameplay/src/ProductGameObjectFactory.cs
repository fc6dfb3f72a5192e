/*
 * Game-object factory for products. It passes the parent to the base factory and asks the
 * production manager to build each product's templated object.
 */
using CSLib.Net.Annotations;
using CYVEREX.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Hierarchy;
using Dalvetra.FarmFrenzy2.Gameplay.Products;

internal sealed class ProductGameObjectFactory : GameObjectFactory<Product>
{
	private ProductionManager _productionManager;

	public ProductGameObjectFactory([NotNull] GameObject parent, [NotNull] ProductionManager productionManager)
		: base(parent)
	{
		this._productionManager = productionManager;
	}

	protected override TemplatedGameObject CreateGameObject(Product entity)
	{
		// Building is left to the production manager, the same object the animal factory uses.
		return this._productionManager.CreateProductObject(entity);
	}
}
