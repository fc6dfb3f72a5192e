using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.UI.Controls;

using static CSLib.Net.Diagnostics.Validate;

namespace CYVEREX.Framework.UI.Skins
{
    /// <summary>
    /// The skin based on static image.
    /// </summary>
    public class TextureSkin : SkinBase
    {
        private string _path;

        /// <summary>
        /// Gets or sets the path of a texture that loaded from content service.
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
        /// Creates skin and bind it to the control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="instanceResolver">The instance resolver.</param>
        /// <returns>The instance of skin.</returns>
        public override Sprite BuildSkin(Control control, IInstanceResolver instanceResolver, ICollection<IDisposable> disposables)
        {
            if (string.IsNullOrEmpty(Path))
                return null;
            var contentService = instanceResolver.Resolve<IContentService>();
            var texture = contentService.Load<Texture>(Path);

            var sprite = instanceResolver.Resolve<ImageSprite, Texture>(texture);
            // SkinSprite is set before binding, so the control holds the sprite even before it
            // follows the control.
            control.SkinSprite = sprite;

            BindSprite(sprite, control, disposables);
            sprite.PlayAnimation();

            // The control size is taken from the sprite's current frame times its scale,
            // overwriting any size set earlier.
            var state = sprite.CurrentState;
            control.Size = new Vector2(state.FrameWidth * state.Scale.X, state.FrameHeight * state.Scale.Y);

            return sprite;
        }
    }
}
