/*
 * Builds the 46 by 46 pixel control for one Box: a clickable background, plus a product icon and a
 * vertical progress bar nested inside it when the box is not empty. Box must be set before the
 * template is built, since every step reads it. The bar follows the box through bindings, but the
 * background skin and whether the icon and bar exist are decided once per build; nothing here
 * rebuilds them when the box later empties. Clicking the background asks the box to empty itself.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot
{
    using System;
    using System.Collections.Generic;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.DependencyInjection;
    using CYVEREX.Framework.Templates;
    using CYVEREX.Framework.UI;
    using CYVEREX.Framework.UI.Controls;
    using CYVEREX.Framework.UI.Skins;
    using CYVEREX.Framework.UI.Templates;

    /// <summary>
    /// Represent box template.
    /// </summary>
    public class BoxTemplate : GameObjectTemplate<Control>
    {
        /// <summary>
        /// Gets or sets <see cref="Box"/>.
        /// </summary>
        private Box box;

        /// <summary>
        /// Gets or sets Box.
        /// </summary>
        public Box Box
        {
            get { return this.box; }
            set { this.box = value; }
        }

        /// <summary>
        /// Builds game object.
        /// </summary>
        /// <param name="gameObject">Game object.</param>
        /// <param name="instanceResolver">Instance resolver.</param>
        /// <returns>Objects to dispose after using.</returns>
        protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
        {
            // Every control created below goes into this list, which is returned so the caller can
            // dispose them after use.
            List<IDisposable> disposableObjects = new List<IDisposable>();

            gameObject.Size = new Vector2(46f, 46f);

            // The empty and filled states use different sprite sheet names from StringTable, and
            // the choice is fixed at build time.
            var skin = new SpriteSheetSkin(this.Box.IsEmpty() ? StringTable.GetString(-144775447) : StringTable.GetString(-144775533));

            var boxBackgroundTemplate = new ButtonTemplate { Skin = skin };
            var boxBackground = boxBackgroundTemplate.Build(instanceResolver);
            boxBackground.Click += this.HandleBoxBackgroundClick;
            boxBackground.Size = new Vector2(46f, 46f);
            disposableObjects.Add(boxBackground);
            gameObject.Children.Add(boxBackground);

            // An empty box gets only the background: no icon and no progress bar are created or
            // returned.
            if (!this.Box.IsEmpty())
            {
                string productSpriteSheet =
                    ProductDescriptions.GetProductProperties(this.Box.ProductType).SpriteSheetFileName;

                var productIconTemplate = new CanvasTemplate { Skin = new SpriteSheetSkin(productSpriteSheet, StringTable.GetString(-144775550)) };

                var productIcon = productIconTemplate.Build(instanceResolver);

                productIcon.Name = productSpriteSheet;
                productIcon.Scale = new Vector2(0.9f, 0.9f);
                // Centres the scaled icon in a 44-pixel square: for a frame 40 pixels wide at
                // sprite scale 1, the left margin is (44 - 0.9 * 1 * 40) / 2 = 4; the top margin
                // is worked out the same way from the frame height.
                productIcon.Margin = new Thickness((44f - (0.9f * productIcon.SkinSprite.CurrentState.Scale.X * productIcon.SkinSprite.CurrentState.FrameWidth)) / 2, (44f - (0.9f * productIcon.SkinSprite.CurrentState.Scale.Y * productIcon.SkinSprite.CurrentState.FrameHeight)) / 2, 0.0f, 0.0f);

                disposableObjects.Add(productIcon);
                boxBackground.Children.Add(productIcon);

                var progressBarTemplate = new ProgressBarTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144775487)) };

                var progressBar = progressBarTemplate.Build<ProgressBar>(instanceResolver);

                progressBar.IsVertical = true;
                progressBar.Scale = new Vector2(1f, 1f);
                // The first margin value, 44, is the same width used to centre the icon, so the
                // bar sits beside the icon area.
                progressBar.Margin = new Thickness(44f, 0f);
                // Maximum and current progress are bound to the box, so the bar tracks its
                // MaximumValue and Value without a rebuild.
                progressBar.SetBinding(ProgressBar.MaximumProgressValueProperty, this.Box, Box.MaximumValueProperty);
                progressBar.SetBinding(ProgressBar.ProgressProperty, this.Box, Box.ValueProperty);

                disposableObjects.Add(progressBar);
                boxBackground.Children.Add(progressBar);
            }

            return disposableObjects;
        }

        /// <summary>
        /// Handles click event of box background.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleBoxBackgroundClick(object sender, EventArgs e)
        {
            // Emptying the box is the whole response to a click; the template does not change its
            // own children here.
            this.Box.DoEmpty();
        }
    }
}
