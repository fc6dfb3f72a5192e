using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render
{
    /// <summary>
    /// Defines a render pass.
    /// </summary>
    public sealed class RenderPass
    {
        /// <summary>
        /// This list is copied once in the constructor, so later changes to the source sequence
        /// never reach the pass.
        /// </summary>
        [NotNull]
        private readonly List<RenderTarget> renderTargetList;
        private bool isFullScreen;
        private bool enabled;

        [CanBeNull]
        private ReadOnlyCollection<RenderTarget> renderTargets;

        [CanBeNull]
        private ViewportLayout viewportLayout;

        /// <summary>
        /// Bindings stay null for a screen-only pass, because the constructor returns before
        /// setting them.
        /// </summary>
        [CanBeNull]
        private RenderTargetBinding[] bindings;

        /// <summary>
        /// Initialized a new instance of the <see cref="RenderPass"/> class.
        /// </summary>
        /// <param name="renderTargets">The render targets.</param>
        /// <param name="viewportLayout">The viewport layout.</param>
        public RenderPass(
            [NotNull] IEnumerable<RenderTarget> renderTargets, 
            [NotNull] ViewportLayout viewportLayout)
        {
            // The sequence is materialized once. A lazy source is therefore enumerated only here.
            renderTargetList = renderTargets.ToList();
           SetViewportLayout(viewportLayout);
           SetRenderTargets(new ReadOnlyCollection<RenderTarget>(renderTargetList));

            // A pass whose only target is a screen target draws to the back buffer and needs no
            // bindings.
            if ((renderTargetList.Count == 1) && (renderTargetList[0] is ScreenRenderTarget))
            {
                IsFullScreen = true;  
                return;
            }

            // Targets without a binding, such as the screen, are skipped. A mixed list therefore
            // binds only its off-screen targets.
            SetBindings(renderTargetList.Where(x => x.Binding.HasValue).Select(x => x.Binding.GetValueOrDefault()).ToArray());
        }

        /// <summary>
        /// Gets a value indicating whether this instance is full screen.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is full screen; otherwise, <c>false</c>.
        /// </value>
        [UsedImplicitly]
        public bool IsFullScreen
        {
            get { return isFullScreen; }

            set { isFullScreen = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="RenderPass"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        [UsedImplicitly]
        public bool Enabled
        {
            get { return enabled; }

            set { enabled = value; }
        }

        /// <summary>
        /// Gets the render targets.
        /// </summary>
        /// <value>
        /// The render targets.
        /// </value>
        [UsedImplicitly]
        [NotNull]
        public ReadOnlyCollection<RenderTarget> RenderTargets => renderTargets;

        private void SetRenderTargets(ReadOnlyCollection<RenderTarget> value)
        {
            renderTargets = value;
        }

        /// <summary>
        /// Gets the viewport layout.
        /// </summary>
        /// <value>
        /// The viewport layout.
        /// </value>
        [NotNull]
        public ViewportLayout ViewportLayout => viewportLayout;

        private void SetViewportLayout(ViewportLayout value)
        {
            viewportLayout = value;
        }

        /// <summary>
        /// This returns null for a full-screen pass, so callers must handle that case.
        /// </summary>
        internal RenderTargetBinding[] GetBindings()
        {
            return bindings;
        }

        private void SetBindings(RenderTargetBinding[] value)
        {
            bindings = value;
        }

        /// <summary>
        /// The layout is applied to all targets, including any that have no binding.
        /// </summary>
        internal void ApplyViewportLayout()
        {
            ViewportLayout.UpdateViewports(RenderTargets);
        }
    }
}
