using Microsoft.Xna.Framework.Audio;
using CYVEREX.Framework;

/// <summary>
/// Provides an instance factory for sound instances.
/// </summary>
internal sealed class SoundInstanceFactory : InstanceFactory<SoundInstance>
{
    /// <summary>
    /// Gets a released sound instance again, or a new one when none is left.
    /// </summary>
    public SoundInstance GetSoundInstance()
    {
        return GetInstance(() => new SoundInstance());
    }

    /// <summary>
    /// Occurs when an instance was released.
    /// </summary>
    protected override void OnInstanceReleased(SoundInstance instance)
    {
        // Dropping the references lets the released instance be reused with a different sound.
        instance.SetSoundEffect(null);
        instance.SetInstance(null);
    }
}
