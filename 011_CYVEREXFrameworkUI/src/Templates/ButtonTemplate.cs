/*
 * Builds a button's runtime parts from the template settings: an optional click sound, optional
 * extra click playbacks, the skin, and a state manager that ties them to the button's visual
 * state. BuildGameObject sets up the sound emitter and effect, picks the click playbacks from this
 * instance or from the static default, lets the skin build itself, and then passes the button's
 * SkinSprite and the playbacks to CreateStateManager. CreateStateManager maps each
 * CommonVisualState to sprite animations and adds the click playbacks to the Down state. The
 * emitter, the effect, the state manager and whatever the skin adds are returned in one list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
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
    /// Defines a default template for button <see cref="Control"/>s.
    /// </summary>
    public class ButtonTemplate : ControlTemplate<Button>
    {
        [CanBeNull]
        private string _ClickSound;
        [CanBeNull]
        private IEnumerable<IPlayback> _ClickPlaybacks;
        /// <summary>
        /// Records whether the ClickPlaybacks setter has ever run, even with null, so that
        /// BuildGameObject can tell "never set" apart from "set to null".
        /// </summary>
        private bool _ClickPlaybacksSet;

        /// <summary>
        /// Gets or sets the function that returns the default <see cref="IPlayback"/> sequence that must be executed when the <see cref="Button"/> is clicked.
        /// </summary>
        [UsedImplicitly, CanBeNull, SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
        public static Func<IEnumerable<IPlayback>> DefaultClickPlaybacks { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IPlayback"/> sequence that must be executed when the <see cref="Button"/> is clicked.
        /// </summary>
        [CanBeNull]
        public IEnumerable<IPlayback> ClickPlaybacks
        {
            get
            {
                return _ClickPlaybacks;
            }
            set
            {
                _ClickPlaybacks = value;

                // Setting null still marks the property as set. The static DefaultClickPlaybacks
                // is then ignored and the button gets no extra click playbacks.
                _ClickPlaybacksSet = true;
            }
        }

        /// <summary>
        /// Gets or sets the path of the <see cref="Sound"/> effect that must be played when the <see cref="Button"/> is clicked.
        /// </summary>
        public string ClickSound
        {
            get
            {
                return _ClickSound;
            }
            [UsedImplicitly]
            set
            {
                _ClickSound = value;
            }
        }

        /// <inheritdoc />
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed later.")]
        protected override IEnumerable<IDisposable> BuildGameObject(Button button, IInstanceResolver instanceResolver)
        {
            IContentService contentService = instanceResolver.Resolve<IContentService>();

            List<IDisposable> disposables = new List<IDisposable>();

            SoundPlayback clickedSoundPlayback = null;

            // A null or empty path skips the sound entirely, so clickedSoundPlayback stays null
            // and the Down state gets no sound.
            if (!String.IsNullOrEmpty(ClickSound))
            {
                SoundEmitter soundEmitter = instanceResolver.Resolve<SoundEmitter>();

                // The emitter is both a functionality of the button and an entry in the returned
                // disposables, so whoever disposes that list releases it.
                button.Functionalities.Add(soundEmitter);

                disposables.Add(soundEmitter);
                
                Sound sound = contentService.Load<Sound>(ClickSound);

                SoundEffect soundEffect = new SoundEffect(sound) { IsLooped = false };

                disposables.Add(soundEffect);

                // The effect becomes a child of the emitter, and SoundPlayback below refers to
                // both of them.
                soundEmitter.Children.Add(soundEffect);

                // PlayedOnStateChangesOnly is set to true, so the sound is tied to changes of the
                // button's state, which the state manager below drives.
                clickedSoundPlayback = new SoundPlayback(soundEmitter, soundEffect) { PlayedOnStateChangesOnly = true };
            }

            IEnumerable<IPlayback> clickPlaybacks = null;

            // Trace of the choice: if ClickPlaybacks was never set and a default factory exists,
            // the factory is called once per build. If it was set to a list, that list is used. If
            // it was set to null, neither branch runs and the result stays null.
            if (DefaultClickPlaybacks != null && !_ClickPlaybacksSet)
            {
                clickPlaybacks = DefaultClickPlaybacks();
            }
            else if (_ClickPlaybacksSet && _ClickPlaybacks != null)
            {
                clickPlaybacks = _ClickPlaybacks;
            }

            if (Skin != null)
            {
                Skin.BuildSkin(button, instanceResolver, disposables);
            }

            // A state manager is created only when there is something for it to drive; a button
            // with no skin, sound or playbacks gets none.
            if (Skin != null || clickedSoundPlayback != null || clickPlaybacks != null)
            {
                // button.SkinSprite is read after the skin has built and may be null;
                // CreateStateManager handles that case.
                StateManager<CommonVisualState> stateManager = CreateStateManager(button.SkinSprite, clickedSoundPlayback, clickPlaybacks);

                // The binding makes the manager follow Control.StateProperty, so each change of
                // the button's state selects the matching registered sequence.
                stateManager.SetBinding(StateManager<CommonVisualState>.StateProperty, button, Control.StateProperty);

                button.Functionalities.Add(stateManager);

                disposables.Add(stateManager);
            }

            return disposables;
        }

        /// <summary>
        /// Builds one playback list per visual state and registers only the lists that are not
        /// empty.
        /// </summary>
        [NotNull, CanBeNull]
        private static StateManager<CommonVisualState> CreateStateManager([CanBeNull] ImageSprite sprite, [CanBeNull] SoundPlayback clickSoundPlayback, [CanBeNull] IEnumerable<IPlayback> clickPlaybacks)
        {
            StateManager<CommonVisualState> stateManager = new StateManager<CommonVisualState>();

            List<IPlayback> normalStatePlaybacks = new List<IPlayback>();
            List<IPlayback> hoverStatePlaybacks = new List<IPlayback>();
            List<IPlayback> downStatePlaybacks = new List<IPlayback>();
            List<IPlayback> disabledStatePlaybacks = new List<IPlayback>();

            if (sprite != null)
            {
                // The sprite's current state at build time is the fallback for any visual state
                // that the sprite sheet does not define.
                string noneStateName = sprite.CurrentStateName;

                // Example: a sprite with only "Normal" and "Down" states maps Hover and Disabled
                // to the state it was showing when this ran.
                string normalStateName = sprite.States.Any(state => state.Name == CommonVisualState.Normal.ToString()) ? CommonVisualState.Normal.ToString() : noneStateName;
                string hoverStateName = sprite.States.Any(state => state.Name == CommonVisualState.Hover.ToString()) ? CommonVisualState.Hover.ToString() : noneStateName;
                string downStateName = sprite.States.Any(state => state.Name == CommonVisualState.Down.ToString()) ? CommonVisualState.Down.ToString() : noneStateName;
                string disabledStateName = sprite.States.Any(state => state.Name == CommonVisualState.Disabled.ToString()) ? CommonVisualState.Disabled.ToString() : noneStateName;

                normalStatePlaybacks.Add(new AnimationPlayback(normalStateName) { Sprite = sprite });
                hoverStatePlaybacks.Add(new AnimationPlayback(hoverStateName) { Sprite = sprite });
                downStatePlaybacks.Add(new AnimationPlayback(downStateName) { Sprite = sprite });
                disabledStatePlaybacks.Add(new AnimationPlayback(disabledStateName) { Sprite = sprite });
            }

            // Click playbacks go only into Down and run after its animation, in the order sound
            // first and then the extra playbacks.
            if (clickSoundPlayback != null)
            {
                downStatePlaybacks.Add(clickSoundPlayback);
            }

            if (clickPlaybacks != null)
            {
                downStatePlaybacks.AddRange(clickPlaybacks);
            }

            // Without a sprite, only Down can be non-empty, so a sound-only button registers just
            // the Down state.
            if (normalStatePlaybacks.Any())
            {
                stateManager.RegisterNewStateSequence(CommonVisualState.Normal, normalStatePlaybacks);
            }

            if (hoverStatePlaybacks.Any())
            {
                stateManager.RegisterNewStateSequence(CommonVisualState.Hover, hoverStatePlaybacks);
            }

            if (downStatePlaybacks.Any())
            {
                stateManager.RegisterNewStateSequence(CommonVisualState.Down, downStatePlaybacks);
            }

            if (disabledStatePlaybacks.Any())
            {
                stateManager.RegisterNewStateSequence(CommonVisualState.Disabled, disabledStatePlaybacks);
            }

            return stateManager;
        }
    }
}
