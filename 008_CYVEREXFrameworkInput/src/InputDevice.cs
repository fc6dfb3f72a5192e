using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// An input device.
    /// </summary>
    public abstract class InputDevice
    {
        /// <summary>
        /// Keyed by any object, usually an InputAxis value; adding the same id twice throws.
        /// </summary>
        [NotNull]
        readonly Dictionary<object, IAxisState> _axisStates = new Dictionary<object, IAxisState>();
        
        [CanBeNull]
        private readonly string _name;

        [CanBeNull]
        private IKeysState _keysState;

        [CanBeNull]
        private PlayerIndex? _playerIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputDevice"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the input device.
        /// </param>
        /// <param name="playerIndex">
        /// The player index.
        /// </param>
        protected InputDevice([NotNull] string name, [CanBeNull] PlayerIndex? playerIndex)
        {
            // The name is not checked, so a null name passes through despite the annotation.
            _name = name;
            PlayerIndex = playerIndex;
        }

        /// <summary>
        /// Gets a value indicating whether the input device is connected.
        /// </summary>
        public abstract bool IsConnected { get; }

        /// <summary>
        /// Gets the axis states.
        /// </summary>
        [NotNull]
        public Dictionary<object, IAxisState> AxisStates => _axisStates;

        /// <summary>
        /// Gets the keys state.
        /// </summary>
        [CanBeNull]
        public IKeysState KeysState
        {
            get { return _keysState; }
            private set { _keysState = value; }
        }

        /// <summary>
        /// Gets the input device name.
        /// </summary>
        [NotNull]
        public string Name => _name;

        /// <summary>
        /// Gets the player index.
        /// </summary>
        [CanBeNull]
        public PlayerIndex? PlayerIndex
        {
            get { return _playerIndex; }
            private set { _playerIndex = value; }
        }

        /// <summary>
        /// Updates the state of the input device.
        /// </summary>
        /// <param name="gameTime">
        /// Snapshot of the game's timing state.
        /// </param>
        public void Update([NotNull] GameTime gameTime)
        {
            // Device state is read before the axis states, since they derive their values from it.
            UpdateState();

            // Every axis state updates each frame, moving its current value to previous; skipping
            // a frame would make the next delta span two frames.
            foreach (var device in _axisStates.Values)
            {
                device.UpdateState(gameTime);
            }
        }

        /// <summary>
        /// Gets a gesture monitor for the specified gesture.
        /// </summary>
        /// <param name="gesture">
        /// The input gesture.
        /// </param>
        /// <returns>
        /// An input gesture monitor.
        /// </returns>
        [NotNull]
        public InputGestureMonitor GetGestureMonitor<TInputGesture>([NotNull] TInputGesture gesture) where TInputGesture : InputGesture
        {
            Validate.ArgumentNotNull(gesture, nameof(gesture));

            // Exact type match: a gesture for a subclass or base device type is rejected.
            if (gesture.DeviceType != GetType())
            {
                throw new InvalidOperationException("Gesture monitor not supported.");
            }

            return CreateGestureMonitor(gesture);
        }

        /// <summary>
        /// Creates a gesture monitor for the specified gesture.
        /// </summary>
        /// <param name="gesture">
        /// The input gesture.
        /// </param>
        /// <returns>
        /// An input gesture monitor.
        /// </returns>
        [NotNull]
        protected abstract InputGestureMonitor CreateGestureMonitor<TInputGesture>([NotNull] TInputGesture gesture) where TInputGesture : InputGesture;

        /// <summary>
        /// Updates the state of the input device.
        /// </summary>
        protected abstract void UpdateState();

        /// <summary>
        /// Adds a axis state for the specified axis id.
        /// </summary>
        /// <param name="axisId">
        /// The axis id.
        /// </param>
        /// <param name="axisState">
        /// The axis state.
        /// </param>
        protected void AddAxisState<TAxis>([NotNull] object axisId, [NotNull] AxisState<TAxis> axisState)
        {
            // Throws on a duplicate axis id.
            _axisStates.Add(axisId, axisState);
        }

        /// <summary>
        /// Sets the keys state.
        /// </summary>
        /// <param name="keysState">
        /// The keys state.
        /// </param>
        protected void SetKeysState([NotNull] IKeysState keysState)
        {
            KeysState = keysState;
        }
    }
}
