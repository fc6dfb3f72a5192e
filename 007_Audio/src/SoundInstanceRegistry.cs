using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

/// <summary>
/// Keeps the allocated sound effect instances of each sound effect.
/// </summary>
internal sealed partial class SoundInstanceRegistry : IDisposable
{
    private bool disposed;
    private int instanceCount;
    /// <summary>
    /// Instances are grouped by their XNA SoundEffect so per-sound limits can be counted per key.
    /// </summary>
    private readonly Dictionary<SoundEffect, List<SoundEffectInstance>> instancesBySound = new Dictionary<SoundEffect, List<SoundEffectInstance>>();
    /// <summary>
    /// Initializes a new instance of the SoundInstanceRegistry class.
    /// </summary>
    public SoundInstanceRegistry()
    {
    }
    /// <summary>
    /// Releases all resources used by this registry.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // Explicit disposal makes finalization unnecessary.
        GC.SuppressFinalize(this);
    }
}
