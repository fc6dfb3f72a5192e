using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides a pool of sound instances that is able to cleanup sounds.
/// </summary>
internal sealed partial class SoundInstancePool : IDisposable
{
    private bool disposed;
    private int timeToKeepAllocatedSoundsInstances;
    private int allocatedInstancesCount;
    private readonly SoundInstanceRegistry registry = new SoundInstanceRegistry();
    /// <summary>
    /// Initializes a new instance of the SoundInstancePool class.
    /// </summary>
    public SoundInstancePool()
    {
        // Goes through the property setter, so any checks it makes also apply to this starting
        // value.
        TimeToKeepAllocatedSoundsInstances = 15;
    }
    /// <summary>
    /// Releases all resources used by this pool.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
