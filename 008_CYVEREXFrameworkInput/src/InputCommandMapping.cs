using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// An input command mapping.
    /// </summary>
    /// <typeparam name="TInputGesture">
    /// The type of input gesture.
    /// </typeparam>
    /// <typeparam name="TCommandParameter">
    /// The type of command parameter.
    /// </typeparam>
    public sealed class InputCommandMapping<TInputGesture, TCommandParameter> : IInputCommandMapping where TInputGesture : InputGesture
    {
        [NotNull]
        private readonly Func<TCommandParameter> _getCommandParameterFunction;

        [NotNull]
        private readonly TInputGesture _inputGesture;

        [CanBeNull]
        private InputGestureMonitor _gestureMonitor;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputCommandMapping{TInputGesture,TCommandParameter}"/> class.
        /// </summary>
        /// <param name="inputGesture">
        /// The input gesture.
        /// </param>
        /// <param name="command">
        /// The command.
        /// </param>
        /// <param name="getCommandParameterFunction">
        /// A function that is used to get the command parameter.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
        public InputCommandMapping([NotNull] TInputGesture inputGesture, [NotNull] RoutedCommand<TCommandParameter> command, [NotNull] Func<TCommandParameter> getCommandParameterFunction)
        {
            _inputGesture = inputGesture;
            _getCommandParameterFunction = getCommandParameterFunction;
            Command = command;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public RoutedCommand<TCommandParameter> Command { get; private set; }

        /// <summary>
        /// Gets the input gesture.
        /// </summary>
        [NotNull]
        public InputGesture Gesture => _inputGesture;

        /// <summary>
        /// Creates the gesture monitor for the specified input device.
        /// </summary>
        /// <param name="inputDevice">
        /// The input device.
        /// </param>
        public void CreateGestureMonitor([NotNull] InputDevice inputDevice)
        {
            // Throws if the gesture belongs to another device type; Update must not be called
            // until this has succeeded.
            _gestureMonitor = inputDevice.GetGestureMonitor(_inputGesture);
        }

        /// <summary>
        /// Removes the gesture monitor.
        /// </summary>
        public void RemoveGestureMonitor()
        {
            // After this, Update throws until a new monitor is created.
            _gestureMonitor = null;
        }

        /// <summary>
        /// Updates the state of the specified game entities.
        /// </summary>
        /// <param name="gameTime">
        /// Snapshot of the game's timing state.
        /// </param>
        /// <param name="gameEntities">
        /// The game entities.
        /// </param>
        public void Update(GameTime gameTime, IList<GameEntity> gameEntities)
        {
            // The monitor is updated before checking IsExecuted, so its state is for this frame;
            // with no monitor this dereferences null.
            _gestureMonitor.Update(gameTime);

            if (_gestureMonitor.IsExecuted == false)
            {
                // Nothing runs and the parameter function is not called when the gesture did not
                // fire.
                return;
            }

            // Indexed loop over an IList; an empty list executes nothing.
            for (int index = 0; index < gameEntities.Count; index++)
            {
                GameEntity gameEntity = gameEntities[index];
                
                ExecuteCommand(gameEntity);
            }
        }

        [NotNull]
        private void ExecuteCommand([NotNull] GameEntity gameEntity)
        {
            // The parameter function is called once per entity, so it may return a different value
            // for each.
            Command.Execute(gameEntity, _getCommandParameterFunction());
        }
    }
}
