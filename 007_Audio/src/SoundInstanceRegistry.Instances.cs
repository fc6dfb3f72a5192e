using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Audio;

/// <summary>
/// Holds the instances that are given back and kept for reuse, with the time each was given back.
/// </summary>
internal sealed partial class SoundInstanceRegistry
{
    private readonly Dictionary<SoundEffectInstance, DateTime> releaseTimes = new Dictionary<SoundEffectInstance, DateTime>();

    /// <summary>
    /// Keeps an instance of a sound for reuse.
    /// </summary>
    /// <param name="sound">The sound the instance was created from.</param>
    /// <param name="instance">The instance.</param>
    /// <param name="releaseTime">The time the instance was given back.</param>
    public void AddInstance([NotNull] SoundEffect sound, [NotNull] SoundEffectInstance instance, DateTime releaseTime)
    {
        List<SoundEffectInstance> instances;
        if (!instancesBySound.TryGetValue(sound, out instances))
        {
            instances = new List<SoundEffectInstance>();
            instancesBySound.Add(sound, instances);
        }
        instances.Add(instance);
        releaseTimes[instance] = releaseTime;
        instanceCount++;
    }

    /// <summary>
    /// Takes a kept instance of a sound out of the registry.
    /// </summary>
    /// <param name="sound">The sound.</param>
    /// <returns>The instance given back last, or null if none is kept for this sound.</returns>
    [CanBeNull]
    public SoundEffectInstance TakeInstance([NotNull] SoundEffect sound)
    {
        List<SoundEffectInstance> instances;
        if (!instancesBySound.TryGetValue(sound, out instances) || instances.Count == 0)
            return null;
        var instance = instances[instances.Count - 1];
        instances.RemoveAt(instances.Count - 1);
        releaseTimes.Remove(instance);
        instanceCount--;
        return instance;
    }

    /// <summary>
    /// Disposes the kept instances given back at or before a time.
    /// </summary>
    /// <param name="time">The latest release time to dispose.</param>
    public void DisposeInstancesReleasedBefore(DateTime time)
    {
        if (instanceCount == 0)
            return;
        foreach (var pair in instancesBySound.ToList())
        {
            foreach (var instance in pair.Value.Where(i => releaseTimes[i] <= time).ToList())
            {
                pair.Value.Remove(instance);
                releaseTimes.Remove(instance);
                instanceCount--;
                instance.Dispose();
            }
            if (pair.Value.Count == 0)
                instancesBySound.Remove(pair.Key);
        }
    }

    private void Dispose(bool disposing)
    {
        if (disposed)
            return;
        disposed = true;
        if (!disposing)
            return;
        foreach (var instance in instancesBySound.Values.SelectMany(i => i))
            instance.Dispose();
        instancesBySound.Clear();
        releaseTimes.Clear();
        instanceCount = 0;
    }
}
