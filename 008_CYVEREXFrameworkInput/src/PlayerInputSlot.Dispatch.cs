using System.Collections.Generic;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input;

internal sealed partial class PlayerInputSlot
{
    /// <summary>
    /// Handed to the mappings of a configuration that has no listeners, so their monitors still
    /// follow the device state.
    /// </summary>
    private static readonly List<GameEntity> noListeners = new List<GameEntity>();

    public void AddDevice([NotNull] InputDevice inputDevice)
    {
        devices.Add(inputDevice);

        foreach (var configuration in configurations.Values)
        {
            CreateGestureMonitors(configuration, inputDevice);
        }
    }

    public void RemoveDevice([NotNull] InputDevice inputDevice)
    {
        // The manager asks every slot; the monitors of a slot without the device stay.
        if (!devices.Remove(inputDevice))
        {
            return;
        }

        foreach (var configuration in configurations.Values)
        {
            foreach (var mapping in configuration)
            {
                if (mapping.Gesture.DeviceType == inputDevice.GetType())
                {
                    mapping.RemoveGestureMonitor();
                }
            }
        }
    }

    public void AddInputConfiguration([NotNull] object domainId, [NotNull] InputCommandMappingCollection inputCommandMappingCollection)
    {
        configurations.Add(domainId, inputCommandMappingCollection);

        foreach (var device in devices)
        {
            CreateGestureMonitors(inputCommandMappingCollection, device);
        }
    }

    public void RemoveInputConfiguration([NotNull] object domainId)
    {
        var configuration = configurations[domainId];
        configurations.Remove(domainId);

        foreach (var mapping in configuration)
        {
            mapping.RemoveGestureMonitor();
        }
    }

    /// <summary>
    /// The listener starts receiving commands from the next update, so it may be added while
    /// commands are being routed.
    /// </summary>
    public void AddInputListener([NotNull] object domainId, [NotNull] GameEntity gameEntity)
    {
        // A removal still waiting for the next update is cancelled instead.
        if (!GetListeners(removedListeners, domainId).Remove(gameEntity))
        {
            GetListeners(addedListeners, domainId).Add(gameEntity);
        }
    }

    /// <summary>
    /// The listener stops receiving commands from the next update, so it may be removed while
    /// commands are being routed.
    /// </summary>
    public void RemoveInputListener([NotNull] object domainId, [NotNull] GameEntity gameEntity)
    {
        // An addition still waiting for the next update is cancelled instead.
        if (!GetListeners(addedListeners, domainId).Remove(gameEntity))
        {
            GetListeners(removedListeners, domainId).Add(gameEntity);
        }
    }

    /// <summary>
    /// Updates the gesture monitors of every device and routes the commands of the
    /// executed gestures to the listeners of their configuration.
    /// </summary>
    public void Update([NotNull] GameTime gameTime)
    {
        ApplyListenerChanges();

        foreach (var device in devices)
        {
            foreach (var configuration in configurations)
            {
                List<GameEntity> configurationListeners;
                if (!listeners.TryGetValue(configuration.Key, out configurationListeners))
                {
                    configurationListeners = noListeners;
                }

                foreach (var mapping in configuration.Value)
                {
                    if (mapping.Gesture.DeviceType == device.GetType())
                    {
                        mapping.Update(gameTime, configurationListeners);
                    }
                }
            }
        }
    }

    private static void CreateGestureMonitors([NotNull] InputCommandMappingCollection configuration, [NotNull] InputDevice inputDevice)
    {
        foreach (var mapping in configuration)
        {
            if (mapping.Gesture.DeviceType == inputDevice.GetType())
            {
                mapping.CreateGestureMonitor(inputDevice);
            }
        }
    }

    [NotNull]
    private static List<GameEntity> GetListeners([NotNull] Dictionary<object, List<GameEntity>> listenersById, [NotNull] object domainId)
    {
        List<GameEntity> entities;
        if (!listenersById.TryGetValue(domainId, out entities))
        {
            entities = new List<GameEntity>();
            listenersById.Add(domainId, entities);
        }

        return entities;
    }

    private void ApplyListenerChanges()
    {
        foreach (var added in addedListeners)
        {
            GetListeners(listeners, added.Key).AddRange(added.Value);
            added.Value.Clear();
        }

        foreach (var removed in removedListeners)
        {
            List<GameEntity> entities;
            if (listeners.TryGetValue(removed.Key, out entities))
            {
                entities.RemoveAll(removed.Value.Contains);
            }

            removed.Value.Clear();
        }
    }
}
