using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.UI.Controls;

using static CSLib.Net.Diagnostics.Validate;

namespace CYVEREX.Framework.UI.Skins
{
    /// <summary>
    /// The skin based on text with defined font.
    /// </summary>
    public class FontSkin : SkinBase
    {
        private string _path;

        /// <summary>
        /// Initializes a new instance of the <see cref="FontSkin"/> class with no font.
        /// </summary>
        public FontSkin()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FontSkin"/> class.
        /// </summary>
        /// <param name="path">The path of the sprite font.</param>
        public FontSkin([NotNull] string path)
        {
            _path = path;
        }

        /// <summary>
        /// Gets or sets the path to spritefont defined in content service.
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
        /// Generates skin and bind it to the control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="instanceResolver">The instance resolver.</param>
        /// <returns>The instance of skin.</returns>
        public override Sprite BuildSkin(Control control,
            IInstanceResolver instanceResolver, ICollection<IDisposable> disposables)
        {
            // A missing path produces no visual; callers must accept null.
            if (string.IsNullOrEmpty(Path))
                return null;
            // The font is loaded through the content service, and the text sprite is created by
            // the resolver from that font.
            var contentService = instanceResolver.Resolve<IContentService>();
            var spriteFont = contentService.Load<SpriteFont>(Path);
            var sprite = instanceResolver.Resolve<TextSprite, SpriteFont>(spriteFont);
            // Binding attaches the sprite to the control and registers it for disposal along with
            // the control's other resources.
            BindSprite(sprite, control, disposables);

            return sprite;
        }
    }
}
