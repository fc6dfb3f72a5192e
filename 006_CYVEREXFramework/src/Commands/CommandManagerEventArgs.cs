using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Commands
{
    /// <summary>
    /// Provides data about a command binding and the game entity it belongs to.
    /// </summary>
    [PublicAPI]
    public class CommandManagerEventArgs : EventArgs
    {
        private readonly CommandBinding _commandBinding;
        private readonly GameEntity _gameEntity;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandManagerEventArgs" /> class.
        /// </summary>
        /// <param name="entity">The game entity.</param>
        /// <param name="commandBinding">The command binding.</param>
        public CommandManagerEventArgs([NotNull] GameEntity entity, [NotNull] CommandBinding commandBinding)
        {
            _gameEntity = entity;
            _commandBinding = commandBinding;
        }

        /// <summary>
        /// Gets an instance of the command binding used for obtaining information about the executed command.
        /// </summary>
        /// <seealso cref="CommandBinding" />
        public CommandBinding CommandBinding
        {
            get { return _commandBinding; }
        }

        /// <summary>
        /// Gets the <see cref="GameEntity"/> that is associated with the <see cref="RoutedCommandBase"/> command.
        /// </summary>
        /// <seealso cref="GameEntity" />
        public GameEntity Entity
        {
            get { return _gameEntity; }
        }
    }
}
