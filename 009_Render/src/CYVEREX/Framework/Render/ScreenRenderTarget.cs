#region using
using Microsoft.Xna.Framework.Graphics;
using CSLib.Net.Annotations;
#endregion

namespace CYVEREX.Framework.Render
{
    /// <summary>
    /// Represents a screen render target.
    /// </summary>
    public sealed partial class ScreenRenderTarget : RenderTarget
    {
        /// <summary>
        /// Gets the height of the render target.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public override int Height
        {
            get
            {
                // Before the device exists, the size reads as zero rather than failing.
                if (GetPresentationParameters() == null)
                {
                    return 0;
                }

                return GetPresentationParameters().BackBufferHeight;
            }
        }

        /// <summary>
        /// Gets the width of the render target.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public override int Width
        {
            get
            {
                if (GetPresentationParameters() == null)
                {
                    return 0;
                }

                return GetPresentationParameters().BackBufferWidth;
            }
        }

        /// <summary>
        /// Gets the render target binding.
        /// </summary>
        /// <value>
        /// The render target binding.
        /// </value>
        protected internal override RenderTargetBinding? Binding => null;

        /// <summary>
        /// This returns null until the service has a graphics device. It is queried on every size
        /// read, so the sizes always follow the current back buffer.
        /// </summary>
        [CanBeNull]
        private PresentationParameters GetPresentationParameters()
        {
            if (GraphicsDeviceService.GraphicsDevice == null)
            {
                return null;
            }

            return GraphicsDeviceService.GraphicsDevice.PresentationParameters;
        }
    }
}
