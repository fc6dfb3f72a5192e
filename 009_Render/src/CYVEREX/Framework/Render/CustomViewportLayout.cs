/*
 * Builds a viewport layout from a caller-supplied sequence, adding each viewport to the inherited
 * collection in enumeration order.
 */
using System.Collections.Generic;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render
{
    public sealed class CustomViewportLayout : ViewportLayout
    {
        public CustomViewportLayout([NotNull] IEnumerable<Viewport> viewports)
        {
            foreach (Viewport viewport in viewports)
            {
                ViewportsCollection.Add(viewport);
            }
        }
    }
}
