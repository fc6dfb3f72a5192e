/*
 * Builds the on-screen marker for one level goal: an icon sprite, a centred counter label bound to
 * the goal's current amount, and a sound tied to the goal's completion flag. BuildGameObject
 * creates each piece through the instance resolver and content service and attaches it to the
 * given control. It collects every created disposable in one list, which it returns and which
 * AddSound also appends to. PositionNumber places the marker in a row of slots 46 pixels apart,
 * counted from x = 640.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

using Canvas = CYVEREX.Framework.UI.Controls.Canvas;
using CanvasTemplate = CYVEREX.Framework.UI.Templates.CanvasTemplate;
using Label = CYVEREX.Framework.UI.Controls.Label;
using LabelTemplate = CYVEREX.Framework.UI.Templates.LabelTemplate;
using Sprite = CYVEREX.Framework.Render.Sprite;

#endregion

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
    public class GoalTemplate : GameObjectTemplate<Control>
    {
        #region Properties

        /// <summary>
        /// Goal whose icon name, current amount and completion flag drive the marker; it must be
        /// set before building.
        /// </summary>
        [NotNull]
        public LevelGoal LevelGoal { get; set; }
        
        /// <summary>
        /// Slot index in the row: each step moves both the icon and the counter 46 pixels right.
        /// </summary>
        public int PositionNumber { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Attaches a sound emitter holding the goal sound effect, plus a boolean state manager, to
        /// the game object. The manager registers a playback sequence for the true state and binds
        /// its state to the goal's IsComplete property. The emitter and the effect go into the
        /// caller's disposables list, which then owns them.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        protected static void AddSound(
            [NotNull] CYVEREX.Framework.Hierarchy.GameObject gameObject, 
            [NotNull] IInstanceResolver instanceResolver, 
            [NotNull] DependencyObject levelGoal, 
            [NotNull] IContentService contentService, 
            [NotNull] ICollection<IDisposable> disposables)
        {
            var soundEmitter = instanceResolver.Resolve<SoundEmitter>();
            disposables.Add(soundEmitter);

            var sound = contentService.Load<Sound>("game/sounds/sky_each_goal");
            var soundEffect = new SoundEffect(sound);
            soundEmitter.Children.Add(soundEffect);
            gameObject.Functionalities.Add(soundEmitter);
            disposables.Add(soundEffect);

            var stateManager = new StateManager<Boolean>();
            stateManager.RegisterNewStateSequence(
                true,
                new SoundPlayback(soundEmitter, soundEffect));
            stateManager.SetBinding(StateManager<Boolean>.StateProperty, levelGoal, LevelGoal.IsCompleteProperty);
            gameObject.Functionalities.Add(stateManager);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
        {
            var result = new List<IDisposable>();
            var contentService = instanceResolver.Resolve<IContentService>();

            // Icon
            var goalIconName = LevelGoal.GoalIconName;
            var spriteSheet = contentService.Load<SpriteSheet>(goalIconName);
            var icon = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
            // Picks the sprite-sheet state whose name equals the asset name. First throws if no
            // state matches, and this state must be set before the next line reads its frame width
            // and scale.
            icon.CurrentState = icon.States.First(state => state.Name == goalIconName);
            icon.LayerId = SpriteLayerId.UI;
            // Subtracting half the scaled frame width centres the icon on the slot column; for
            // example, a 40-pixel frame at scale 1 in slot 2 gives 640 - 20 + 92 = 712.
            var x = 640 - (icon.CurrentState.FrameWidth * icon.CurrentState.Scale.X / 2) + PositionNumber * 46;
            icon.Position = new Vector2(x, 387);
            icon.LayerDepth = 0.99f;

            
            var canvasTemplate = new CanvasTemplate();
            var countArea = canvasTemplate.Build(instanceResolver);
            // The 42-wide box starts 21 pixels left of the slot column, so slot 2 spans 711 to 753
            // and shares the icon's centre of 732; slots 46 apart leave 4 pixels between boxes.
            countArea.Position = new Vector2(640 + (PositionNumber * 46) - 21, 427);
            countArea.Size = new Vector2(42, 17);
            countArea.HorizontalAlignment = Alignment.Center;
            countArea.VerticalAlignment = Alignment.Center;
            gameObject.Children.Add(countArea);
            result.Add(countArea);

            // Текст
            var labelTemplate = new LabelTemplate { Skin = new FontSkin("font_gole_counter") };
            Label label = labelTemplate.Build<Label>(instanceResolver);

            label.Color = new Color(254, 255, 164);
            label.AutoSize = true;
            label.LayerId = SpriteLayerId.UI;
            label.LayerDepth = 1f;
            label.MaxSize = new Vector2(42, float.NaN);
            // The goal's CurrentAmount feeds the converter input, the converter appends the
            // integer to a string builder, and its output is bound to the label text, so the
            // counter follows the amount.
            var dataContext = new ValueToStringConverter<Int32>((builder, amount) => builder.Append(amount));
            dataContext.SetBinding(ValueConverterBase<Int32, ObservableStringBuilder>.InputValueProperty, LevelGoal, LevelGoal.CurrentAmountProperty);
            label.SetBinding(Label.TextProperty, dataContext, ValueConverterBase<Int32, ObservableStringBuilder>.OutputValueProperty);
            result.Add(dataContext);

            gameObject.Functionalities.Add(icon);
            countArea.Children.Add(label);
            result.Add(label);
            result.Add(icon);

            // Runs last so the emitter, effect and state manager land in the same list that is
            // returned.
            AddSound(gameObject, instanceResolver, LevelGoal, contentService, result);

            return result;
        }

        #endregion
    }
}
