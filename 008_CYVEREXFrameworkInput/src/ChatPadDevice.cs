using System;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// Defines a device class for any connected chatpad.
    /// </summary>
    public class ChatPadDevice : InputDevice, IDeviceState<KeyboardState>
    {
        private Boolean m_IsConnected;

        private readonly KeyboardKeysState m_KeyboardKeysState;
        private KeyboardState m_CurrentState;

        /// <summary>
        /// Creates a new <see cref="ChatPadDevice"/> instance.
        /// </summary>
        public ChatPadDevice(PlayerIndex playerIndex)
            : base("ChatPad", playerIndex)
        {
            // The keys state takes this device so that it reads its state from it; it is also
            // registered with the base class as the device's key source.
            m_KeyboardKeysState = new KeyboardKeysState(this);
            SetKeysState(m_KeyboardKeysState);
        }

        #region Implementation of IDeviceState<out KeyboardState>

        /// <summary>
        /// Returns the current state of a device.
        /// </summary>
        public KeyboardState CurrentState => this.m_CurrentState;
        private void SetCurrentState(KeyboardState currentState)
        {
            this.m_CurrentState = currentState;
        }
        #endregion

        #region Overrides of InputDevice

        /// <summary>
        /// Gets value that indicates whether the device is connected.
        /// </summary>
        /// <remarks>
        /// The input manager automatically handles the connection/disconnection
        /// of devices every update sequence.
        /// </remarks>
        public override Boolean IsConnected => this.m_IsConnected;

        /// <summary>
        /// Creates and returns a gesture monitor for specified gesture.
        /// </summary>
        /// <param name="gesture"> The gesture for which gesture monitor should be created. </param>
        /// <exception cref="NotSupportedException"/>
        [NotNull]
        protected override InputGestureMonitor CreateGestureMonitor<TInputGesture>(TInputGesture gesture)
        {
            // Only key gestures over Keys are accepted, read from the chatpad's keyboard state.
            if (gesture is KeyGesture<Keys> keyGesture)
            {
                return new KeyGestureMonitor<Keys>(keyGesture, m_KeyboardKeysState);
            }

            throw new NotSupportedException("Input_UnsupportedGesture");
        }

        /// <summary>
        /// Updates the input device state.
        /// </summary>
        protected override void UpdateState()
        {
            // Connection is read from the gamepad capabilities of the same player index, because
            // the chatpad is attached to that player's gamepad.
            Boolean isConnected = GamePad.GetCapabilities(PlayerIndex.Value).IsConnected;
            m_IsConnected = isConnected;
            // The keyboard state is read for this player index on every update, even while the
            // gamepad reports as disconnected.
            SetCurrentState(Keyboard.GetState(PlayerIndex.Value));
        }

        #endregion
    }
}
