/*
 * Extends the standard button template with two extra sprites on every build button. One is an
 * icon from the sheet named by IconSkin, shown in its Shadow state. The other is a shared
 * background from a fixed sheet, shown in its UniversalBuilding state. Both are added to the
 * button's functionalities and bound to its position, layer, rotation, scale and visibility, so
 * they follow the button with no further code. They are returned along with the base template's
 * disposables, so they are released together.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Xna.Framework;

    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.Content;
    using CYVEREX.Framework.DependencyInjection;
    using CYVEREX.Framework.Hierarchy;
    using CYVEREX.Framework.Render;
    using CYVEREX.Framework.Render.Assets;
    using CYVEREX.Framework.UI.Controls;
    using CYVEREX.Framework.UI.Templates;

    public class BuildButtonTemplate : ButtonTemplate
    {
        #region Constants and Fields

        /// <summary>
        /// Added to the button's layer depth for both sprites, so a button depth of 0.5 puts them
        /// at 0.51.
        /// </summary>
        private const float ImageShadowOffset = 0.01f;

        #endregion Constants and Fields

        #region Public Properties

        /// <summary>
        /// Read each time a button is built and passed unchanged to the content loader as the icon
        /// sheet's asset name.
        /// </summary>
        public string IconSkin { get; set; }

        #endregion

        #region Methods

        protected override IEnumerable<IDisposable> BuildGameObject(Button button, IInstanceResolver instanceResolver)
        {
            var contentService = instanceResolver.Resolve<IContentService>();
            var disposables = base.BuildGameObject(button, instanceResolver).ToList();

            var imageSpriteSheet = contentService.Load<SpriteSheet>(this.IconSkin);
            var image = instanceResolver.Resolve<ImageSprite, SpriteSheet>(imageSpriteSheet);
            image.CurrentStateName = "Shadow";
            button.Functionalities.Add(image);
            disposables.Add(image);
            image.SetBinding(Sprite.PositionProperty, button, Control.ActualPositionProperty);
            image.SetBinding(Sprite.LayerIdProperty, button, Control.LayerIdProperty);
            image.SetBinding(Sprite.LayerDepthProperty, button, Control.LayerDepthProperty, (float depth) => depth + ImageShadowOffset);
            image.SetBinding(Sprite.RotationProperty, button, Control.RotationProperty);
            image.SetBinding(Sprite.ScaleProperty, button, Control.ScaleProperty);
            image.SetBinding(Drawable.VisibilityProperty, button, Control.ActualVisibilityProperty);

            var backgroundSpriteSheet = contentService.Load<SpriteSheet>("UI/Build_menu_icon");
            var background = instanceResolver.Resolve<ImageSprite, SpriteSheet>(backgroundSpriteSheet);
            background.CurrentStateName = "UniversalBuilding";
            button.Functionalities.Add(background);
            disposables.Add(background);
            // The background is offset from the button's position by -17 on X and +36 on Y, so a
            // button at (100, 50) puts it at (83, 86).
            background.SetBinding(
                Sprite.PositionProperty, 
                button, 
                Control.ActualPositionProperty, 
                (Vector2 position) => new Vector2(position.X - 17.0f, position.Y + 36.0f));
            background.SetBinding(Sprite.LayerIdProperty, button, Control.LayerIdProperty);
            background.SetBinding(Sprite.LayerDepthProperty, button, Control.LayerDepthProperty, (float depth) => depth + ImageShadowOffset);
            background.SetBinding(Sprite.RotationProperty, button, Control.RotationProperty);
            background.SetBinding(Sprite.ScaleProperty, button, Control.ScaleProperty);
            background.SetBinding(Drawable.VisibilityProperty, button, Control.ActualVisibilityProperty);

            // Includes the base template's disposables, so disposing this list also releases what
            // the base built.
            return disposables;
        }

        #endregion Methods
    }
}
