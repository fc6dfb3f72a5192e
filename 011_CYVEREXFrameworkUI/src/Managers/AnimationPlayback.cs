using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;

using static CSLib.Net.Diagnostics.Validate;

namespace CYVEREX.Framework.UI.Managers
{
    /// <summary>
    /// The playback that uses the sprite.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public class AnimationPlayback : IPlayback
    {
        private readonly string _animationName;
        private bool _playedOnStateChangesOnly;
        private ImageSprite _sprite;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationPlayback" /> class.
        /// </summary>
        /// <param name="animationName">The animation name.</param>
        public AnimationPlayback([NotNull] string animationName)
        {
            // A null, empty or whitespace name is rejected here, so Play never sets an empty state
            // name.
            ArgumentNotNullOrWhiteSpace(animationName, nameof(animationName));
            _animationName = animationName;
        }

        /// <summary>
        /// Gets a value indicating whether the element needs updating.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [needs to update]; otherwise, <c>false</c>.
        /// </value>
        public bool NeedsUpdate => false;

        /// <summary>
        /// Gets or sets a value indicating whether the animation playbacks only on each state change.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the animation playbacks only on each state change; otherwise, <c>false</c>.
        /// </value>
        public bool PlayedOnStateChangesOnly
        {
            get => _playedOnStateChangesOnly;
            set => _playedOnStateChangesOnly = value;
        }

        /// <summary>
        /// Sprite must be assigned before Play or Stop is called; both dereference it without a
        /// null check.
        /// </summary>
        [NotNull]
        public virtual ImageSprite Sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        /// <summary>
        /// Plays this animation.
        /// </summary>
        public void Play()
        {
            // The state is selected before playing so that PlayAnimation starts the named
            // animation rather than whichever state was current.
            Sprite.CurrentStateName = _animationName;
            Sprite.PlayAnimation();
        }

        /// <summary>
        /// Stops this animation.
        /// </summary>
        public void Stop()
        {
            // Stopping a disposed sprite is skipped, so Stop may be called after the sprite's
            // owner has torn it down.
            if (Sprite.IsDisposed)
                return;
            Sprite.StopAnimation();
        }

        /// <summary>
        /// Updates the playback state.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
        }
    }
}
