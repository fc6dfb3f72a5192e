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
    /// Template for <see cref="Slider"/> instances.
    /// </summary>
    public class SliderTemplate : ControlTemplate<Slider>
    {
        /// <summary>
        /// Backing store for default click playbacks.
        /// </summary>
        private static Func<IEnumerable<IPlayback>>? defaultClickPlaybacks;

        /// <summary>
        /// Backing store for this button's <see cref="ClickPlaybacks"/>.
        /// </summary>
        private IEnumerable<IPlayback>? clickPlaybacks;

        /// <summary>
        /// Backing store for this button's <see cref="ClickSound"/>.
        /// </summary>
        private string? clickSound;

        /// <summary>
        /// Value indicating whether <see cref="ClickPlaybacks"/> has been assigned.
        /// </summary>
        private bool isFetchedFromFactory;

        /// <summary>
        /// Gets or sets delegate to call to get the default click playbacks.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
        [CanBeNull]
        [UsedImplicitly]
        public static Func<IEnumerable<IPlayback>>? DefaultClickPlaybacks
        {
            get => defaultClickPlaybacks;
            set => defaultClickPlaybacks = value;
        }

        /// <summary>
        /// Gets or sets the playbacks to run when the button is clicked.
        /// </summary>
        [CanBeNull]
        public IEnumerable<IPlayback>? ClickPlaybacks
        {
            get => clickPlaybacks;
            set
            {
                clickPlaybacks = value;
                // Marks the playbacks as set explicitly, even when null, so BuildGameObject stops
                // falling back to DefaultClickPlaybacks for this template.
                isFetchedFromFactory = true;
            }
        }

        /// <summary>
        /// Gets or sets the name of sound asset to play when the button is pressed.
        /// </summary>
        public string? ClickSound
        {
            get => clickSound;
            [UsedImplicitly]
            set => clickSound = value;
        }

        /// <inheritdoc />
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed later.")]
        protected override IEnumerable<IDisposable> BuildGameObject([NotNull] Slider button, [NotNull] IInstanceResolver instanceResolver)
        {
            // Every disposable made here goes into allocatedResources, which is returned so the
            // caller can dispose them later.
            var contentService = instanceResolver.Resolve<IContentService>();
            var allocatedResources = new List<IDisposable>();
            SoundPlayback? playback = null;

            // Prepare click sound (configured via ClickSound).
            if (!string.IsNullOrEmpty(ClickSound))
            {
                // An empty or null ClickSound skips the emitter, the effect and the sound playback
                // entirely.
                var emitter = instanceResolver.Resolve<SoundEmitter>();
                button.Functionalities.Add(emitter);
                allocatedResources.Add(emitter);

                // ClickSound is known non-empty in this branch, so the null-forgiving operator
                // holds.
                var sound = contentService.Load<Sound>(ClickSound!);
                var effect = new SoundEffect(sound)
                {
                    IsLooped = false
                };

                allocatedResources.Add(effect);

                // We can pass in effect as parameter but let's auto register it.
                emitter.Children.Add(effect);

                // This sound playback joins the Normal sequence in CreateStateManager, so the
                // sound plays when the slider returns to Normal, not when it goes Down.
                playback = new SoundPlayback(emitter, effect)
                {
                    PlayedOnStateChangesOnly = true
                };
            }

            // Decide on which collection of playbacks to use on click (configure via ClickPlaybacks
            // or DefaultClickPlaybacks).
            IEnumerable<IPlayback>? clickPlaybacks = null;

            // Prioritize delegate given by specific UI.
            if (DefaultClickPlaybacks != null && !isFetchedFromFactory)
            {
                // DefaultClickPlaybacks wins only while ClickPlaybacks was never assigned;
                // assigning ClickPlaybacks, even to null, turns the default off.
                clickPlaybacks = DefaultClickPlaybacks();
            }
            else if (isFetchedFromFactory && this.clickPlaybacks != null)
            {
                // Then playbacks given by DI or code
                clickPlaybacks = this.clickPlaybacks;
            }

            // Apply skin.
            ImageSprite? buttonSprite = null;
            if (Skin != null)
            {
                // The cast throws if the skin builds anything other than an ImageSprite.
                buttonSprite = (ImageSprite)Skin.BuildSkin(button, instanceResolver, allocatedResources);
            }

            // A state manager is made only when it has something to run; with no skin, no sound
            // and no click playbacks, the slider gets none.
            if (buttonSprite != null || playback != null || clickPlaybacks != null)
            {
                // Create state manager to run all playbacks collected during this method
                // on proper state of Control. For example, AnimationPlayback and SoundPlayback
                // will be triggered when the state of button changes to CommonVisualState.Normal and
                // when it changes to CommonVisualState.Down, the click playbacks will run too.
                var stateManager = CreateStateManager(buttonSprite, playback, clickPlaybacks);

                // But how the state manager can know when the Control's state changes, as CommonVisualState
                // is defined in an extension namespace (CYVEREX.Framework.UI.Managers)? Let's handle that
                // with a simple one-way binding that passes value changes in target to source.
                stateManager.SetBinding(
                    StateManager<CommonVisualState>.StateProperty,
                    button,
                    Control.StateProperty);

                // The state manager is both attached to the slider and listed for disposal with
                // the other resources.
                button.Functionalities.Add(stateManager);
                allocatedResources.Add(stateManager);
            }

            return allocatedResources;
        }

        /// <summary>
        /// Create default state manager based on standard skin.
        /// </summary>
        [NotNull]
        [CanBeNull]
        private static StateManager<CommonVisualState> CreateStateManager(ImageSprite? sprite, SoundPlayback? buttonClickedSoundPlayback, IEnumerable<IPlayback>? clickPlaybacks)
        {
            // Each visual state maps to one playback sequence; a state with an empty sequence is
            // never registered.
            var stateManager = new StateManager<CommonVisualState>();

            // Create state sequence for CommonVisualState.Normal state
            // containing any playbacks that should trigger
            // when button.State = CommonVisualState.Normal
            var normalSequence = new List<IPlayback>();

            // Create state sequence for CommonVisualState.Down state.
            var downSequence = new List<IPlayback>();

            if (sprite != null)
            {
                // We need to fetch proper state name for normal state from sprite.
                var normalStateName = sprite.CurrentStateName;
                // If the sprite has no "Normal" state, the animation keeps the sprite's current
                // state, so going back to Normal leaves the visuals unchanged.
                if (sprite.States.Any(state => state.Name == "Normal"))
                {
                    normalStateName = "Normal";
                }

                // Playback changes the state of sprite to this state when it runs.
                normalSequence.Add(new AnimationPlayback(normalStateName) { Sprite = sprite });

                // The fallback here is the same current state name as for Normal, so a sprite with
                // neither "Normal" nor "Down" gives both sequences the same animation.
                var downStateName = sprite.CurrentStateName;
                if (sprite.States.Any(state => state.Name == "Down"))
                {
                    downStateName = "Down";
                }

                // Same as above but with different state name.
                downSequence.Add(new AnimationPlayback(downStateName) { Sprite = sprite });
            }

            // Add click sound.
            if (buttonClickedSoundPlayback != null)
            {
                // The click sound goes into the Normal sequence, so it sounds when the press is
                // released, as the state returns to Normal.
                normalSequence.Add(buttonClickedSoundPlayback);
            }

            // Add click playbacks
            if (clickPlaybacks != null)
            {
                // Click playbacks run in the Down sequence, after the Down animation when a sprite
                // exists.
                downSequence.AddRange(clickPlaybacks);
            }

            // And register them into the state manager to be run when button visual state changes.
            if (normalSequence.Any())
            {
                // Skipping empty lists keeps states with nothing to run out of the state manager.
                stateManager.RegisterNewStateSequence(CommonVisualState.Normal, normalSequence);
            }

            if (downSequence.Any())
            {
                stateManager.RegisterNewStateSequence(CommonVisualState.Down, downSequence);
            }

            return stateManager;
        }
    }
}
