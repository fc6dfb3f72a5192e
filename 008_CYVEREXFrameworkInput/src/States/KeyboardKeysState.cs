using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Input;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// A keyboard keys state.
    /// </summary>
    public sealed class KeyboardKeysState : KeysState<Keys>
    {
        [NotNull]
        readonly IDeviceState<KeyboardState> _keyboard;

        /// <summary>
        /// Takes the device state interface, so any source of a KeyboardState can back it.
        /// </summary>
        internal KeyboardKeysState([NotNull] IDeviceState<KeyboardState> keyboard)
        {
            _keyboard = keyboard;
        }

        /// <summary>
        /// Determines whether the specified keyboard key is down.
        /// </summary>
        /// <param name="key">
        /// The key to query.
        /// </param>
        /// <returns>
        /// True if the key is down, otherwise false.
        /// </returns>
        public override bool IsKeyDown(Keys key)
        {
            // Reads the snapshot from the device's last update, not the live keyboard.
            return _keyboard.CurrentState.IsKeyDown(key);
        }

        /// <summary>
        /// Determines whether the specified keyboard key is up.
        /// </summary>
        /// <param name="key">
        /// The key to query.
        /// </param>
        /// <returns>
        /// True if the key is up, otherwise false.
        /// </returns>
        public override bool IsKeyUp(Keys key)
        {
            // Uses the same snapshot as IsKeyDown, so a key is never reported both down and up.
            return _keyboard.CurrentState.IsKeyUp(key);
        }
    }
}
