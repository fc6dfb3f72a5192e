/*
 * Keeps a pool of Grass instances built from one shared GrassTemplate. ReturnToPool is handed to
 * the base constructor as the callback that passes a grass instance back to that template.
 */
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

// ReSharper disable CheckNamespace
// ==================================================
internal sealed class GrassInstanceFactory : ModelInstanceFactory<TemplatedGameObject, Grass, GrassTemplate>
{
  public GrassInstanceFactory([NotNull] IInstanceResolver instanceResolver)
    : base(new GrassTemplate(), instanceResolver, null, ReturnToPool)
  {
  }

  /// <summary>
  /// This is static because a base constructor call cannot reference instance members yet.
  /// </summary>
  private static void ReturnToPool(GrassTemplate template, Grass instance)
  {
    template.SetGrass(instance);
  }
}
