/*
 * Holds settings and player state for the serializer named GameDataSerializer. Trial state is
 * excluded from that serializer and raises IsTrialModeUpdated whenever it is assigned. Both
 * volumes start as NaN until they are set.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
    using System;
    using CYVEREX.Framework.Serialization;

    [Serializer("GameDataSerializer")]
    public class GameData
    {
        private bool isInTrialMode = true;
        /// <summary>
        /// NaN marks a volume that has never been set. Every comparison with NaN is false, so
        /// checking for an unset volume needs float.IsNaN.
        /// </summary>
        private float soundEffectsVolume = float.NaN;
        private float musicVolume = float.NaN;
        private bool vibrateOnTouch = true;

        public event EventHandler IsTrialModeUpdated;

        /// <summary>
        /// Trial state is excluded from saving, so after a load it starts as trial until the guide
        /// says otherwise.
        /// </summary>
        [SerializerIgnore]
        public bool IsInTrialMode
        {
            get
            {
                return this.isInTrialMode;
            }

            set
            {
                // The event fires on every assignment, even when the new value equals the old one.
                this.isInTrialMode = value;
                // The event is null when no handler is subscribed, and invoking it without this
                // check would throw.
                if (this.IsTrialModeUpdated != null)
                {
                    this.IsTrialModeUpdated(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Null here means no value was recorded, which is distinct from false.
        /// </summary>
        public bool? WasInTrialMode { get; set; }

        public PlayerData PlayerData { get; set; }

        public float MusicVolume
        {
            get
            {
                return this.musicVolume;
            }

            set
            {
                this.musicVolume = value;
            }
        }

        public bool VibrateOnTouch
        {
            get
            {
                return this.vibrateOnTouch;
            }

            set
            {
                this.vibrateOnTouch = value;
            }
        }

        public bool? RunUnderALockedScreen { get; set; }

        public float SoundEffectsVolume
        {
            get
            {
                return this.soundEffectsVolume;
            }

            set
            {
                this.soundEffectsVolume = value;
            }
        }

        internal void Reset()
        {
        }
    }
}
