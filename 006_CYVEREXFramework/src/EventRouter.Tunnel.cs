using System.Collections.Generic;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Events;
using CYVEREX.Framework.Hierarchy;

internal static partial class EventRouter
{
    #region Private methods

    /// <summary>
    /// Calls the handlers from the root of the entity's hierarchy down to the entity itself,
    /// stopping as soon as one marks the event handled. The first call gathers the route.
    /// </summary>
    private static void _TunnelEvent(
        [NotNull] GameEntity entity,
        [NotNull] RoutedEventArgs args,
        bool isOrigin)
    {
        if (!isOrigin)
        {
            _CallEventHandlers(entity, args);
            return;
        }

        var route = new List<GameEntity>();
        for (var current = entity; current != null; current = current.GetParent())
        {
            route.Add(current);
        }

        for (var index = route.Count - 1; index >= 0; index--)
        {
            _TunnelEvent(route[index], args, false);
            if (args.Handled)
                break;
        }
    }

    #endregion
}
