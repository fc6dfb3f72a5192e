/*
 * Holds one player's devices, plus two maps keyed by domain id: the entities listening for input,
 * and the command mappings configured for them.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input;

internal sealed partial class PlayerInputSlot
{
    private readonly PlayerIndex playerIndex;
    private readonly List<InputDevice> devices = new List<InputDevice>();
    private readonly Dictionary<object, List<GameEntity>> listeners = new Dictionary<object, List<GameEntity>>();
    /// <summary>
    /// These maps have the same shape as listeners: a domain id, compared by its own Equals and
    /// GetHashCode, mapped to a list of entities.
    /// </summary>
    private readonly Dictionary<object, List<GameEntity>> addedListeners = new Dictionary<object, List<GameEntity>>();
    private readonly Dictionary<object, List<GameEntity>> removedListeners = new Dictionary<object, List<GameEntity>>();
    private readonly Dictionary<object, InputCommandMappingCollection> configurations = new Dictionary<object, InputCommandMappingCollection>();

    public PlayerInputSlot(PlayerIndex playerIndex)
    {
        this.playerIndex = playerIndex;
    }
}
