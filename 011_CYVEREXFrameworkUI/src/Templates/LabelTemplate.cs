using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.UI.Controls;

namespace CYVEREX.Framework.UI.Templates
{
    /// <summary>
    /// Defines a template for the <see cref="Label"/> <see cref="Control"/>.
    /// </summary>
    public sealed class LabelTemplate : ControlTemplate<Label>
    {
        private bool _AutoSize = true;
        private Color _Color = Color.White;

        /// <summary>
        /// Gets or sets the value indicating whether the <see cref="Control"/> automatically detects its size according to its content.
        /// </summary>
        public bool AutoSize
        {
            get
            {
                return _AutoSize;
            }
            [UsedImplicitly]
            set
            {
                _AutoSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the base color of the <see cref="Control"/> and its children.
        /// </summary>
        public Color Color
        {
            get
            {
                return _Color;
            }
            [UsedImplicitly]
            set
            {
                _Color = value;
            }
        }

        /// <inheritdoc />
        protected override IEnumerable<IDisposable> BuildGameObject(Label label, IInstanceResolver instanceResolver)
        {
            // Copies the template's settings onto the label before the skin is built and bound.
            label.AutoSize = this.AutoSize;
            label.Color = this.Color;

            List<IDisposable> disposables = new List<IDisposable>();
            
            // The sprite that Skin.BuildSkin returns is treated as the label's text sprite, which
            // receives the text and colour bindings.
            Sprite textSprite = this.Skin.BuildSkin(label, instanceResolver, disposables);

            textSprite.SetBinding(TextSprite.TextProperty, label, Label.TextProperty);
            textSprite.SetBinding(TextSprite.ColorProperty, label, Label.ColorProperty);
            
            // This binding runs the other way from the two above: the label's TextSize follows the
            // measured size of the sprite.
            label.SetBinding(Label.TextSizeProperty, textSprite, TextSprite.SizeProperty);

            return disposables;
        }
    }
}
