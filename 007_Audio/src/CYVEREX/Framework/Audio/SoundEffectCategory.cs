namespace CYVEREX.Framework.Audio
{
    using System;
    using CSLib.Net.Diagnostics;
    using CSLib.Net.Annotations;

    /// <summary>
    /// Describes one of predefined categories for sound effects.
    /// </summary>
    public sealed class SoundEffectCategory
    {
        #region == Fields ==

        private float volume;

        #endregion

        /// <summary>
        /// Fires when the value of the <see cref="Volume"/> property changes.
        /// </summary>
        public event EventHandler VolumeChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundEffectCategory"/> class at full volume.
        /// </summary>
        /// <param name="name">Category name</param>
        public SoundEffectCategory([NotNull] string name)
        {
            this.Name = name;
            this.volume = 1f;
        }

        /// <summary>
        /// Gets the name of the sound effect category.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets volume of this category of sounds.
        /// </summary>
        public float Volume
        {
            get
            {
                return this.volume;
            }

            set
            {
                // Assigning the current value raises no event, so listeners only hear of real
                // changes. Comparison is exact float equality, so any tiny difference counts as a
                // change.
                if (this.volume == value)
                {
                    return;
                }

                this.volume = value;

                // The handler is copied to a local first so a subscriber removing itself between
                // the null check and the call cannot cause a null invocation.
                var volumeChanged = this.VolumeChanged;
                if (volumeChanged != null)
                {
                    volumeChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
