using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Audio;
using CYVEREX.Framework.Hierarchy;
namespace CYVEREX.Framework.Audio
{
    /// <summary>
    /// Represents a sound effect.
    /// </summary>
    public class SoundEffect : Functionality
    {
        private string name;
        private bool disposed;
        private string category;
        private bool isLooped;
        private float pan;
        private float pitch;
        private Sound sound;
        private SoundState state;

        /// <summary>
        /// Initializes a new instance of the SoundEffect class.
        /// </summary>
        /// <param name="sound">Required. The sound resource to play.</param>
        public SoundEffect([NotNull] Sound sound)
        {
            SetSound(sound);
        }

        /// <summary>
        /// Gets or sets the name of the sound effect category.
        /// </summary>
        public string Category
        {
            get { return category; }
            set { category = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether sound effect is looped or not.
        /// </summary>
        public bool IsLooped
        {
            get { return isLooped; }
            set {isLooped = value; }
        }

        /// <summary>
        /// Gets or sets the name of the sound effect.
        /// </summary>
        [NotNull]
        public string Name
        {
            get
            {
                // An empty or whitespace name falls back to the sound's own name, so the getter
                // returns a name only when the Sound is set.
                if (!string.IsNullOrWhiteSpace(name))
                    return name;
                return Sound.Name;
            }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the stereo panning value for the emitted sound.
        /// </summary>
        public float Pan
        {
            get { return pan; }
            set { pan = value; }
        }

        /// <summary>
        /// Gets or sets the pitch adjustment, in cents, for the emitted sound.
        /// </summary>
        public float Pitch
        {
            get { return pitch;}
            set { pitch = value; }
        }
        /// <summary>
        /// Gets the sound resource of this sound effect.
        /// </summary>
        [NotNull]
        public Sound Sound
        {
            get { return sound; }
        }

        private void SetSound([NotNull] Sound value)
        {
            sound = value;
        }
        /// <summary>
        /// Gets the sound state of the sound effect instance.
        /// </summary>
        public SoundState State
        {
            get { return state; }
        }
        /// <summary>
        /// Sets the sound state.
        /// </summary>
        /// <param name="state">The new sound state.</param>
        internal void SetPlaybackState(SoundState state)
        {
            // Written by the sound instance on every state change, so it mirrors the most recent
            // instance that changed state.
            this.state = state;
        }

        /// <summary>
        /// Occurs when the Disposed event is raised.
        /// </summary>
        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);
            // Only explicit disposal releases the Sound; finalization does not touch other managed
            // objects.
            if (!disposing)
                return;
            // The flag guards against disposing the Sound twice on repeated calls.
            if (disposed)
                return;
            disposed = true;
            // The SoundEffect owns its Sound, so disposing one effect disposes the shared sound
            // asset too.
            Sound.Dispose();
        }
    }
}
