using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Audio;
using CYVEREX.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Collections;
using SoundEffect = CYVEREX.Framework.Audio.SoundEffect;

/// <summary>
/// The playback engine: each playing or paused sound effect holds one pooled sound instance.
/// </summary>
internal sealed partial class AudioService
{
    // No limit applies until one is set.
    private int maximumSoundInstancesCount = int.MaxValue;
    private int maximumInstancesPerSound = int.MaxValue;

    /// <summary>
    /// Gets or sets the maximum number of sound instances playing or paused at once; past it the
    /// oldest one is stopped.
    /// </summary>
    public int MaximumSoundInstancesCount
    {
        get { return maximumSoundInstancesCount; }
        set { maximumSoundInstancesCount = value; }
    }

    /// <summary>
    /// Gets or sets the maximum number of instances of one sound playing or paused at once; past it
    /// the oldest one of that sound is stopped.
    /// </summary>
    public int MaximumInstancesPerSound
    {
        get { return maximumInstancesPerSound; }
        set { maximumInstancesPerSound = value; }
    }

    /// <summary>
    /// Plays a sound effect, or continues it if it is paused.
    /// </summary>
    /// <param name="soundEffect">Required. The sound effect.</param>
    public void Play([NotNull] SoundEffect soundEffect)
    {
        var soundInstance = playingOrPausingInstances.FirstOrDefault(i => i.GetSoundEffect() == soundEffect);
        if (soundInstance == null)
        {
            var sound = soundEffect.Sound.GetResource();
            var instancesOfSound = playingOrPausingInstances.Where(i => i.GetSoundEffect().Sound.GetResource() == sound);
            while (instancesOfSound.Count() >= MaximumInstancesPerSound && instancesOfSound.Any())
                StopOldest(instancesOfSound);
            while (soundInstancePool.AllocatedInstancesCount >= MaximumSoundInstancesCount && playingOrPausingInstances.Count > 0)
                StopOldest(playingOrPausingInstances);
            if (soundInstancePool.AllocatedInstancesCount >= MaximumSoundInstancesCount)
                return;
            soundInstance = soundInstanceFactory.GetSoundInstance();
            soundInstance.SetSoundEffect(soundEffect);
            soundInstance.SetInstance(soundInstancePool.GetInstance(sound));
            playingOrPausingInstances.Add(soundInstance);
        }
        soundInstance.Play2(GetCategoryVolume(soundEffect));
    }

    /// <summary>
    /// Pauses a sound effect.
    /// </summary>
    /// <param name="soundEffect">Required. The sound effect.</param>
    public void Pause([NotNull] SoundEffect soundEffect)
    {
        foreach (var soundInstance in GetInstances(soundEffect))
            soundInstance.Pause2();
    }

    /// <summary>
    /// Resumes a paused sound effect.
    /// </summary>
    /// <param name="soundEffect">Required. The sound effect.</param>
    public void Resume([NotNull] SoundEffect soundEffect)
    {
        foreach (var soundInstance in GetInstances(soundEffect))
            soundInstance.Resume2();
    }

    /// <summary>
    /// Stops a sound effect.
    /// </summary>
    /// <param name="soundEffect">Required. The sound effect.</param>
    /// <param name="immediate">If true the instance is given back at once; otherwise Update gives it back once it has stopped.</param>
    public void Stop([NotNull] SoundEffect soundEffect, bool immediate)
    {
        foreach (var soundInstance in GetInstances(soundEffect))
        {
            soundInstance.Stop2(immediate);
            if (immediate)
                soundInstance.Dispose();
        }
    }

    /// <summary>
    /// Gives back the instances that have stopped, applies changed category volumes and lets the
    /// pool dispose the instances kept too long.
    /// </summary>
    public void Update()
    {
        foreach (var soundInstance in playingOrPausingInstances.ToList())
        {
            soundInstance.SyncState();
            if (soundInstance.GetState() == SoundState.Stopped)
                soundInstance.Dispose();
        }
        if (volumesChanged)
        {
            volumesChanged = false;
            foreach (var soundInstance in playingOrPausingInstances)
                soundInstance.GetInstance().Volume = GetCategoryVolume(soundInstance.GetSoundEffect());
        }
        soundInstancePool.Update();
    }

    private void SetSoundEffectCategories([NotNull] SoundEffectCategoryCollection value)
    {
        soundEffectCategories = value;
    }

    private List<SoundInstance> GetInstances([NotNull] SoundEffect soundEffect)
    {
        return playingOrPausingInstances.Where(i => i.GetSoundEffect() == soundEffect).ToList();
    }

    private void StopOldest([NotNull] IEnumerable<SoundInstance> soundInstances)
    {
        var oldest = soundInstances.OrderBy(i => i.GetStartTime()).First();
        oldest.Stop2(true);
        oldest.Dispose();
    }

    private float GetCategoryVolume([NotNull] SoundEffect soundEffect)
    {
        // An effect without a known category plays in the default one.
        var category = SoundEffectCategories.FirstOrDefault(c => c.Name == soundEffect.Category) ?? SoundEffectCategories.DefaultCategory;
        return category != null ? category.Volume : 1f;
    }

    private void HandleSoundEffectCategoriesDefaultCategoryChanged(object sender, EventArgs e)
    {
        volumesChanged = true;
    }

    private void HandleSoundEffectCategoriesChanged(object sender, NotifyCollectionChangedEventArgs<SoundEffectCategory> e)
    {
        volumesChanged = true;
    }

    private void HandleSoundEffectCategoryChanged(object sender, EventArgs e)
    {
        volumesChanged = true;
    }

    private void HandleSoundInstanceFactoryInstanceReleased(object sender, InstanceFactoryEventArgs<SoundInstance> e)
    {
        // Runs before the factory drops the instance's references, so its sound is still known.
        playingOrPausingInstances.Remove(e.Instance);
        soundInstancePool.ReleaseInstance(e.Instance.GetSoundEffect().Sound.GetResource(), e.Instance.GetInstance());
    }

    private void Dispose(bool disposing)
    {
        if (disposed)
            return;
        disposed = true;
        if (!disposing)
            return;
        SoundEffectCategories.DefaultCategoryChanged -= HandleSoundEffectCategoriesDefaultCategoryChanged;
        SoundEffectCategories.CollectionChanged -= HandleSoundEffectCategoriesChanged;
        SoundEffectCategories.RemoveChangedHandler(HandleSoundEffectCategoryChanged);
        foreach (var soundInstance in playingOrPausingInstances.ToList())
        {
            soundInstance.Stop2(true);
            soundInstance.Dispose();
        }
        soundInstanceFactory.InstanceReleased -= HandleSoundInstanceFactoryInstanceReleased;
        soundInstanceFactory.Dispose();
        soundInstancePool.Dispose();
    }
}
