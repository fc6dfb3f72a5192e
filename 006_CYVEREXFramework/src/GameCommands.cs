/*
 * Defines two shared routed commands with waterfall routing: intersection handling reaches only
 * the target object, while updates, carrying the GameTime, reach the object and all its
 * descendants.
 */
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework
{
    public static class GameCommands
    {
        public static readonly RoutedCommand<GameObject> HandleIntersectionCommand =
            new RoutedCommand<GameObject>("HandleIntersectionCommand", typeof(GameCommands),
                CommandRoutingStrategy.Waterfall, HierarchyRange.Self);

        public static readonly RoutedCommand<GameTime> UpdateCommand =
            new RoutedCommand<GameTime>("UpdateCommand", typeof(GameCommands), CommandRoutingStrategy.Waterfall,
                HierarchyRange.SelfAndDescendants);
    }
}
