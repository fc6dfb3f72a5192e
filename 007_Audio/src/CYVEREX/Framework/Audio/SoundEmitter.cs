namespace CYVEREX.Framework.Audio
{
    using System.Collections.Generic;
    using System.Linq;
    using CSLib.Net.Diagnostics;
    using CSLib.Net.Annotations;
    using Microsoft.Xna.Framework.Audio;
    using CYVEREX.Framework.Hierarchy;

    /// <summary>
    /// This class can play sound effects.
    /// </summary>
    /// <seealso cref="Functionality" />
    public class SoundEmitter : Functionality
    {
        #region == Fields ==

        [NotNull]
        private readonly AudioService service;
        private List<SoundEffect> soundsToPlayOnceAddedToGame;
        private bool isDisposed;

        #endregion

        /// <summary>
        /// This member supports YFFW, and it is not intended to be used directly from you code.
        /// </summary>
        internal SoundEmitter([NotNull] AudioService service)
        {
            this.service = service;
        }

        #region == Public members ==

        /// <summary>
        /// Gets whether this emitter is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return this.isDisposed;
            }

            private set
            {
                this.isDisposed = value;
            }
        }

        /// <summary>
        /// Pauses sound effect by its name.
        /// </summary>
        /// <param name="soundEffectName">Sound effect name</param>
        public void Pause([NotNull] string soundEffectName)
        {
            // Children are cast to SoundEffect, so any child of another type throws here. An
            // unknown name gives null, which is passed on to the overload below.
            var se = this.Children.Cast<SoundEffect>().Where(i => i.Name == soundEffectName).FirstOrDefault();
            this.Pause(se);
        }

        /// <summary>
        /// Pauses specified sound effect.
        /// </summary>
        /// <param name="soundEffect">Sound effect to pause</param>
        public void Pause([NotNull] SoundEffect soundEffect)
        {
            // Pausing outside a running game is ignored and not queued, unlike Play.
            if (!this.IsInGame)
            {
                return;
            }

            this.service.Pause(soundEffect);
        }

        /// <summary>
        /// Plays sound effect by its name.
        /// </summary>
        /// <param name="soundEffectName">Sound effect name</param>
        public void Play([NotNull] string soundEffectName)
        {
            var se = this.Children.Cast<SoundEffect>().Where(i => i.Name == soundEffectName).FirstOrDefault();
            this.Play(se);
        }

        /// <summary>
        /// Plays specified sound effect.
        /// </summary>
        /// <param name="soundEffect">Sound effect to play</param>
        public void Play([NotNull] SoundEffect soundEffect)
        {
            // A sound already playing is neither restarted nor queued.
            if (soundEffect.State == SoundState.Playing)
            {
                return;
            }

            // Before joining a game, playback is deferred: the effect is remembered and played in
            // OnAddedToGame. The same effect may be queued more than once.
            if (!this.IsInGame)
            {
                if (this.soundsToPlayOnceAddedToGame == null)
                {
                    this.soundsToPlayOnceAddedToGame = new List<SoundEffect>();
                }

                this.soundsToPlayOnceAddedToGame.Add(soundEffect);
                return;
            }

            this.service.Play(soundEffect);
        }

        /// <summary>
        /// Resumes sound effect by its name.
        /// </summary>
        /// <param name="soundEffectName">Sound effect name</param>
        public void Resume([NotNull] string soundEffectName)
        {
            var se = this.Children.Cast<SoundEffect>().Where(i => i.Name == soundEffectName).FirstOrDefault();
            this.Resume(se);
        }

        /// <summary>
        /// Resumes specified sound effect.
        /// </summary>
        /// <param name="soundEffect">Sound effect to resume</param>
        public void Resume([NotNull] SoundEffect soundEffect)
        {
            if (!this.IsInGame)
            {
                return;
            }

            // Only a paused effect can resume; a stopped or playing one is left as is.
            if (soundEffect.State != SoundState.Paused)
            {
                return;
            }

            this.service.Resume(soundEffect);
        }

        /// <summary>
        /// Stops sound effect by its name.
        /// </summary>
        /// <param name="soundEffectName">Sound effect name</param>
        public void Stop([NotNull] string soundEffectName)
        {
            // Stopping by name defaults to a non-immediate stop, while stopping by instance
            // defaults to an immediate one.
            this.Stop(soundEffectName, false);
        }

        /// <summary>
        /// Stops sound effect by its name.
        /// </summary>
        /// <param name="soundEffectName">Sound effect name</param>
        /// <param name="immediate">
        /// Indicates whether sound effect should stop immediately
        /// or play the end of the sound effect depending on sound effect implementation.
        /// </param>
        public void Stop([NotNull] string soundEffectName, bool immediate)
        {
            var se = this.Children.Cast<SoundEffect>().Where(i => i.Name == soundEffectName).FirstOrDefault();
            this.Stop(se, immediate);
        }

        /// <summary>
        /// Stops specified sound effect.
        /// </summary>
        /// <param name="soundEffect">Sound effect to stop</param>
        public void Stop([NotNull] SoundEffect soundEffect)
        {
            this.Stop(soundEffect, true);
        }

        /// <summary>
        /// Stops specified sound effect.
        /// </summary>
        /// <param name="soundEffect">Sound effect to stop</param>
        /// <param name="immediate">
        /// Indicates whether sound effect should stop immediately
        /// or play the end of the sound effect depending on sound effect implementation.
        /// </param>
        public void Stop([NotNull] SoundEffect soundEffect, bool immediate)
        {
            // An already stopped effect is not passed to the service. Unlike Play and Pause, this
            // does not check whether the emitter is in a game.
            if (soundEffect.State == SoundState.Stopped)
            {
                return;
            }

            this.service.Stop(soundEffect, immediate);
        }

        #endregion

        #region == Overrides ==

        /// <summary>
        /// Invoked when this entity is disposed.
        /// </summary>
        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);

            // Disposal work runs at most once and only on an explicit dispose; the base is always
            // called first.
            if (this.IsDisposed)
            {
                return;
            }

            if (!disposing)
            {
                return;
            }

            if (this.soundsToPlayOnceAddedToGame != null)
            {
                this.soundsToPlayOnceAddedToGame.Clear();
            }

            this.IsDisposed = true;
        }

        /// <summary>
        /// Invoked when this entity is added to a game.
        /// </summary>
        protected override void OnAddedToGame()
        {
            base.OnAddedToGame();

            // Nothing was requested before joining the game, so there is nothing to replay.
            if (this.soundsToPlayOnceAddedToGame == null)
            {
                return;
            }

            foreach (var soundEffect in this.soundsToPlayOnceAddedToGame)
            {
                // The emitter is now in the game, so Play reaches the service instead of
                // requeueing. Effects already playing are skipped.
                this.Play(soundEffect);
            }

            this.soundsToPlayOnceAddedToGame.Clear();
            // The list is dropped so later deferrals start a new one.
            this.soundsToPlayOnceAddedToGame = null;
        }

        /// <summary>
        /// Invoked when this entity is removed from a game.
        /// </summary>
        protected override void OnRemovedFromGame()
        {
            // The list is copied first so stopping effects cannot change the sequence being
            // enumerated.
            var soundEffects = this.Children.Cast<SoundEffect>().Where(i => i.State != SoundState.Stopped).ToList();
            foreach (var se in soundEffects)
            {
                this.Stop(se);
            }
        }

        #endregion
    }
}
