/*
 * Describes a routed event: its name, how it travels, over which part of the hierarchy, the
 * expected handler type and the type that owns it. Instances can only be made through Register,
 * which also records each one in a static registry shared by all routed events, under its owner
 * type.
 */
using CYVEREX.Framework.Extensions;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;
using System;

namespace CYVEREX.Framework.Events
{
    public sealed class RoutedEvent : RegistryItem
    {
        private readonly Type _handlerType;

        private readonly string _name;

        private readonly HierarchyRange _range;

        private readonly EventRoutingStrategy _routingStrategy;

        /// <summary>
        /// Not readonly because SetOwnerType lets code in this assembly reassign the owner after
        /// registration.
        /// </summary>
        private Type _ownerType;

        private RoutedEvent([NotNull] string name, EventRoutingStrategy routingStrategy,
            HierarchyRange range, [NotNull] Type handlerType, [NotNull] Type ownerType)
        {
            _name = name;
            _routingStrategy = routingStrategy;
            _range = range;
            _handlerType = handlerType;
            _ownerType = ownerType;
        }

        private static readonly ItemRegistry<RoutedEvent, GameEntity> Registry =
            new ItemRegistry<RoutedEvent, GameEntity>();

        public Type HandlerType
        {
            get { return _handlerType; }
        }

        public override string Name
        {
            get { return _name; }
        }

        public override Type OwnerType
        {
            get { return _ownerType; }
        }

        internal override void SetOwnerType(Type ownerType)
        {
            _ownerType = ownerType;
        }

        public HierarchyRange Range
        {
            get { return _range; }
        }

        public EventRoutingStrategy RoutingStrategy
        {
            get { return _routingStrategy; }
        }

        /// <summary>
        /// Construction and registration happen together, so every RoutedEvent returned here is
        /// already in Registry under ownerType.
        /// </summary>
        public static RoutedEvent Register([NotNull] string name, EventRoutingStrategy routingStrategy,
            HierarchyRange range, [NotNull] Type handlerType, [NotNull] Type ownerType)
        {
            var routedEvent = new RoutedEvent(name, routingStrategy, range, handlerType, ownerType);

            Registry.Add(routedEvent, ownerType);

            return routedEvent;
        }
    }
}
