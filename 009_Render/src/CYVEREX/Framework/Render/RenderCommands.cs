/*
 * Defines the render routed command, which carries the frame's GameTime and is broadcast downward
 * through the hierarchy from where it is raised.
 */
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Render
{
    public static class RenderCommands
    {
        public static readonly RoutedCommand<GameTime> RenderCommand = new RoutedCommand<GameTime>(
            nameof(RenderCommand), typeof(RenderCommands), CommandRoutingStrategy.BroadcastDown, HierarchyRange.Down);
    }
}
