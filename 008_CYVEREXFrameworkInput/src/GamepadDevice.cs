using System;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// Defines an input device class of type Gamepad.
    /// </summary>
    public class GamepadDevice : InputDevice
    {
        private readonly GamepadKeysState m_GamepadKeysState;
        private Boolean m_IsConnected;
        
        private GamePadState m_CurrentState;

        /// <summary>
        /// Creates a new <see cref="GamepadDevice"/> instance.
        /// </summary>
        /// <param name="playerIndex"> The player index for the gamepad device. </param>
        public GamepadDevice(PlayerIndex playerIndex)
            : base("GamePad", playerIndex)
        {
            // The buttons state is kept in a field as well, because CreateGestureMonitor hands the
            // same instance to every key monitor.
            m_GamepadKeysState = new GamepadKeysState(this);
            SetKeysState(m_GamepadKeysState);
            // The thumbstick states are registered under the names "LeftThumbStick" and
            // "RightThumbStick"; these are the axis ids by which they are registered.
            this.AddAxisState("LeftThumbStick", new GamepadLeftThumbStickState(this));
            this.AddAxisState("RightThumbStick", new GamepadRightThumbStickState(this));
        }

        /// <summary>
        /// Returns the current state of a device.
        /// </summary>
        public GamePadState CurrentState
        {
             get { return this.m_CurrentState; }
             private set { this.m_CurrentState = value; }
        }
        
        /// <summary>
        /// Gets value that indicates whether the device is connected.
        /// </summary>
        /// <remarks>
        /// The input manager automatically handles the connection/disconnection
        /// of devices every update sequence.
        /// </remarks>
        public override Boolean IsConnected
        {
            get { return this.m_IsConnected; }
        }

        /// <summary>
        /// Creates and returns a gesture monitor for specified gesture.
        /// </summary>
        /// <param name="gesture"> The gesture for which gesture monitor should be created. </param>
        /// <exception cref="NotSupportedException"/>
        [NotNull]
        protected override InputGestureMonitor CreateGestureMonitor<TInputGesture>(TInputGesture gesture)
        {
            // Only GamepadKeyGesture is supported; any other gesture type, including a null
            // gesture, ends in NotSupportedException.
            switch (gesture as GamepadKeyGesture)
            {
                case null:
                        throw new NotSupportedException("Input_UnsupportedGesture");
                
                default:
                        return new KeyGestureMonitor<Buttons>(gesture as GamepadKeyGesture, m_GamepadKeysState);
            }
        }

        /// <summary>
        /// Updates the input device state.
        /// </summary>
        protected override void UpdateState()
        {
            // This local hides the field of the same name; the next line, through this., is what
            // stores the connection state.
            Boolean m_IsConnected = GamePad.GetCapabilities(PlayerIndex.Value).IsConnected;
            this.m_IsConnected = m_IsConnected;
            // The connection state is refreshed before the state snapshot, so both describe the
            // same update.
            CurrentState = GamePad.GetState(PlayerIndex.Value);
        }
    }
}
