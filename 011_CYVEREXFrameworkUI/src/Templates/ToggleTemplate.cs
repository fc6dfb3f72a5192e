using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using CSLib.Net.Annotations;

using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Managers;

namespace CYVEREX.Framework.UI.Templates
{
    /// <summary>
    /// Template for <see cref="Toggle"/> instances.
    /// </summary>
    [UsedImplicitly]
    public sealed class ToggleTemplate : ControlTemplate<Toggle>
    {
        /// <summary>
        /// Backing store for Click sound.
        /// </summary>
        private string? clickSound;

        /// <summary>
        /// Backing store for <see cref="PlayClickSoundOnlyWhenChecked"/>.
        /// </summary>
        private bool playClickSoundOnlyWhenChecked;

        [UsedImplicitly]
        public string? ClickSound
        {
            get => clickSound;
            set => clickSound = value;
        }

        [UsedImplicitly]
        public bool PlayClickSoundOnlyWhenChecked
        {
            get => playClickSoundOnlyWhenChecked;
            set => playClickSoundOnlyWhenChecked = value;
        }

        /// <inheritdoc />
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed later.")]
        protected override IEnumerable<IDisposable> BuildGameObject(Toggle toggle, [NotNull] IInstanceResolver instanceResolver)
        {
            var contentService = instanceResolver.Resolve<IContentService>();
            var allocatedResources = new List<IDisposable>();
            SoundPlayback? playback = null;

            // Prepare click sound (configured via ClickSound).
            if (!string.IsNullOrEmpty(ClickSound))
            {
                // With no ClickSound, playback stays null and the state sequences register only
                // their animations.
                var emitter = instanceResolver.Resolve<SoundEmitter>();
                toggle.Functionalities.Add(emitter);
                allocatedResources.Add(emitter);

                var sound = contentService.Load<Sound>(ClickSound!);
                var effect = new SoundEffect(sound)
                {
                    IsLooped = false,
                };

                allocatedResources.Add(effect);

                // we can pass in effect as parameter but let's auto register it
                emitter.Children.Add(effect);

                // The sound plays only when the bound state actually changes, not when the same
                // state is set again.
                playback = new SoundPlayback(emitter, effect)
                {
                    PlayedOnStateChangesOnly = true
                };
            }

            // Apply skin.
            if (Skin != null)
            {
                // Apply skin to input skin
                var toggleSprite = (ImageSprite)Skin.BuildSkin(toggle, instanceResolver, allocatedResources);

                // Then create state manager
                var stateManager = CreateStateManager(toggleSprite, playback, this.PlayClickSoundOnlyWhenChecked);

                // Let the state manager follow the toggled state of the Control with
                // a simple one-way binding.
                _ = stateManager.SetBinding(StateManager<bool>.StateProperty, toggle, Toggle.ToggledProperty);

                toggle.Functionalities.Add(stateManager);
                allocatedResources.Add(stateManager);
            }

            return allocatedResources;
        }

        /// <summary>
        /// Create default state manager based on standard skin.
        /// </summary>
        [NotNull]
        [CanBeNull]
        private static StateManager<bool> CreateStateManager(ImageSprite sprite, SoundPlayback? buttonClickedSoundPlayback, bool playClickSoundOnlyWhenChecked)
        {
            var stateManager = new StateManager<bool>();

            // When toggle's current state is `true`, show uncheckedState animation and play
            // buttonClickedSoundPlayback.
            var uncheckedStateName = sprite.States.Any(state => state.Name == "Unchecked")
                ? "Unchecked"
                : sprite.DefaultStateName;

            var uncheckedStateSprite = new AnimationPlayback(uncheckedStateName)
            {
                Sprite = sprite
            };

            // The click sound is always part of the true sequence, even when
            // playClickSoundOnlyWhenChecked is set.
            stateManager.RegisterNewStateSequence(
                true,
                uncheckedStateSprite,
                buttonClickedSoundPlayback);

            // When its current state is `false`, show checkedState animation.
            var checkedStateName = sprite.States.Any(state => state.Name == "Checked")
                ? "Checked"
                : sprite.DefaultStateName;

            var checkedStateSprite = new AnimationPlayback(checkedStateName)
            {
                Sprite = sprite
            };

            var checkedStatePlaybacks = new List<IPlayback>
            {
                checkedStateSprite
            };

            // The flag only removes the sound from the false sequence.
            if (!playClickSoundOnlyWhenChecked)
            {
                // The null-forgiving operator here can add a null playback when no ClickSound was
                // set.
                checkedStatePlaybacks.Add(buttonClickedSoundPlayback!);
            }

            stateManager.RegisterNewStateSequence(
                false,
                checkedStatePlaybacks);

            return stateManager;
        }
    }
}
