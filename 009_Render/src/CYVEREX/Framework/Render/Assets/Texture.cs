/*
 * Wraps a loaded Texture2D as a content asset and exposes its format, size, mip level count, name
 * and tag as read-only properties, each read straight from the wrapped resource on every access.
 */
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Content;

namespace CYVEREX.Framework.Render.Assets
{
    public sealed class Texture : CYVEREX.Framework.Content.Asset<Texture2D>
    {
        internal Texture([NotNull] Texture2D texture, [CanBeNull] string fileName, [CanBeNull] IContentManager contentManager)
            : base(texture, fileName, contentManager)
        {
        }

        public SurfaceFormat Format => Resource.Format;

        public int Height => GetTexture2D().Height;

        public int LevelCount => Resource.LevelCount;

        public string Name => Resource.Name;

        /// <summary>
        /// Builds a new rectangle at the origin on each call; for example, a 256x128 texture gives
        /// (0, 0, 256, 128).
        /// </summary>
        public Rectangle Rectangle => new Rectangle(0, 0, Width, Height);

        public object Tag => Resource.Tag;

        public int Width => GetTexture2D().Width;

        internal Texture2D GetTexture2D()
        {
            return Resource;
        }
    }
}
