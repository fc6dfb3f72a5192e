using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;

namespace Dalvetra.FarmFrenzy2.Gameplay.Controls
{
    /// <summary>
    /// Builds the arrow of a <see cref="FailArrowModel"/>: a sprite that is shown while the model is
    /// visible, stands at the model's position and is turned by its effects. The model's owner
    /// counts its time down.
    /// </summary>
    internal sealed class FailArrowTemplate : GameObjectTemplate<Control>
    {
        /// <summary>
        /// The sprite sheet of the arrow; its origin is the arrow's tip.
        /// </summary>
        private const string ArrowSpriteSheet = "Gameplay/FailArrow";

        [NotNull]
        public FailArrowModel Model { get; set; }

        /// <summary>
        /// Gets or sets the sprite layer the arrow is drawn on.
        /// </summary>
        [NotNull]
        public object SpriteLayerId { get; set; }

        protected override IEnumerable<IDisposable> BuildGameObject([NotNull] Control gameObject, [NotNull] IInstanceResolver instanceResolver)
        {
            var disposables = new List<IDisposable>();
            var model = this.Model;

            var contentService = instanceResolver.Resolve<IContentService>();
            var arrow = instanceResolver.Resolve<ImageSprite, SpriteSheet>(contentService.Load<SpriteSheet>(ArrowSpriteSheet));
            arrow.LayerId = this.SpriteLayerId;
            arrow.LayerDepth = 1f;
            arrow.SetBinding(Sprite.PositionProperty, model, FailArrowModel.PositionProperty);
            arrow.SetBinding(Drawable.VisibilityProperty, model, FailArrowModel.IsVisibleProperty);
            arrow.PlayAnimation();
            gameObject.Functionalities.Add(arrow);
            disposables.Add(arrow);

            // The effects are a plain property of the sprite, so they are taken from the model on
            // every update.
            gameObject.SetCommandHandlers<GameTime>(GameCommands.UpdateCommand, (object sender, ExecutedEventArgs<GameTime> e) => arrow.Effects = model.Effects);

            return disposables;
        }
    }
}
