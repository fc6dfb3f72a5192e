using System;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// A keyboard device.
    /// </summary>
    public sealed class KeyboardDevice : InputDevice, IDeviceState<KeyboardState>
    {
        [NotNull]
        private readonly KeyboardKeysState _keyboardState;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardDevice"/> class.
        /// </summary>
        public KeyboardDevice() : base("Keyboard", null)
        {
            // The keys state reads CurrentState from this device, so it sees whatever the last
            // UpdateState read.
            _keyboardState = new KeyboardKeysState(this);

            SetKeysState(_keyboardState);
        }

        /// <summary>
        /// Gets the current keyboard state.
        /// </summary>
        public KeyboardState CurrentState { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the keyboard device is connected.
        /// </summary>
        public override bool IsConnected => true;

        /// <summary>
        /// Creates a gesture monitor for the specified gesture.
        /// </summary>
        /// <param name="gesture">
        /// The input gesture.
        /// </param>
        /// <returns>
        /// An input gesture monitor.
        /// </returns>
        protected override InputGestureMonitor CreateGestureMonitor<TInputGesture>(TInputGesture gesture)
        {
            // Only key gestures over Keys are accepted; other gestures throw
            // NotSupportedException.
            if (gesture is KeyGesture<Keys> keyboardGesture)
            {
                return new KeyGestureMonitor<Keys>(keyboardGesture, _keyboardState);
            }

            throw new NotSupportedException("Gesture monitor not supported.");
        }

        /// <summary>
        /// Updates the state of the input device.
        /// </summary>
        protected override void UpdateState()
        {
            // Until the first update CurrentState holds the default state, with no keys down.
            CurrentState = Keyboard.GetState();
        }
    }
}
