using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Audio;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Collections;

/// <summary>
/// Provides the default implementation of the IAudioServices interface.
/// </summary>
internal sealed partial class AudioService : IAudioService, IDisposable
{
    private readonly SoundInstanceFactory soundInstanceFactory;
    private readonly SoundInstancePool soundInstancePool;
    private bool disposed;
    private bool volumesChanged;
    private SoundEffectCategoryCollection soundEffectCategories;
    /// <summary>
    /// Initializes a new instance of the AudioService class.
    /// </summary>
    public AudioService()
    {
        playingOrPausingInstances = new List<SoundInstance>();
        // Categories are created before the handlers are attached, so the handlers below subscribe
        // to this collection.
        SetSoundEffectCategories(new SoundEffectCategoryCollection());
        SoundEffectCategories.DefaultCategoryChanged += HandleSoundEffectCategoriesDefaultCategoryChanged;
        SoundEffectCategories.CollectionChanged += HandleSoundEffectCategoriesChanged;
        // Per-category change handlers are attached in addition to the collection-level events, so
        // volume edits inside an existing category are also seen.
        SoundEffectCategories.AddChangedHandler(HandleSoundEffectCategoryChanged);
        soundInstanceFactory = new SoundInstanceFactory();
        // Releases from the factory are routed back to the service so it can react when an
        // instance is given back.
        soundInstanceFactory.InstanceReleased += HandleSoundInstanceFactoryInstanceReleased;
        soundInstancePool = new SoundInstancePool();
    }
    /// <summary>
    /// Holds only instances that are playing or paused; the list is created before anything else in
    /// the constructor.
    /// </summary>
    private readonly List<SoundInstance> playingOrPausingInstances;
    /// <summary>
    /// Releases all resources used by this service.
    /// </summary>
    ~AudioService()
    {
        // Runs from the finalizer with false, so only unmanaged cleanup may happen on this path.
        Dispose(false);
    }
    /// <summary>
    /// Gets the sound effect categories.
    /// </summary>
    public SoundEffectCategoryCollection SoundEffectCategories
    {
        get { return soundEffectCategories; }
    }
    /// <summary>
    /// Releases all resources used by this service.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // After explicit disposal the finalizer has nothing left to do and is skipped.
        GC.SuppressFinalize(this);
    }
}
