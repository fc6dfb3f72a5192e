using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Render.Content;
using CYVEREX.Framework.Content;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// Represents an asset that holds the sprite states and atlases used to display the sprite.
    /// </summary>
    public sealed partial class SpriteSheet : Asset<SpriteSheetData>
    {
        private readonly ReadOnlyCollection<SpriteState> spriteStates;
        private readonly ResourceDisposeManager disposeManager;
        private readonly Collection<SpriteState> states;

        private readonly Dictionary<string, Texture> textures;
        private SpriteState currentState;
        private bool isDisposed;
        private EventHandler onCurrentStateChanged;
        private Texture texture = default(Texture);

        /// <summary>
        /// This delegate is invoked when the current state is changed.
        /// </summary>
        public event EventHandler CurrentStateChanged
        {
            add { onCurrentStateChanged += value; }
            remove { onCurrentStateChanged -= value; }
        }

        /// <summary>
        /// Gets the default state name for this sprite.
        /// </summary>
        [NotNull]
        public string DefaultStateName
        {
            get { return Resource.DefaultStateName; }
        }

        /// <summary>
        /// Gets the current animation data in this sprite sheet.
        /// </summary>
        /// <returns>
        /// the current animation data in this sprite sheet.
        /// </returns>
        internal SpriteState GetCurrentState()
        {
            return currentState;
        }

        /// <summary>
        /// The new state must be one of this sheet's own states; anything else throws. Setting it
        /// always replaces the texture and raises CurrentStateChanged.
        /// </summary>
        internal void SetCurrentState([NotNull] SpriteState value)
        {
            Validate.IsNotNull(value, "value");
            // Membership is tested against the states collection, so a state that belongs to
            // another sheet is rejected.
            if (!states.Contains(value))
            {
                throw new InvalidOperationException("This sprite state is not part of the sprite states.");
            }

            // The outgoing state is stopped only if it is playing. Stop resets its elapsed time
            // and looping, so it does not resume midway later. A paused state is left unchanged.
            if (currentState != null && currentState.AnimationState == AnimationState.Playing)
            {
                currentState.Stop();
            }

            currentState = value;

            // Each state's texture is looked up by state name, so the textures dictionary must
            // hold an entry for every state name.
            SetTexture(textures[currentState.Name]);

            // The event fires only after the state and texture have both changed, so handlers see
            // the new values.
            if (onCurrentStateChanged != null)
            {
                onCurrentStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets a read-only collection of sprite states in this sprite.
        /// </summary>
        /// <returns>
        /// a read-only collection of sprite states in this sprite.
        /// </returns>
        internal ReadOnlyCollection<SpriteState> GetStates()
        {
            return spriteStates;
        }

        /// <summary>
        /// Gets the texture in this sprite.
        /// </summary>
        /// <returns>
        /// The texture in this sprite.
        /// </returns>
        internal Texture GetTexture()
        {
            return texture;
        }

        private void SetTexture(Texture value)
        {
            texture = value;
        }

        /// <summary>
        /// Wraps one texture as a sheet that has a single one-frame state, named so that it is also
        /// the default state.
        /// </summary>
        [NotNull]
        internal static SpriteSheet CreateFromTexture([NotNull] Texture texture)
        {
            /* We create a default sprite state to avoid any null checks and improve the developer
             * experience. This allows the developers to do a draw call without worrying about
             * the sprite sheet being null or the current state being null. */
            var defaultSpriteState = new SpriteStateData
            {
                Name = "__auto_sprite_state__",
                NumberOfRows = 1,
                NumberOfFramesPerRow = 1,
                SourceRectangle = texture.Rectangle,
                StartFrame = 0
            };

            // The default state name must match a state added to States, so the sheet can start
            // with a valid current state.
            var data = new SpriteSheetData
            {
                DefaultStateName = defaultSpriteState.Name
            };
            // Only one frame exists here: one row, one frame per row, starting at frame 0.
            data.States.Add(defaultSpriteState);

            // The dispose manager receives the texture, so disposing this sheet also disposes it.
            return new SpriteSheet(
                data,
                new Dictionary<string, Texture>
                {
                    { defaultSpriteState.Name, texture }
                },
                new ResourceDisposeManager(texture),
                null,
                null);
        }

        /// <summary>
        /// Updates this sprite.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        [NotNull]
        internal void Update(GameTime gameTime)
        {
            // States that are not animated have a fixed frame, so they skip timing updates
            // entirely. A current state must be set before this is called.
            if (!currentState.IsAnimated)
            {
                return;
            }

            currentState.Update(gameTime);
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true, and only once, guarded by isDisposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            if (isDisposed)
            {
                return;
            }

            // The flag is set before the dispose manager runs, so a repeated call returns early.
            isDisposed = true;
            disposeManager.Dispose();
            // Clearing the handlers releases subscribers so the disposed sheet no longer keeps
            // them alive.
            onCurrentStateChanged = null;
        }
    }
}
