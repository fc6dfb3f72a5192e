/*
 * Game-object factory for animal entities of type T. It passes the parent to the base factory and
 * asks the production manager to build each animal's templated object.
 */
using CSLib.Net.Annotations;
using CYVEREX.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Hierarchy;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;

internal sealed class AnimalGameObjectFactory<T> : GameObjectFactory<T> where T : AnimalBase
{
	private ProductionManager _productionManager;

	public AnimalGameObjectFactory([NotNull] GameObject parent, [NotNull] ProductionManager productionManager)
		: base(parent)
	{
		this._productionManager = productionManager;
	}

	protected override TemplatedGameObject CreateGameObject(T entity)
	{
		// The production manager does the building, so each animal object is built the same way
		// the manager builds it elsewhere.
		return this._productionManager.CreateAnimalObject(entity);
	}
}
