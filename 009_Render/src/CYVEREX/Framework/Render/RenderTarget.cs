using Microsoft.Xna.Framework.Graphics;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render
{
    /// <summary>
    /// Represents a render target.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public abstract class RenderTarget
    {
        /// <summary>
        /// Derived targets read the device through this service each time, because the device may
        /// not exist yet when a target is constructed.
        /// </summary>
        [NotNull]
        private readonly IGraphicsDeviceService graphicsDeviceService;

        /// <summary>
        /// Initialized a new instance of the <see cref="RenderTarget"/> class.
        /// </summary>
        /// <param name="graphicsDeviceService">The graphics device service.</param>
        protected RenderTarget([NotNull] IGraphicsDeviceService graphicsDeviceService)
        {
            this.graphicsDeviceService = graphicsDeviceService;
        }

        /// <summary>
        /// Gets the height of the render target.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public abstract int Height { get; }

        /// <summary>
        /// Gets the width of the render target.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public abstract int Width { get; }

        /// <summary>
        /// Gets the graphics device service.
        /// </summary>
        /// <value>
        /// The graphics device service.
        /// </value>
        [NotNull]
        protected IGraphicsDeviceService GraphicsDeviceService => graphicsDeviceService;

        /// <summary>
        /// Gets the render target binding.
        /// </summary>
        /// <value>
        /// The render target binding.
        /// </value>
        [CanBeNull]
        protected internal abstract RenderTargetBinding? Binding { get; }
    }
}
