using CSLib.Net.Annotations;

using Microsoft.Xna.Framework.Input;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// The mouse keys state
    /// </summary>
    public sealed class MouseKeysState : KeysState<MouseKey>
    {
        /// <summary>
        /// The mouse device this gesturestate is to monitor
        /// </summary>
        private readonly MouseDevice mouseDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseKeysState"/> class
        /// </summary>
        /// <param name="mouseDevice">The mouse device to monitor</param>
        internal MouseKeysState([NotNull] MouseDevice mouseDevice)
        {
            this.mouseDevice = mouseDevice;
        }

        /// <summary>
        /// Determines if the key is currently down, or pressed.
        /// </summary>
        /// <param name="key">The key to query</param>
        /// <returns>A value indicating if the key is currently pressed or not</returns>
        public override bool IsKeyDown(MouseKey key)
        {
            // The button is read straight from the device's current state, not from a value cached
            // by an update.
            return GetKeyState(key, this.mouseDevice.CurrentState) == ButtonState.Pressed;
        }

        /// <summary>
        /// Determines if the key is currently up, or not pressed.
        /// </summary>
        /// <param name="key">The key to query</param>
        /// <returns>A value indicating if the key is currently up</returns>
        public override bool IsKeyUp(MouseKey key)
        {
            return GetKeyState(key, this.mouseDevice.CurrentState) == ButtonState.Released;
        }

        /// <summary>
        /// A utility to convert the type provided into it's current state
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="state">The mousestate</param>
        /// <returns>The button state of the mouse key</returns>
        private static ButtonState GetKeyState(MouseKey key, MouseState state)
        {
            // Only the five listed buttons map to a device state.
            switch (key)
            {
                case MouseKey.LeftButton:       return state.LeftButton;
                case MouseKey.MiddleButton:     return state.MiddleButton;
                case MouseKey.RightButton:      return state.RightButton;
                case MouseKey.XButton1:         return state.XButton1;
                case MouseKey.XButton2:         return state.XButton2;

                // Any other value reports Up, so IsKeyUp is true and IsKeyDown is false for it.
                default:
                    return ButtonState.Released;
            }
        }
    }
}
