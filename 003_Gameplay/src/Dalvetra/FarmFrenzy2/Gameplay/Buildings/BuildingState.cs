namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
  /// <summary>
  /// Current producing building state.
  /// </summary>
  public enum BuildingState
  {
    /// <summary>
    /// Building is idle.
    /// </summary>
    Idle,

    /// <summary>
    /// Building is working - preparing a product.
    /// </summary>
    Working,

    /// <summary>
    /// Building is being upgraded.
    /// </summary>
    Upgrading
  }
}
