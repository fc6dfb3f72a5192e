using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Commands
{
    /// <summary>
    /// Provides data for use with the <see cref="CommandBinding{TParameter}.Executed" /> event.
    /// </summary>
    /// <typeparam name="TParameter">The command parameter type.</typeparam>
    [PublicAPI]
    public sealed class ExecutedEventArgs<TParameter> : CommandEventArgs
    {
        /// <summary>
        /// The typed command, kept alongside the untyped one held by the base class.
        /// </summary>
        private readonly RoutedCommand<TParameter> _command;
        private TParameter _parameter;
        /// <summary>
        /// Routing clears this before each execution, and between siblings during waterfall
        /// routing.
        /// </summary>
        private bool _handled;

        internal ExecutedEventArgs([NotNull] RoutedCommand<TParameter> command)
            : base(command)
        {
            _command = command;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the event handler has handled the associated routed command.
        /// True, if the event handler has handled the associated routed command; false - otherwise.
        /// </summary>
        [PublicAPI, UsedImplicitly]
        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }

        /// <summary>
        /// Gets the routed command associated with this event data.
        /// </summary>
        [PublicAPI, UsedImplicitly, NotNull]
        public RoutedCommand<TParameter> Command
        {
            get { return _command; }
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        [PublicAPI, UsedImplicitly]
        public TParameter Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        /// <summary>
        /// Clears the parameter too, so a reused instance does not keep the previous value.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            Parameter = default(TParameter);
        }
    }
}
