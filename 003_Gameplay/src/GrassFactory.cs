using Dalvetra.FarmFrenzy2.Gameplay.Level;

using CSLib.Net.Annotations;

using CYVEREX.Framework.Hierarchy;

/// <summary>
/// A game object factory that creates <see cref="Grass"/>.
/// </summary>
internal sealed class GrassFactory : CYVEREX.Framework.GameObjectFactory<Grass>
{
    private ProductionManager productionManager;
    /// <summary>
    /// Initializes new instance of the <see cref="GrassFactory"/> class.
    /// </summary>
    public GrassFactory([NotNull] GameObject ancestor, [NotNull] ProductionManager productionManager)
        : base(ancestor)
    {
        // Grass objects are built through this manager rather than directly, so each template goes
        // through the same creation path.
        this.productionManager = productionManager;
    }

    /// <inheritdoc/>
    protected override TemplatedGameObject CreateGameObject(Grass template)
    {
        // Each grass template from a level becomes one object made by the production manager.
        return productionManager.CreateGrassObject(template);
    }
}
