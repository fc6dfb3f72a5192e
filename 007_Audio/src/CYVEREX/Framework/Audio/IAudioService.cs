namespace CYVEREX.Framework.Audio
{
    using CSLib.Net.Annotations;

    /// <summary>
    /// Describes audio service methods and fields.
    /// </summary>
    public interface IAudioService
    {
        /// <summary>
        /// Gets collection of sound effect categories.
        /// </summary>
        [NotNull]
        SoundEffectCategoryCollection SoundEffectCategories { get; }
    }
}
