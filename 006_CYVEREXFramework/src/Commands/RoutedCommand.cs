using System;
using System.Globalization;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Commands
{
    /// <summary>
    /// Represents a routed command that provides information about an action to perform on a <see cref="GameEntity"/> object.
    /// </summary>
    /// <typeparam name="TParameter">The command parameter type.</typeparam>
    [PublicAPI]
    public sealed class RoutedCommand<TParameter> : RoutedCommandBase
    {
        /// <summary>
        /// These args are read by CommandManager for direct and bubble routing; the constructor
        /// creates them.
        /// </summary>
        private ExecutedEventArgs<TParameter> _executedEventArgs;
        private PreviewExecutedEventArgs<TParameter> _previewExecutedEventArgs;

        /// <summary>
        /// Creates a command; it is not registered here: callers add it to
        /// <see cref="CommandManager.RegisteredCommands"/> themselves.
        /// </summary>
        public RoutedCommand([NotNull] string name, [NotNull] Type ownerType, CommandRoutingStrategy routingStrategy, HierarchyRange range)
            : this(name, ownerType, routingStrategy, range, false)
        {
        }

        public RoutedCommand([NotNull] string name, [NotNull] Type ownerType, CommandRoutingStrategy routingStrategy, HierarchyRange range, bool breakIfHandled)
            : base(name, ownerType, routingStrategy, range, breakIfHandled)
        {
            SetExecutedEventArgs(new ExecutedEventArgs<TParameter>(this));
            SetPreviewExecutedEventArgs(new PreviewExecutedEventArgs<TParameter>(this));
        }

        internal ExecutedEventArgs<TParameter> GetExecutedArgs()
        {
            return _executedEventArgs;
        }

        private void SetExecutedEventArgs(ExecutedEventArgs<TParameter> value)
        {
            _executedEventArgs = value;
        }

        internal PreviewExecutedEventArgs<TParameter> GetPreviewArgs()
        {
            return _previewExecutedEventArgs;
        }

        private void SetPreviewExecutedEventArgs(PreviewExecutedEventArgs<TParameter> value)
        {
            _previewExecutedEventArgs = value;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="CommandBinding{TParameter}"/> class that is associated with the specified <see cref="GameEntity"/>.
        /// </summary>
        /// <param name="owner">The game entity associated with the command binding.</param>
        /// <returns>
        ///   A new instance of the <see cref="CommandBinding{TParameter}"/> class.
        /// </returns>
        public override CommandBinding CreateCommandBinding(GameEntity owner)
        {
            // Each call creates a new binding, which subscribes to the owner's children
            // collection; it must be disposed to unsubscribe.
            return new CommandBinding<TParameter>(this, owner);
        }

        /// <summary>
        /// Tries to execute the command.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        /// True, if the command is handled; false - otherwise.
        /// </returns>
        public override bool Execute([NotNull] GameEntity target)
        {
            // Runs with the default parameter, which is null for reference types and zero for
            // numbers.
            return CommandManager.ExecuteCommand(this, target, default(TParameter));
        }

        /// <summary>
        /// Tries to execute the command.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>
        /// True, if the command is handled; false - otherwise.
        /// </returns>
        public bool Execute([NotNull] GameEntity target, TParameter parameter)
        {
            return CommandManager.ExecuteCommand(this, target, parameter);
        }

        /// <summary>
        /// Provides the command name in a readable form.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Uses the simple type name, so generic parameter types show without their arguments.
            return String.Format(CultureInfo.CurrentCulture, "RoutedCommand: Name='{0}' ParameterType='{1}'", Name, typeof(TParameter).Name);
        }
    }
}
