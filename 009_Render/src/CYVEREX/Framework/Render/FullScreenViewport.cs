/*
 * Sizes the viewport to cover the first render target in the sequence from its top-left corner; an
 * empty sequence makes First throw InvalidOperationException.
 */
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render
{
    public sealed class FullScreenViewport : Viewport
    {
        protected internal override void Update(
            [NotNull] IEnumerable<RenderTarget> renderTargets) {
            X = 0;
            Y = 0;

            RenderTarget renderTarget = renderTargets.First();

            Width = renderTarget.Width;
            Height = renderTarget.Height;
        }
    }
}
