using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Audio;
using CYVEREX.Framework;
using SoundEffect = CYVEREX.Framework.Audio.SoundEffect;

/// <summary>
/// Represents a sound instance.
/// </summary>
internal sealed class SoundInstance : InstanceFactoryObject
{
    private SoundState soundState;
    private SoundEffect soundEffect;
    private SoundEffectInstance instance;
    private DateTime allocationTime;

    /// <summary>
    /// Gets the sound effect this instance belongs to.
    /// </summary>
    public SoundEffect GetSoundEffect()
    {
        return soundEffect;
    }
    /// <summary>
    /// Sets the sound effect this instance belongs to.
    /// </summary>
    /// <param name="value">The sound effect.</param>
    public void SetSoundEffect(SoundEffect value)
    {
        soundEffect = value;
    }

    /// <summary>
    /// Gets the instance of the sound effect.
    /// </summary>
    public SoundEffectInstance GetInstance()
    {
        return instance;
    }
    /// <summary>
    /// Sets the instance of the sound effect.
    /// </summary>
    /// <param name="value">The sound effect instance.</param>
    public void SetInstance(SoundEffectInstance value)
    {
        instance = value;
    }

    /// <summary>
    /// Gets the allocation time of the sound instance.
    /// </summary>
    public DateTime GetStartTime()
    {
        return allocationTime;
    }

    private void SetAllocationTime(DateTime value)
    {
        allocationTime = value;
    }

    /// <summary>
    /// Gets the sound state of the sound effect.
    /// </summary>
    public SoundState GetState()
    {
        return soundState;
    }

    private void SetState(SoundState value)
    {
        soundState = value;
        // Released or disposed instances have no effect set, so the state is then kept only
        // locally.
        if (GetSoundEffect() != null)
            GetSoundEffect().SetPlaybackState(value);
    }

    /// <summary>
    /// Pauses the sound effect instance.
    /// </summary>
    public void Pause2()
    {
        // A disposed XNA instance cannot be paused; the state is reported as Stopped.
        if (!GetInstance().IsDisposed)
        {
            GetInstance().Pause();
            SetState(SoundState.Paused);
        }
        else
            SetState(SoundState.Stopped);
    }

    /// <summary>
    /// Starts the play back of a sound effect instance.
    /// </summary>
    public void Play2(float volume)
    {
        // The start time is reset on each play and is what GetStartTime returns.
        SetAllocationTime(DateTime.Now);
        // Looping, pan and pitch are copied from the effect at each play, so later changes to the
        // effect do not reach a sound that is already playing.
        GetInstance().IsLooped = GetSoundEffect().IsLooped;
        GetInstance().Pan = GetSoundEffect().Pan;
        GetInstance().Pitch = GetSoundEffect().Pitch;
        GetInstance().Volume = volume;
        // Requires both the instance and the effect to be set; after release both are null and
        // this throws.
        GetInstance().Play();
        SetState(SoundState.Playing);
    }

    /// <summary>
    /// Resumes the play back of a sound effect instance.
    /// </summary>
    public void Resume2()
    {
        if (!GetInstance().IsDisposed)
        {
            GetInstance().Resume();
            SetState(SoundState.Playing);
        }
        else
            SetState(SoundState.Stopped);
    }

    /// <summary>
    /// Stops the play back of a sound effect instance.
    /// </summary>
    /// <param name="immediate">If true sound samples will cut off immediately. Otherwise sound samples will cut off at the end of the current loop.</param>
    public void Stop2(bool immediate)
    {
        // Stop is skipped on a disposed instance, but the state still becomes Stopped either way.
        if (!GetInstance().IsDisposed)
        {
            GetInstance().Stop(immediate);
        }
        SetState(SoundState.Stopped);
    }

    /// <summary>
    /// Takes over the state of the underlying sound effect instance.
    /// </summary>
    public void SyncState()
    {
        // Pulls the real XNA state, so a sound that ended on its own shows up as Stopped.
        SetState(GetInstanceState());
    }

    /// <summary>
    /// Occurs when the Disposed event is raised.
    /// </summary>
    protected override void OnDisposed(bool disposing)
    {
        // State is set before the effect is cleared, so the effect last sees Stopped.
        SetState(SoundState.Stopped);
        SetSoundEffect(null);
        SetInstance(null);
    }

    /// <summary>
    /// Occurs when the instance is released.
    /// </summary>
    protected override void OnReleased()
    {
        SetState(SoundState.Stopped);
    }

    private SoundState GetInstanceState()
    {
        // A null or disposed instance counts as Stopped, so syncing after release never throws.
        if (GetInstance() == null)
            return SoundState.Stopped;
        if (GetInstance().IsDisposed)
           return SoundState.Stopped;
        return GetInstance().State;
    }
}
