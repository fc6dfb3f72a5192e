using System;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Audio;

/// <summary>
/// Hands out sound effect instances, reusing the ones given back within the time they are kept.
/// </summary>
internal sealed partial class SoundInstancePool
{
    /// <summary>
    /// Gets or sets the time, in seconds, an instance given back is kept for reuse before it is disposed.
    /// </summary>
    public int TimeToKeepAllocatedSoundsInstances
    {
        get { return timeToKeepAllocatedSoundsInstances; }
        set { timeToKeepAllocatedSoundsInstances = value; }
    }

    /// <summary>
    /// Gets the number of instances handed out and not given back.
    /// </summary>
    public int AllocatedInstancesCount
    {
        get { return allocatedInstancesCount; }
    }

    /// <summary>
    /// Hands out an instance of a sound: one kept for it if any, else a new one.
    /// </summary>
    /// <param name="sound">The sound to play.</param>
    /// <returns>The instance.</returns>
    [NotNull]
    public SoundEffectInstance GetInstance([NotNull] SoundEffect sound)
    {
        var instance = registry.TakeInstance(sound) ?? sound.CreateInstance();
        allocatedInstancesCount++;
        return instance;
    }

    /// <summary>
    /// Takes back an instance handed out; a disposed one is dropped, any other is kept for reuse.
    /// </summary>
    /// <param name="sound">The sound the instance plays.</param>
    /// <param name="instance">The instance.</param>
    public void ReleaseInstance([NotNull] SoundEffect sound, [NotNull] SoundEffectInstance instance)
    {
        allocatedInstancesCount--;
        if (!instance.IsDisposed)
            registry.AddInstance(sound, instance, DateTime.Now);
    }

    /// <summary>
    /// Disposes the instances kept longer than TimeToKeepAllocatedSoundsInstances.
    /// </summary>
    public void Update()
    {
        registry.DisposeInstancesReleasedBefore(DateTime.Now.AddSeconds(-TimeToKeepAllocatedSoundsInstances));
    }

    private void Dispose(bool disposing)
    {
        if (disposed)
            return;
        disposed = true;
        if (disposing)
            registry.Dispose();
    }
}
