using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Templates;

using static CSLib.Net.Diagnostics.Validate;

namespace CYVEREX.Framework.UI.Skins
{
    /// <summary>
    /// Provides skin for a slider control.
    /// </summary>
    public class SliderSkin : SkinBase
    {
        private string _path;

        private Vector2 _size;

        /// <summary>
        /// Initializes a new instance of the <see cref="SliderSkin"/> class with no sheet.
        /// </summary>
        public SliderSkin()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SliderSkin"/> class.
        /// </summary>
        /// <param name="path">The path of the sprite sheet.</param>
        /// <param name="width">The width of the slider.</param>
        /// <param name="height">The height of the slider.</param>
        public SliderSkin([NotNull] string path, int width, int height)
        {
            _path = path;
            _size = new Vector2(width, height);
        }

        /// <summary>
        /// Gets or sets the path of a texture.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path
        {
            get => _path;
            [UsedImplicitly]
            set => _path = value;
        }

        /// <summary>
        /// Gets or sets the skin size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public Vector2 Size
        {
            get => _size;
            [UsedImplicitly]
            set => _size = value;
        }

        /// <summary>
        /// Generates skin and bind it to the control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="instanceResolver">The instance resolver.</param>
        /// <returns>The instance of skin.</returns>
        public override Sprite BuildSkin(Control control, IInstanceResolver instanceResolver,
            ICollection<IDisposable> disposables)
        {
            // Without a path the control gets no visual and its Size is left untouched.
            if (string.IsNullOrEmpty(Path))
                return null;
            control.Size = Size;

            // The outer contour is centred horizontally and holds the track sprite; the inner
            // contour holds the movable button sprite.
            var outContour = new CanvasTemplate().Build(instanceResolver);

            control.Children.Add(outContour);
            disposables.Add(outContour);

            outContour.Size = Size;
            outContour.HorizontalAlignment = Alignment.Center;

            // The track frame is one eighth wider than Size.X, with each part truncated
            // separately. Example: Size.X 100 gives 100 + 12 = 112.
            var outContourSprite = new CanvasTemplate
            {
                Skin = new SpriteSheetSkin(Path, Sprites.Button,
                    (int)Size.X + (int)(Size.X / 8),
                    (int)Size.Y)
            }.Build(instanceResolver);

            outContour.Children.Add(outContourSprite);
            disposables.Add(outContourSprite);

            var innerContour = new CanvasTemplate().Build(instanceResolver);

            innerContour.Size = Size;
            // The inner contour is left-aligned so that the margin bound from Shift moves the
            // button from the left edge.
            innerContour.VerticalAlignment = Alignment.Center;
            innerContour.HorizontalAlignment = Alignment.Left;

            outContour.Children.Add(innerContour);
            disposables.Add(innerContour);

            var innerContourSprite = new CanvasTemplate
            {
                Skin = new SpriteSheetSkin(Path)
            }.Build(instanceResolver);

            innerContour.Children.Add(innerContourSprite);
            disposables.Add(innerContourSprite);

            var slider = control as Slider;
            if (slider != null)
            {
                // The Shift binding drives the button position, and the button's measured size
                // flows back into the slider as ButtonSize; both apply only when the control is a
                // Slider.
                innerContourSprite.SetBinding(Control.MarginProperty, slider, Slider.ShiftProperty);
                slider.SetBinding(Slider.ButtonSizeProperty, innerContourSprite, Control.ActualSizeProperty);
            }

            // Returns the button sprite rather than the track sprite; every created child has
            // already been added to the disposables.
            return innerContourSprite.SkinSprite;
        }
    }
}
