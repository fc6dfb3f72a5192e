using System;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Commands
{
    /// <summary>
    /// Abstract base class for commands.
    /// </summary>
    [PublicAPI]
    public abstract class RoutedCommandBase
    {
        /// <summary>
        /// All settings are fixed at construction; bindings pick their route function from them
        /// once.
        /// </summary>
        private readonly bool _breakIfHandled;
        private readonly string _name;
        private readonly Type _ownerType;
        private readonly HierarchyRange _range;
        /// <summary>
        /// For waterfall commands this works together with BreakIfHandled, which chooses between
        /// tunnel and bubble order.
        /// </summary>
        private readonly CommandRoutingStrategy _routingStrategy;

        /// <summary>
        /// Creates a command binding, using this command.
        /// </summary>
        /// <param name="owner">The game entity this command will be invoked on.</param>
        [NotNull]
        public abstract CommandBinding CreateCommandBinding([NotNull] GameEntity owner);

        /// <summary>
        /// Executes the command immediately.
        /// </summary>
        /// <param name="target">The game entity to execute the command on.</param>
        /// <returns>True, if the command was handled; false - otherwise.</returns>
        public abstract bool Execute([NotNull] GameEntity target);

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutedCommandBase"/> class.
        /// </summary>
        /// <param name="name">The name of the command.</param>
        /// <param name="ownerType">The type that is registering the command. This is typically the same type as the class on which the command is declared but not necessarily so.</param>
        /// <param name="routingStrategy">The command routing strategy.</param>
        /// <param name="range">The command range.</param>
        /// <param name="breakIfHandled">Specifies whether the command should stop searching the <see cref="GameEntity"/> tree for handlers.</param>
        /// <exception cref="ArgumentException"><paramref name="name"/> is null, empty or consists of white spaces.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="ownerType"/> is null.</exception>
        protected RoutedCommandBase([NotNull] string name, [NotNull] Type ownerType, CommandRoutingStrategy routingStrategy, HierarchyRange range, bool breakIfHandled)
        {
            // The name must hold a non-whitespace character; the owner type must be non-null.
            Validate.ArgumentNotNullOrWhiteSpace(name, "name");
            Validate.ArgumentNotNull(ownerType, "ownerType");

            _name = name;
            _ownerType = ownerType;
            _routingStrategy = routingStrategy;
            _range = range;
            _breakIfHandled = breakIfHandled;
        }

        /// <summary>
        /// Gets the value indicating whether the command should stop searching the <see cref="GameEntity"/> tree for handlers.
        /// </summary>
        public bool BreakIfHandled
        {
            get { return _breakIfHandled; }
        }

        /// <summary>
        /// Gets the command name.
        /// </summary>
        [NotNull]
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the type that is registering and owning the command.
        /// </summary>
        [NotNull]
        public Type OwnerType
        {
            get { return _ownerType; }
        }

        /// <summary>
        /// Gets the command range.
        /// </summary>
        public HierarchyRange Range
        {
            get { return _range; }
        }

        /// <summary>
        /// Gets the command routing strategy.
        /// </summary>
        public CommandRoutingStrategy RoutingStrategy
        {
            get { return _routingStrategy; }
        }
    }
}
