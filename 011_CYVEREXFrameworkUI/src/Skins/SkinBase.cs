using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.UI.Controls;

namespace CYVEREX.Framework.UI.Skins
{
    /// <summary>
    /// Provides elementary control visual.
    /// </summary>
    public abstract class SkinBase
    {
        private float _layerDepthOffset;

        /// <summary>
        /// Generates skin and bind it to the control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="instanceResolver">The instance resolver.</param>
        /// <returns>The instance of skin.</returns>
        public abstract Sprite BuildSkin(Control control, IInstanceResolver instanceResolver, ICollection<IDisposable> disposables);

        /// <summary>
        /// Gets or sets the layer depth offset.
        /// </summary>
        /// <value>
        /// The layer depth offset.
        /// </value>
        public float LayerDepthOffset
        {
            get => _layerDepthOffset;
            [UsedImplicitly]
            set => _layerDepthOffset = value;
        }

        /// <summary>
        /// Attaches the sprite as a functionality of the control and makes the sprite follow the
        /// control's position, layer, rotation, scale and visibility.
        /// </summary>
        protected static void BindSprite(Sprite sprite, GameObject control, ICollection<IDisposable> disposables,
            float layerDepthOffset)
        {
            control.Functionalities.Add(sprite);

            // The sprite is added to the disposables, so whoever owns that collection ends its
            // lifetime.
            var disposable = sprite;
            if (disposable != null)
                disposables.Add(disposable);

            sprite.SetBinding(Sprite.PositionProperty, control, Control.ActualPositionProperty);
            sprite.SetBinding(Sprite.LayerIdProperty, control, Control.LayerIdProperty);
            // The offset is added on every update of the control depth, so the sprite stays drawn
            // at a fixed distance from the control's depth. Example: depth 0.5 with offset 0.01
            // gives 0.51.
            sprite.SetBinding(Sprite.LayerDepthProperty, control, Control.LayerDepthProperty,
                e => e + layerDepthOffset);
            sprite.SetBinding(Sprite.RotationProperty, control, Control.RotationProperty);
            sprite.SetBinding(Sprite.ScaleProperty, control, Control.ScaleProperty);
            sprite.SetBinding(Drawable.VisibilityProperty, control, Control.ActualVisibilityProperty);
        }

        /// <summary>
        /// Binds the sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="control">The control.</param>
        protected void BindSprite(Sprite sprite, GameObject control, ICollection<IDisposable> disposables)
        {
            // Uses the offset value at bind time; later changes to LayerDepthOffset do not reach
            // sprites that are already bound.
            BindSprite(sprite, control, disposables, LayerDepthOffset);
        }
    }
}
