namespace CYVEREX.Framework.Audio
{
    using System;
    using CSLib.Net.Diagnostics;
    using CSLib.Net.Extensions;
    using CSLib.Net.Annotations;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Templates;

    /// <summary>
    /// Sound playback actions.
    /// </summary>
    public enum SoundPlaybackMode
    {
        /// <summary>
        /// Playback sound each time it runs out with a specified delay.
        /// </summary>
        Playback,

        /// <summary>
        /// Playback sound once with a specified delay.
        /// </summary>
        StartPlayingSound,

        /// <summary>
        /// Stop playing specified sound with a specified delay.
        /// </summary>
        StopSound,
    }

    /// <summary>
    /// This class represents a sound playback.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public class SoundPlayback : IPlayback
    {
        #region == Private fields ==

        private readonly SoundEmitter emitter;
        private readonly Func<TimeSpan> getDelayFunction;
        private readonly SoundPlaybackMode playbackMode;
        private readonly SoundEffect soundEffect;

        private TimeSpan currentDelay;
        private bool needsUpdate;
        private bool playedOnStateChangesOnly;
        private bool stopImmediately;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundPlayback"/> class.
        /// </summary>
        /// <param name="emitter">Sound emitter that should play the sound</param>
        /// <param name="soundEffect">Sound effect to playback</param>
        /// <param name="playbackMode">Playback mode</param>
        /// <param name="getDelayFunction">Function returning delay time</param>
        /// <exception cref="System.ArgumentNullException">
        /// emitter, soundEffect.
        /// </exception>
        public SoundPlayback(
            [NotNull] SoundEmitter emitter,
            [NotNull] SoundEffect soundEffect,
            SoundPlaybackMode playbackMode,
            [CanBeNull] Func<TimeSpan> getDelayFunction)
        {
            Validate.ArgumentNotNull(emitter, nameof(emitter));
            Validate.ArgumentNotNull(soundEffect, nameof(soundEffect));

            this.emitter = emitter;
            this.soundEffect = soundEffect;
            this.playbackMode = playbackMode;
            this.getDelayFunction = getDelayFunction;

            // Only the repeating mode is driven by Update, and only when a delay function exists;
            // other modes never need updates.
            if (playbackMode != SoundPlaybackMode.Playback)
            {
                return;
            }

            this.NeedsUpdate = getDelayFunction != null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundPlayback"/> class that plays the sound
        /// while its state lasts, again after each delay if one is given.
        /// </summary>
        /// <param name="emitter">Sound emitter that should play the sound</param>
        /// <param name="soundEffect">Sound effect to playback</param>
        /// <param name="delay">Function returning delay time</param>
        public SoundPlayback([NotNull] SoundEmitter emitter, [NotNull] SoundEffect soundEffect, [CanBeNull] Func<TimeSpan> delay = null)
            : this(emitter, soundEffect, SoundPlaybackMode.Playback, delay)
        {
        }

        #region == IPlayback member ==

        /// <summary>
        /// Gets a value indicating whether the playback needs
        /// to be reset to its initial value each time it runs out,
        /// and the length of playback itself is controlled by calling
        /// <see cref="Update"/> method regularly.
        /// </summary>
        public bool NeedsUpdate
        {
            get
            {
                return this.needsUpdate;
            }

            private set
            {
                this.needsUpdate = value;
            }
        }

        #endregion

        /// <summary>
        /// Sound playback additional options
        /// </summary>
        public bool PlayedOnStateChangesOnly
        {
            get
            {
                return this.playedOnStateChangesOnly;
            }

            set
            {
                this.playedOnStateChangesOnly = value;
            }
        }

        /// <summary>
        /// Sound playback additional option
        /// </summary>
        public bool StopImmediately
        {
            get
            {
                return this.stopImmediately;
            }

            set
            {
                this.stopImmediately = value;
            }
        }

        /// <summary>
        /// Plays or stops the sound effect depending on the playback mode.
        /// </summary>
        public void Play()
        {
            // Both start modes play; StopSound stops instead, honouring StopImmediately.
            if (this.playbackMode == SoundPlaybackMode.Playback ||
                this.playbackMode == SoundPlaybackMode.StartPlayingSound)
            {
                this.emitter.Play(this.soundEffect);
            }
            else
            {
                this.emitter.Stop(this.soundEffect, this.StopImmediately);
            }
        }

        /// <summary>
        /// Stops sound effect playback.
        /// </summary>
        public void Stop()
        {
            // After the emitter is disposed nothing is forwarded to it.
            if (this.emitter.IsDisposed)
            {
                return;
            }

            // Only the repeating mode stops its sound here; a one-shot play or stop is left to
            // finish.
            if (this.playbackMode == SoundPlaybackMode.Playback)
            {
                this.emitter.Stop(this.soundEffect, this.StopImmediately);
            }
        }

        /// <summary>
        /// Updates the object.
        /// This method is called if <see cref="NeedsUpdate"/> property value is <c>true</c>.
        /// </summary>
        /// <param name="gameTime">Snapshot of time</param>
        public void Update(GameTime gameTime)
        {
            if (this.soundEffect.State == Microsoft.Xna.Framework.Audio.SoundState.Playing)
            {
                return;
            }

            // A zero delay means a new wait starts: the delay is fetched and counting begins on
            // the next update. A delay function returning zero or less lets the sound play on this
            // same update.
            if (this.currentDelay == TimeSpan.Zero)
            {
                this.currentDelay = this.getDelayFunction();
                if (this.currentDelay > TimeSpan.Zero)
                {
                    return;
                }
            }

            // Example: a 2 s delay at 16 ms per frame reaches zero or below after 125 frames, then
            // the sound plays and the delay resets to zero.
            this.currentDelay -= gameTime.ElapsedGameTime;
            if (this.currentDelay.TotalMilliseconds > 0)
            {
                return;
            }

            this.emitter.Play(this.soundEffect);
            this.currentDelay = TimeSpan.Zero;
        }
    }
}
