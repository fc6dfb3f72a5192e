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
    /// The skin based on set of images.
    /// </summary>
    public class SpriteSheetSkin : SkinBase
    {
        private string _path;
        private string _stateName;

        private Vector2 _size;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpriteSheetSkin"/> class with no sheet.
        /// </summary>
        public SpriteSheetSkin()
            : this(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpriteSheetSkin"/> class showing the
        /// sheet's default state at its natural size.
        /// </summary>
        /// <param name="path">The path of the sprite sheet.</param>
        public SpriteSheetSkin([NotNull] string path)
            : this(path, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpriteSheetSkin"/> class showing the
        /// given state at its natural size.
        /// </summary>
        /// <param name="path">The path of the sprite sheet.</param>
        /// <param name="stateName">The state to show; null for the default state.</param>
        public SpriteSheetSkin([NotNull] string path, [CanBeNull] string stateName)
        {
            _path = path;
            _stateName = stateName;
            // A NaN size keeps the control at the frame's natural size (see BuildSkin).
            _size = Measurement.NaNVector;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpriteSheetSkin"/> class showing the
        /// sheet's default state scaled to the given size.
        /// </summary>
        /// <param name="path">The path of the sprite sheet.</param>
        /// <param name="width">The width of the skin.</param>
        /// <param name="height">The height of the skin.</param>
        public SpriteSheetSkin([NotNull] string path, int width, int height)
            : this(path, null, width, height)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpriteSheetSkin"/> class showing the
        /// given state scaled to the given size.
        /// </summary>
        /// <param name="path">The path of the sprite sheet.</param>
        /// <param name="stateName">The state to show; null for the default state.</param>
        /// <param name="width">The width of the skin.</param>
        /// <param name="height">The height of the skin.</param>
        public SpriteSheetSkin([NotNull] string path, [CanBeNull] string stateName, int width, int height)
            : this(path, stateName)
        {
            _size = new Vector2(width, height);
        }

        /// <summary>
        /// Gets or sets the path of a set-of-image that loaded from content service.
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
        /// Gets or sets the current sprite state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public string StateName
        {
            get => _stateName;
            [UsedImplicitly]
            set => _stateName = value;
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
        /// Builds skin and bind it to the control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="instanceResolver">The instance resolver.</param>
        /// <returns>The instance of skin.</returns>
        public override Sprite BuildSkin(Control control, IInstanceResolver instanceResolver,
            ICollection<IDisposable> disposables)
        {
            if (string.IsNullOrEmpty(Path))
                return null;
            var contentService = instanceResolver.Resolve<IContentService>();
            var spriteSheet = contentService.Load<SpriteSheet>(Path);
            var sprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);

            // The state is chosen before reading CurrentState so that the size comes from the
            // frame of that state.
            if (!string.IsNullOrEmpty(StateName))
                sprite.CurrentStateName = StateName;

            var spriteState = sprite.CurrentState;

            // The natural size is the frame size times the state scale. Example: a 32x16 frame at
            // scale 2 gives 64x32.
            var size = new Vector2(spriteState.FrameWidth * spriteState.Scale.X,
                spriteState.FrameHeight * spriteState.Scale.Y);

            control.Size = size;
            // When Size is fully set, the control is scaled so the frame fills Size. Example: Size
            // 128x32 over 64x32 gives scale (2,1). A NaN component keeps the natural scale.
            if (!Measurement.IsInvalid(Size))
                control.Scale = Size / size;

            control.SkinSprite = sprite;

            BindSprite(sprite, control, disposables);

            // Animation starts after binding so that the first frame already follows the control's
            // position and visibility.
            sprite.PlayAnimation();

            return sprite;
        }
    }
}
