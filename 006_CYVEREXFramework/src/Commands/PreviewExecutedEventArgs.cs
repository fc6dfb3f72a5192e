using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Commands
{
    /// <summary>
    /// Provides data for use with the <see cref="CommandBinding{TParameter}.PreviewExecuted"/> event.
    /// </summary>
    /// <typeparam name="TParameter">The command parameter type.</typeparam>
    [PublicAPI]
    public sealed class PreviewExecutedEventArgs<TParameter> : CommandEventArgs
    {
        private readonly RoutedCommand<TParameter> _command;
        private TParameter _parameter;
        private bool _continueRouting;

        internal PreviewExecutedEventArgs([NotNull] RoutedCommand<TParameter> command)
            : base(command)
        {
            _command = command;
            // Routing continues unless a preview handler sets this to false.
            ContinueRouting = true;
        }

        /// <summary>
        /// Gets the routed command associated with this event data.
        /// </summary>
        [NotNull, PublicAPI, UsedImplicitly]
        public RoutedCommand<TParameter> Command
        {
            get { return _command; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the command continues routing.
        /// </summary>
        [PublicAPI, UsedImplicitly]
        public bool ContinueRouting
        {
            get { return _continueRouting; }
            set { _continueRouting = value; }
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
        /// Clears the parameter as well as the targets inherited from the base.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            Parameter = default(TParameter);
        }
    }
}
