/*
 * Delivers a routed event from an entity according to the event's routing strategy: directly to
 * that entity, bubbling up through its parents, or tunnelling; a strategy outside these three
 * delivers nothing.
 */
using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework;
using CYVEREX.Framework.Events;
using CYVEREX.Framework.Hierarchy;

internal static partial class EventRouter
{
    #region Public methods

    internal static void RaiseEvent(
        [NotNull] GameEntity entity,
        [NotNull] RoutedEventArgs args)
    {
        args.SetOriginalSource(entity);

        switch (args.RoutedEvent.RoutingStrategy)
        {
            case EventRoutingStrategy.Direct:

                _CallEventHandlers(entity, args);
                break;

            case EventRoutingStrategy.Bubble:

                _BubbleEvent(entity, args);
                break;

            case EventRoutingStrategy.Tunnel:

                _TunnelEvent(entity, args, true);
                break;
        }
    }

    #endregion

    #region Private methods

    private static void _BubbleEvent(
        [CanBeNull] GameEntity entity,
        [NotNull] RoutedEventArgs args)
    {
        var requestSelf = false;

        while (entity != null)
        {
            _CallEventHandlers(entity, args);
            if (args.Handled)
                break;

            if (requestSelf)
                break;

            // Range is checked only on GameObject entities: Single stops after the first
            // GameObject, while SelfAndChildren lets exactly one more parent run before stopping.
            // For component C under GameObject G under P, Single calls C and G, and
            // SelfAndChildren calls C, G and P.
            if (entity is GameObject)
            {
                if (args.RoutedEvent.Range == HierarchyRange.Single) break;
                if (args.RoutedEvent.Range == HierarchyRange.SelfAndChildren) requestSelf = true;
            }

            entity = entity.GetParent();
        }
    }

    private static void _CallEventHandlers(
        [NotNull] GameEntity entity,
        [NotNull] RoutedEventArgs args)
    {
        // Source is reset to each entity on the route, while the original source stays the entity
        // RaiseEvent started from.
        args.SetSource(entity);

        var onEvent = entity.GetRoutedEventHandler(args.RoutedEvent);
        if (onEvent != null)
        {
            onEvent(entity, args);
        }
    }

    #endregion
}
