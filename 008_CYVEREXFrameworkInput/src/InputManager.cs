/*
 * Routes input for four players. It keeps one slot for each of PlayerIndex One to Four and a flat
 * list of every added device. A device with a player index joins only that player's slot, and one
 * without joins all four. Update first updates each listed device, then each slot. Configuration
 * and listener calls go to the slot for the given player index.
 */
using System.Collections.Generic;

using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input;

internal sealed class InputManager : IInputManager
{
    /// <summary>
    /// Filled once in the constructor. A lookup with a PlayerIndex that is not one of these four
    /// keys throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<PlayerIndex, PlayerInputSlot> channels = new Dictionary<PlayerIndex, PlayerInputSlot>();
    /// <summary>
    /// Every added device once, so each is updated once per frame even when it serves every slot.
    /// </summary>
    private readonly List<InputDevice> devices = new List<InputDevice>();

    public InputManager()
    {
        channels.Add(PlayerIndex.One, new PlayerInputSlot(PlayerIndex.One));
        channels.Add(PlayerIndex.Two, new PlayerInputSlot(PlayerIndex.Two));
        channels.Add(PlayerIndex.Three, new PlayerInputSlot(PlayerIndex.Three));
        channels.Add(PlayerIndex.Four, new PlayerInputSlot(PlayerIndex.Four));
    }

    public void AddDevice([NotNull] InputDevice inputDevice)
    {
        Validate.ArgumentNotNull(inputDevice, nameof(inputDevice));

        // The list accepts duplicates, so adding the same device twice makes it update twice per
        // frame.
        devices.Add(inputDevice);

        // A device without a player index, such as the keyboard, serves every player.
        if (inputDevice.PlayerIndex.HasValue)
        {
            channels[inputDevice.PlayerIndex.Value].AddDevice(inputDevice);
            return;
        }

        foreach (var channel in channels.Values)
        {
            channel.AddDevice(inputDevice);
        }
    }

    public void RemoveDevice([NotNull] InputDevice inputDevice)
    {
        Validate.ArgumentNotNull(inputDevice, nameof(inputDevice));

        // List.Remove drops only the first occurrence and does nothing for a device that is
        // absent. Every slot is asked, since a device may be in one slot or in all four.
        devices.Remove(inputDevice);

        foreach (var channel in channels.Values)
        {
            channel.RemoveDevice(inputDevice);
        }
    }

    public void Update([NotNull] GameTime gameTime)
    {
        // Every device reads its state before any slot updates the gesture monitors over it.
        foreach (var device in devices)
        {
            device.Update(gameTime);
        }

        foreach (var channel in channels.Values)
        {
            channel.Update(gameTime);
        }
    }

    #region Implementation of IInputManager

    /// <summary>
    /// Each slot keeps its own configurations, so the same domain id can carry different mappings
    /// for different players.
    /// </summary>
    public void AddInputConfiguration(PlayerIndex playerIndex, [NotNull] object domainId, [NotNull] InputCommandMappingCollection inputCommandMappingCollection)
    {
        Validate.ArgumentNotNull(domainId, nameof(domainId));
        Validate.ArgumentNotNull(inputCommandMappingCollection, nameof(inputCommandMappingCollection));
        
        var channel = channels[playerIndex];
        channel.AddInputConfiguration(domainId, inputCommandMappingCollection);
    }

    public void AddInputListener(PlayerIndex playerIndex, [NotNull] object domainId, [NotNull] GameEntity gameEntity)
    {
        Validate.ArgumentNotNull(domainId, nameof(domainId));
        Validate.ArgumentNotNull(gameEntity, nameof(gameEntity));

        var channel = channels[playerIndex];
        channel.AddInputListener(domainId, gameEntity);
    }

    public void RemoveInputConfiguration(PlayerIndex playerIndex, [NotNull] object domainId)
    {
        Validate.ArgumentNotNull(domainId, nameof(domainId));

        var channel = channels[playerIndex];
        channel.RemoveInputConfiguration(domainId);
    }

    public void RemoveInputListener(PlayerIndex playerIndex, [NotNull] object domainId, [NotNull] GameEntity gameEntity)
    {
        Validate.ArgumentNotNull(domainId, nameof(domainId));
        Validate.ArgumentNotNull(gameEntity, nameof(gameEntity));

        var channel = channels[playerIndex];
        channel.RemoveInputListener(domainId, gameEntity);
    }

    #endregion
}
