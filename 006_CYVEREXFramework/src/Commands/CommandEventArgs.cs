using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Commands
{
    /// <summary>
    /// Provides data for use with command events.
    /// </summary>
    [PublicAPI]
    public abstract class CommandEventArgs : EventArgs
    {
        /// <summary>
        /// One instance of each args subclass per command is reused across executions, so the
        /// targets change during routing.
        /// </summary>
        private readonly RoutedCommandBase _routedCommandBase;
        private GameEntity _originalTarget;
        private GameEntity _target;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandEventArgs" /> class.
        /// </summary>
        /// <param name="command">The command.</param>
        protected CommandEventArgs([NotNull] RoutedCommandBase command)
        {
            _routedCommandBase = command;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        [UsedImplicitly, PublicAPI, NotNull]
        public RoutedCommandBase CommandBase
        {
            get { return _routedCommandBase; }
        }

        /// <summary>
        /// Gets the original target that is associated with the invoked command.
        /// </summary>
        [UsedImplicitly, PublicAPI, NotNull]
        public GameEntity OriginalTarget
        {
            // The entity the command was first executed on; it stays the same while the target
            // moves through the tree.
            get { return _originalTarget; }
        }

        internal void SetOriginalTarget([NotNull] GameEntity value)
        {
            _originalTarget = value;
        }

        /// <summary>Gets the current target.</summary>
        [NotNull, UsedImplicitly, PublicAPI]
        public GameEntity Target
        {
            // The entity currently being visited by routing; it changes as the command bubbles up
            // or flows down.
            get { return _target; }
        }

        internal void SetTarget([NotNull] GameEntity value)
        {
            _target = value;
        }

        /// <summary>
        /// Clears both targets after an execution so the reused args do not keep entities alive.
        /// </summary>
        internal virtual void Reset()
        {
            _target = null;
            _originalTarget = null;
        }
    }
}
