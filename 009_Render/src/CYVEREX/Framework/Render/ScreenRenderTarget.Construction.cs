using Microsoft.Xna.Framework.Graphics;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render
{
    public sealed partial class ScreenRenderTarget
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenRenderTarget"/> class, drawing to the
        /// back buffer of the given service's device.
        /// </summary>
        /// <param name="graphicsDeviceService">The graphics device service.</param>
        public ScreenRenderTarget([NotNull] IGraphicsDeviceService graphicsDeviceService)
            : base(graphicsDeviceService)
        {
        }
    }
}
