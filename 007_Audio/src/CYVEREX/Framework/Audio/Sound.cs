using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Content;
namespace CYVEREX.Framework.Audio
{
    /// <summary>
    /// Represents a sound asset.
    /// </summary>
    public sealed class Sound : Asset<Microsoft.Xna.Framework.Audio.SoundEffect>
    {
        /// <summary>
        /// Initializes a new instance of the Sound class.
        /// </summary>
        /// <param name="resource">Required. The sound effect resource.</param>
        /// <param name="fileName">The asset's file name.</param>
        /// <param name="contentManager">The content manager that loaded the resource.</param>
        public Sound([NotNull] Microsoft.Xna.Framework.Audio.SoundEffect resource, [CanBeNull] string fileName, [CanBeNull] IContentManager contentManager)
            : base(resource, fileName, contentManager)
        {
        }

        /// <summary>
        /// Gets the duration of the sound.
        /// </summary>
        public TimeSpan Duration
        {
            // Both properties read the XNA resource directly, so they need the resource to be
            // loaded.
            get { return Resource.Duration; }
        }

        /// <summary>
        /// Gets the name of the sound.
        /// </summary>
        [NotNull]
        public string Name
        {
            get { return Resource.Name; }
        }

        /// <summary>
        /// Gets the underlying sound effect resource.
        /// </summary>
        internal Microsoft.Xna.Framework.Audio.SoundEffect GetResource()
        {
            // Exposes the XNA resource only inside the assembly, for creating playback instances.
            return Resource;
        }
    }
}
